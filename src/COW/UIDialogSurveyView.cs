/*
 * Collects every widget of a survey form from the holder's UIItemReference in one OnInit call. The
 * fields are grouped by question: nickname, age, gender, email, phone, an offline-interview yes/no
 * choice and a free-text suggestion. Each question pairs an input or toggles with its caption
 * labels, and submit and cancel buttons follow at the end.
 */
using UnityEngine;

namespace COW
{
	public class UIDialogSurveyView : SolneZa.UIBaseView
	{
		/// <summary>
		/// BgTweenAlpha is a TweenScale component, as is the field of the same name in the
		/// registration dialog.
		/// </summary>
		public TweenScale BgTweenAlpha;
		public UITexture DialogPanel;
		public UILabel Title;

		public UILabel LabelTitle;

		/// <summary>
		/// Each text question keeps a UIInput plus two labels: a caption and an inner label,
		/// fetched under keys prefixed Label and LabelInner.
		/// </summary>
		public UIInput inputNickName;
		public UILabel LabelUserName;
		public UILabel LabelInnerUserName;

		//age
		public UIInput inputAge;
		public UILabel LabelAge;
		public UILabel LabelInnerAge;

		//gender
		public UIWidget inputGender;
		public UILabel LabelGender;
		/// <summary>
		/// Gender uses two UIToggles keyed ageMale and ageFemale, each paired with an icon sprite.
		/// inputGender, above, is a plain UIWidget rather than an input.
		/// </summary>
		public UIToggle ageMale;
		public UISprite iconMale;
		public UIToggle ageFemale;
		public UISprite iconFemale;

		//email
		public UIInput inputEmail;
		public UILabel LabelEmail;
		public UILabel LabelInnerEmail;

		//phone
		public UIInput inputPhone;
		public UILabel LabelPhone;
		public UILabel LabelInnerPhone;

		public UILabel LabelOfflineinterview;
		/// <summary>
		/// The offline-interview answer is split into two toggles, offlineYes and offlineNo, each
		/// with its own label.
		/// </summary>
		public UIToggle offlineYes;
		public UILabel labelYes;

		public UIToggle offlineNo;
		public UILabel labelNo;

		public UIInput inputSuggestion;
		/// <summary>
		/// textIpt is the UILabel looked up alongside inputSuggestion.
		/// </summary>
		public UILabel textIpt;

		public UIButton btnSubmit;
		public UIButton btnCancel;

		public UIDialogSurveyView ()
		{
		}
		/// <summary>
		/// Fields stay null until OnInit runs. A holder without a UIItemReference leaves
		/// itemReference null, and the first GetItem call then throws.
		/// </summary>
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
		BgTweenAlpha = itemReference.GetItem<TweenScale>( "BgTweenAlpha");
		DialogPanel = itemReference.GetItem<UITexture>( "DialogPanel");
		Title = itemReference.GetItem<UILabel>( "Title");
		LabelTitle = itemReference.GetItem<UILabel>( "LabelTitle");

		inputNickName = itemReference.GetItem<UIInput>( "inputNickName");
		LabelUserName = itemReference.GetItem<UILabel>( "LabelUserName");
		LabelInnerUserName = itemReference.GetItem<UILabel>( "LabelInnerUserName");

		inputAge = itemReference.GetItem<UIInput>( "inputAge");
		LabelAge = itemReference.GetItem<UILabel>( "LabelAge");
		LabelInnerAge = itemReference.GetItem<UILabel>( "LabelInnerAge");

		inputGender = itemReference.GetItem<UIWidget>( "inputGender");
		LabelGender = itemReference.GetItem<UILabel>( "LabelGender");
		ageMale = itemReference.GetItem<UIToggle>( "ageMale");
		iconMale = itemReference.GetItem<UISprite>( "iconMale");
		ageFemale = itemReference.GetItem<UIToggle>( "ageFemale");
		iconFemale = itemReference.GetItem<UISprite>( "iconFemale");

		inputEmail = itemReference.GetItem<UIInput>( "inputEmail");
		LabelEmail = itemReference.GetItem<UILabel>( "LabelEmail");
		LabelInnerEmail = itemReference.GetItem<UILabel>( "LabelInnerEmail");

		inputPhone = itemReference.GetItem<UIInput>( "inputPhone");
		LabelPhone = itemReference.GetItem<UILabel>( "LabelPhone");
		LabelInnerPhone = itemReference.GetItem<UILabel>( "LabelInnerPhone");

		LabelOfflineinterview = itemReference.GetItem<UILabel>( "LabelOfflineinterview");
		offlineYes = itemReference.GetItem<UIToggle>( "offlineYes");
		labelYes = itemReference.GetItem<UILabel>( "labelYes");
		offlineNo = itemReference.GetItem<UIToggle>( "offlineNo");
		labelNo = itemReference.GetItem<UILabel>( "labelNo");

		inputSuggestion = itemReference.GetItem<UIInput>( "inputSuggestion");
		textIpt = itemReference.GetItem<UILabel>( "textIpt");


		btnSubmit = itemReference.GetItem<UIButton>( "btnSubmit");
		btnCancel = itemReference.GetItem<UIButton>( "btnCancel");
		}
	}
}
