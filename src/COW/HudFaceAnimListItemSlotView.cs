/*
 * Shows one icon name on either a face sprite or an anim sprite, switched by isFaceMode, with a
 * selection frame toggled separately.
 */
using SolneZa;

namespace COW
{
	public class HudFaceAnimListItemSlotView : UIBaseView
	{
		public UISprite selectedFrame;
		public UISprite faceIcon;
		public UISprite animIcon;
		public UnityEngine.GameObject itemGO;

		public string iconName = string.Empty;

		private bool _isFaceMode = true;
		

		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			// Without a UIItemReference, the lookups are skipped and the sprite fields stay unset.
			if (reference != null)
			{
				selectedFrame = reference.GetItem<UISprite>("selectedFrame");
				faceIcon = reference.GetItem<UISprite>("faceIcon");
				animIcon = reference.GetItem<UISprite>("animIcon");
				selectedFrame.SetVisible(false);
			}
		}

		/// <summary>
		/// Setting it shows exactly one of the two sprites and reapplies iconName to the one now
		/// active.
		/// </summary>
		public bool isFaceMode 
		{
			get
			{
				return _isFaceMode;
			}
			set
			{
				_isFaceMode = value;
				faceIcon.SetVisible(_isFaceMode);
				animIcon.SetVisible(!_isFaceMode);
				refreshData();
			}
		}

		/// <summary>
		/// itemGO is not looked up in OnInit, so it must be assigned before this runs.
		/// </summary>
		public void SetupItem(UIGrid InGrid)
		{
			this.Init(null, itemGO.transform);
			refreshData();
		}

		public void refreshData()
		{
			// An empty iconName leaves both sprites unchanged.
			if (iconName != string.Empty)
			{
				if (_isFaceMode)
				{
					faceIcon.spriteName = iconName;
				}
				else
				{
					animIcon.spriteName = iconName;
				}
			}
		}

		public void setSelected(bool toggle)
		{
			selectedFrame.SetVisible(toggle);
		}
    }
}
