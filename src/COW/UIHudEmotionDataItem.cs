/*
 * Chat-line or emotion entry driven entirely by itemName: refreshData splits it on '#' into a
 * type, a background index and optional text, then applies them through setBg and setText to two
 * backgrounds and a label.
 */
using SolneZa;
using UnityEngine;
using Winter;

namespace COW {
    public class UIHudEmotionDataItem : HudEmotionListItemView {
        public GameObject itemGO;
        // custom code
        public string itemName = string.Empty;
        public ChemReactionData crData;

        public void SetupItem(UIGrid InGrid) {
            this.Init(null, itemGO.transform);
            this.LabelChattingTxt.enabled = true;
            refreshData();
        }

        public void refreshData() {
            // For example, "0#1#hello" gives type 0, background 1 and text "hello". "1#0" hides
            // both backgrounds and leaves the label's text as it was. A string with no '#' is
            // shown whole as text.
            string[] values = itemName.Split('#');
            if (values.Length >= 2) {
                int emotionType = StringConverter.ToInt(values[0], 0);
                int bgIdx = StringConverter.ToInt(values[1], 0);
                // Types other than 0 and 1 change nothing.
                switch (emotionType) {
                    // chatting
                    case 0:
                        setBg(bgIdx);

                        string chattingTxt = values.Length > 2 ? values[2] : string.Empty;

                        setText(chattingTxt);
                        break;
                    // emotion,
                    case 1:
                        setBg(-1);
                        break;
                }

            } else {
                setText(itemName);
            }
           
        }

        public void setText(string txt) {
            this.LabelChattingTxt.text = txt;
        }

        public void setBg(int bgIdx = -1) {
            // Indices other than -1, 0 and 1 leave both backgrounds as they were.
            switch (bgIdx) {
                case -1:
                    this.Bg_00.SetVisible(false);
                    this.Bg_01.SetVisible(false);
                    break;
                case 0:
                    this.Bg_00.SetVisible(true);
                    this.Bg_01.SetVisible(false);
                    break;
                case 1:
                    this.Bg_00.SetVisible(false);
                    this.Bg_01.SetVisible(true);
                    break;
            }
        }
    }
}
