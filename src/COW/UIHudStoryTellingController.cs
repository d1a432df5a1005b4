/*
 * Plays a fifteen-line tutorial story one line at a time with an animated text effect, lowering
 * the background music while it runs. StoryLineStartCoroutine shows each line, waits a time based
 * on the line's length, and for lines marked in ClickToContinue polls the GotClick flag. Each
 * click on the button turns the low-pass off and plays a sound. A click on the last line
 * dispatches the tutorial event; any other click sets the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using TsiU;
using DG.Tweening;

namespace COW
{
	public class UIHudStoryTellingController :UIBaseController
	{
		private HudStoryTellingView m_View = null;
		/// <summary>
		/// Holds the keys "UITXT_STORY_1" to "UITXT_STORY_15", which are localised one at a time as
		/// each line is shown.
		/// </summary>
		private string[] StoryLines;
		/// <summary>
		/// Uses the same indexes as StoryLines; true means the story waits for a button click after
		/// that line.
		/// </summary>
		private bool[] ClickToContinue;
		private static float DIALOG_DELAY = 2f;
		private bool GotClick = false;
		private int CurrentStoryLineIndex;
		private ResourceID SFXresID=ResourceIDDef.SFX_PICKUP;
		public UIHudStoryTellingController() :
			base()
		{
		}
		
		public static ResourceID GetResourceID()
		{ 
			return ResourceIDDef.UIHUD_STORY_TELLING; 
		}
		
		protected override void OnUIInit ()
		{
			base.OnUIInit ();
			m_View = CreateView<HudStoryTellingView> ();
			EventDelegate.Add (m_View.BtnClose.onClick, OnCloseClick);
			StoryLines = new string[15];
			
			for (int i = 0; i < 15; i++) {
				StoryLines[i] = "UITXT_STORY_" + (i + 1);
			}
			//每一行说完话需不要点击
			ClickToContinue = new bool[15]{
				true,false,true,false,true,
				false,false,true,true,true,
				false,false,false,false,true,
			};
		}
		
		protected override void OnUIOpen ()
		{
			base.OnUIOpen ();
			StartCoroutine (StoryLineStartCoroutine ());
			
		}
		protected override void OnUIDestory ()
		{
			base.OnUIDestory ();
		}
		
		
		private IEnumerator StoryLineStartCoroutine()
		{			
			SolneZa.AudioManager.instance.BGMLowPass (true);
			
			m_View.infoLabel.text = string.Empty;				
			m_View.BtnClose.SetVisible (false);
			// A zero-second wait still yields, so the rest of the coroutine runs on a later frame.
			yield return new WaitForSeconds (0f);
			string storyTxt=string.Empty;
			LocLang lang=LocManager.instance.CurrentLanguage;
			float spdUp = 1f;
			
			// Traditional Chinese text plays at 1.2 times speed and every other language at 2.5.
			if (lang == LocLang.TraditionalChinese) {
				spdUp = 1.2f;
			}
			else {
				spdUp = 2.5f;
			}					
			
			CurrentStoryLineIndex = 0;
			while (CurrentStoryLineIndex<StoryLines.Length) {

				storyTxt= LocManager.instance.DoLoc(StoryLines [CurrentStoryLineIndex]);
				
				m_View.infoLabel.SetText(storyTxt);
				// Longer lines animate at a lower speed factor. For example, a 22-character line
				// with spdUp 2.5 gives 11 / 22 * 2.5 = 1.25.
				float textSpd = 11f / storyTxt.Length * spdUp;
					
				m_View.infoLabel.AnimationManager.m_animation_speed_factor=textSpd;
				m_View.infoLabel.AnimationManager.PrepareAnimationData(TextFx.ANIMATION_DATA_TYPE.ALL);
				m_View.infoLabel.AnimationManager.ResetAnimation();
				m_View.infoLabel.AnimationManager.PlayAnimation(0);
				
				// For the same 22-character line: 22 * 0.11 / 2.5 + 2 = 2.968 seconds before
				// moving on or showing the button.
				float waitTime=storyTxt.Length*0.11f/spdUp + DIALOG_DELAY;
				
				yield return new WaitForSeconds (waitTime);
				
				
				if(ClickToContinue[CurrentStoryLineIndex]==true)
				{
					m_View.BtnClose.SetVisible(true);
						
					GotClick=false;
					// Polls once per frame until OnCloseClick sets the flag.
					while(!GotClick)
					{
						yield return new WaitForEndOfFrame();
					}
				}
				
				CurrentStoryLineIndex++;
				
			}
			
		}
		
		private void OnCloseClick()
		{
			SolneZa.AudioManager.instance.BGMLowPass (false);
			SolneZa.AudioManager.instance.PlayOneShot(SFXresID, 1f);
			
			// A click on the last line ends the story with INGAME_TUTORIAL_GetRespond instead of moving on.
			if (CurrentStoryLineIndex == StoryLines.Length - 1) {
				m_View.BtnClose.SetVisible (false);
				GameFacade.CurrentGameEventDispatcher ().DispatchEvent ((uint)EventID.INGAME_TUTORIAL_GetRespond, new object[]{});
			}
			else
				GotClick = true;
			
			// The button is hidden after either branch and is shown again only when the next
			// click-to-continue line has finished.
			m_View.BtnClose.SetVisible (false);
		}
	}
}
