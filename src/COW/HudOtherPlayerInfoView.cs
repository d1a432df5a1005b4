using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// Per-player HUD fields for another player: name labels, five kill icons, gem and kill
    /// containers with normal and ally backgrounds, HP and SP displays, damage and heal numbers,
    /// and a top-player icon. OnInit resolves each one by string key from the holder's
    /// UIItemReference. Until it runs, every field is unassigned by this class.
    /// </summary>
    public class HudOtherPlayerInfoView : UIBaseView
    {
        public UILabel lbName;

        public GameObject iconKillCountGroup;

        /// <summary>
        /// The five kill icons are individual fields, killIcon_0 to killIcon_4, not an array, so
        /// looping over them means listing all five.
        /// </summary>
        public UISprite killIcon_0;

        public UISprite killIcon_1;

        public UISprite killIcon_2;

        public UISprite killIcon_3;

        public UISprite killIcon_4;

        public GameObject gemContainer;

        public UILabel gemCount;

        /// <summary>
        /// Gem and kill backgrounds each have a normal and an ally sprite held side by side.
        /// </summary>
        public UISprite gemBg;

        public UISprite gemBgAlly;

        public GameObject killContainer;

        public UISprite killBg;

        public UISprite killBgAlly;

        /// <summary>
        /// HP uses a UIProgressBar with a 0 to 1 value, paired with a numeric label, while SP is
        /// only a foreground sprite here.
        /// </summary>
        public UIProgressBar barHP;

        public UILabel hpNumber;

        public UISprite spBarFG;

        public UILabel playerNameLabel;

        /// <summary>
        /// Damage and heal numbers are separate labels.
        /// </summary>
        public UILabel damageNumber;

        public UILabel healNumber;

        public UISprite topPlayerIcon;

        protected override void OnInit(Transform holder)
        {
            UIItemReference itemReference = holder.GetComponent<UIItemReference>();

            lbName = itemReference.GetItem<UILabel>("lbName");
            iconKillCountGroup = itemReference.GetItem<GameObject>("iconKillCountGroup");
            killIcon_0 = itemReference.GetItem<UISprite>("killIcon_0");
            killIcon_1 = itemReference.GetItem<UISprite>("killIcon_1");
            killIcon_2 = itemReference.GetItem<UISprite>("killIcon_2");
            killIcon_3 = itemReference.GetItem<UISprite>("killIcon_3");
            killIcon_4 = itemReference.GetItem<UISprite>("killIcon_4");
            gemContainer = itemReference.GetItem<GameObject>("gemContainer");
            gemCount = itemReference.GetItem<UILabel>("gemCount");
            gemBg = itemReference.GetItem<UISprite>("gemBg");
            gemBgAlly = itemReference.GetItem<UISprite>("gemBgAlly");
            killContainer = itemReference.GetItem<GameObject>("killContainer");
            killBg = itemReference.GetItem<UISprite>("killBg");
            killBgAlly = itemReference.GetItem<UISprite>("killBgAlly");
            barHP = itemReference.GetItem<UIProgressBar>("barHP");
            hpNumber = itemReference.GetItem<UILabel>("hpNumber");
            spBarFG = itemReference.GetItem<UISprite>("spBarFG");;
            playerNameLabel = itemReference.GetItem<UILabel>("playerNameLabel");
            damageNumber = itemReference.GetItem<UILabel>("damageNumber");
            healNumber = itemReference.GetItem<UILabel>("healNumber");
            topPlayerIcon = itemReference.GetItem<UISprite>("topPlayerIcon");
        }
    }
}
