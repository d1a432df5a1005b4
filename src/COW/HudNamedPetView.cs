/*
 * Binds the pet-naming view's fields: a 3D model group with its container, seat and item model
 * objects, plus close and confirm buttons, a texture and a name input. OnInit fetches them all by
 * key from the holder's UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class HudNamedPetView : UIBaseView
    {
        public GameObject group3DModel;
        public GameObject modelContainer;
        /// <summary>
        /// model_seat and itemModel are bound by their own keys, not found as children of
        /// modelContainer.
        /// </summary>
        public GameObject model_seat;
        public GameObject itemModel;

        public UIButton BtnClose;
        public UITexture targetItemGraphic;
        public UIButton BtnConfirm;
        /// <summary>
        /// The name input is a UIInput, whose value is the entered text.
        /// </summary>
        public UIInput nameInput;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            group3DModel = itemReference.GetItem<GameObject>("group3DModel");
            modelContainer = itemReference.GetItem<GameObject>("modelContainer");
            model_seat = itemReference.GetItem<GameObject>("model_seat");
            itemModel = itemReference.GetItem<GameObject>("itemModel");
            BtnClose = itemReference.GetItem<UIButton>("BtnClose");
            targetItemGraphic = itemReference.GetItem<UITexture>("targetItemGraphic");
            BtnConfirm = itemReference.GetItem<UIButton>("BtnConfirm");
            nameInput = itemReference.GetItem<UIInput>("nameInput");
        }
    }
}
