/*
 * Binds the message box widgets by name from the holder's UIItemReference when the view
 * initialises, so the controller can set texts and show or hide the Cancel button.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// Message box bindings: title, text and the OK and Cancel buttons with their labels.
    /// </summary>
    public class UIPopupMessageBoxView : UIBaseView
    {
        public UILabel Title;
        public UILabel LabelInfo;
        public UIButton btnOK;
        public UILabel LabelBtnOK;
        public UIButton btnCancel;
        public UILabel LabelBtnCancel;

        protected override void OnInit(Transform holder)
        {
            // Each string must match an entry in the prefab's item reference. If the holder has no
            // UIItemReference, GetComponent returns null and the lookups below throw.
            var itemReference = holder.GetComponent<UIItemReference>();
            Title = itemReference.GetItem<UILabel>("Title");
            LabelInfo = itemReference.GetItem<UILabel>("LabelInfo");
            btnOK = itemReference.GetItem<UIButton>("btnOK");
            LabelBtnOK = itemReference.GetItem<UILabel>("LabelBtnOK");
            btnCancel = itemReference.GetItem<UIButton>("btnCancel");
            LabelBtnCancel = itemReference.GetItem<UILabel>("LabelBtnCancel");
        }
    }
}
