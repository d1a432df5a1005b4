/*
 * Gathers references to the widgets of a character status panel: four category sliders with level
 * labels, experience, HP and SP bars with their value labels, nickname, level and uid labels, a
 * target item texture, and three GameObjects for a 3D model. OnInit assigns every field by a name
 * lookup through the UIItemReference component on the holder, so the fields hold their widgets
 * only once OnInit has run.
 */
using UnityEngine;
using TsiU;
using SolneZa;

namespace COW
{
    /// <summary>
    /// Any value set on these public fields before OnInit is replaced by the lookup result.
    /// </summary>
    public class Hud3DCharacterView : UIBaseView
    {
        public UISlider fruitBarSlider;
        public UISlider veggiesBarSlider;
        public UISlider treeBarSlider;
        public UISlider flowerBarSlider;
        public UILabel skillLvLabelFruit;
        public UILabel skillLvLabelVeggies;
        public UILabel skillLvLabelTree;
        public UILabel skillLvLabelFlower;
        public UISlider expBarSlider;
        public UISlider hpBarSlider;
        public UISlider spBarSlider;
        public UILabel nicknameLabel;
        public UILabel currentHPLabel;
        public UILabel currentSPLabel;
        public UILabel currentExpLabel;
        public UITexture targetItemGraphic;
        public UILabel lvLabel;
        public UILabel uidLabel;

        public GameObject group3DModel;
        public GameObject modelContainer;
        public GameObject itemModel;

        protected override void OnInit(Transform holder)
        {
            // The holder must carry a UIItemReference component, since every lookup below goes
            // through it.
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            // Each string key is spelled like its field, but renaming a field leaves its key
            // unchanged, so the key must stay in step with the name registered on the holder.
            fruitBarSlider      = itemReference.GetItem<UISlider>("fruitBarSlider");
            veggiesBarSlider    = itemReference.GetItem<UISlider>("veggiesBarSlider");
            treeBarSlider       = itemReference.GetItem<UISlider>("treeBarSlider");
            flowerBarSlider     = itemReference.GetItem<UISlider>("flowerBarSlider");
            skillLvLabelFruit   = itemReference.GetItem<UILabel>("skillLvLabelFruit");
            skillLvLabelVeggies = itemReference.GetItem<UILabel>("skillLvLabelVeggies");
            skillLvLabelTree    = itemReference.GetItem<UILabel>("skillLvLabelTree");
            skillLvLabelFlower  = itemReference.GetItem<UILabel>("skillLvLabelFlower");
            expBarSlider        = itemReference.GetItem<UISlider>("expBarSlider");
            hpBarSlider         = itemReference.GetItem<UISlider>("hpBarSlider");
            spBarSlider         = itemReference.GetItem<UISlider>("spBarSlider");
            nicknameLabel       = itemReference.GetItem<UILabel>("nicknameLabel");
            currentHPLabel      = itemReference.GetItem<UILabel>("currentHPLabel");
            currentSPLabel      = itemReference.GetItem<UILabel>("currentSPLabel");
            currentExpLabel     = itemReference.GetItem<UILabel>("currentExpLabel");
            targetItemGraphic   = itemReference.GetItem<UITexture>("targetItemGraphic");
            lvLabel             = itemReference.GetItem<UILabel>("lvLabel");
            uidLabel            = itemReference.GetItem<UILabel>("uidLabel");

            // The GameObjects come through the same generic GetItem as the widgets, with
            // GameObject as the type argument.
            group3DModel        = itemReference.GetItem<GameObject>("group3DModel");
            modelContainer      = itemReference.GetItem<GameObject>("modelContainer");
            itemModel           = itemReference.GetItem<GameObject>("itemModel");
        }
    }
}
