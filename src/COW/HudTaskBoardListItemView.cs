/*
 * Resolves the widgets of one task-board list row by key from the holder's UIItemReference: a
 * selection frame, two requirement slots and four labels.
 */
using UnityEngine;

namespace COW
{
	public class HudTaskBoardListItemView : SolneZa.UIBaseView
	{
		public UISprite selectedFrame;
		public UITaskItemSlot requirementItem0;
		public UITaskItemSlot requirementItem1;
		public UILabel taskItemLabel;
		public UILabel bonusGoldLabel;
		public UILabel bonusExpLabel;
		public UILabel isDoneLabel;

		public HudTaskBoardListItemView ()
		{
		}

		/// <summary>
		/// Fields keep their null default until OnInit runs. GetComponent returns null when the
		/// holder has no UIItemReference, and the first GetItem call would then throw.
		/// </summary>
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
			selectedFrame = itemReference.GetItem<UISprite>( "selectedFrame");
			requirementItem0 = itemReference.GetItem<UITaskItemSlot>( "requirementItem0");
			requirementItem1 = itemReference.GetItem<UITaskItemSlot>( "requirementItem1");
			taskItemLabel = itemReference.GetItem<UILabel>( "taskItemLabel");
			bonusGoldLabel = itemReference.GetItem<UILabel>( "bonusGoldLabel");
			bonusExpLabel = itemReference.GetItem<UILabel>( "bonusExpLabel");
			isDoneLabel = itemReference.GetItem<UILabel>( "isDoneLabel");
		}
	}
}
