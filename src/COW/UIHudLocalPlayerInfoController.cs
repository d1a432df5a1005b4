/*
 * Animates the local player's charge indicators in the HUD: two circular sliders for tool
 * charging, and a separate container for box-raising charge. Handlers registered in OnUIOpen drive
 * everything. A start event launches a three-second virtual tween that polls the bound player for
 * progress on each step. Status events complete one circle and advance to the next level, and stop
 * events kill the tweens and hide the widgets. The player cached by BindPlayer is read by every
 * update callback, so BindPlayer must have found a player before charge events arrive.
 */
using UnityEngine;
using SolneZa;
using DG.Tweening;
using System.Collections.Generic;
using Winter;

namespace COW
{
	public class UIHudLocalPlayerInfoController : UIHudPlayerInfoInfoControllerBase
	{
        private HudLocalPlayerInfoView m_View;
        /// <summary>
        /// Number of charge-circle sliders; it matches the two sliders added to chargeCircles in
        /// OnUIInit.
        /// </summary>
        private static int UI_CHARGE_CIRCLE_AMOUNT = 2;
        /// <summary>
        /// Scale pulse on a just-completed circle; it is killed before being rebuilt so pulses do
        /// not overlap.
        /// </summary>
        private Sequence circleShineSequence;
		private Player p;

		private Tweener chargeToolTween;
		private Tweener chargeCircleTween;
		private Tweener chargeRaiseTween;
		private Tweener chargeRaiseContainerTween;
		private ItemDataBase chargeDefItemDataBase = null;
		private List<UISlider> chargeCircles = new List<UISlider>();
		/// <summary>
		/// Index of the circle being filled; it stays -1 until the first charge starts.
		/// </summary>
		private int currentCircleIdx = -1;
		/// <summary>
		/// Seconds of delay before the charge visuals start; onChargeToolUpdate also subtracts it
		/// from level-0 progress.
		/// </summary>
		private float chargeStartDelayValue = 0.15f;
		private Sequence raiseSuccessSequence;

		public static ResourceID GetResourceID()
		{
			return ResourceIDDef.UIHUDLOCALPLAYERINFO;
		}

		override protected void OnUIInit()
		{
			base.OnUIInit();

			m_View = CreateView <HudLocalPlayerInfoView>();
			chargeCircles.Add(m_View.chargeCircleSlider1);
			chargeCircles.Add(m_View.chargeCircleSlider2);

			// Circles start hidden and fully transparent so the start tween can fade them in from
			// 0.
			for (int i = 0; i < UI_CHARGE_CIRCLE_AMOUNT; ++i)
			{
				chargeCircles[i].SetVisible(false);
				chargeCircles[i].alpha = 0;
			}

			m_View.maxChargeLabel.SetVisible(false);

			m_View.chargeCircleShine.SetVisible(false);
			m_View.raiseChargeContainer.SetVisible(false);
		}

		override protected void OnUIDestory()
		{
			base.OnUIDestory();
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.USE_CHARGE_STATUS, OnToolChargeStatus);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.USE_CHARGE_START, OnToolChargeStart);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.USE_CHARGE_STOP, OnToolChargeStop);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.BOX_ELEMENT_RAISE_CHARGE_START, OnRaiseItemChargeStart);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.BOX_ELEMENT_RAISE_CHARGE_STOP, OnRaiseItemChargeStop);
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.BOX_ELEMENT_RAISE_CHARGE, OnRaiseItemChargeChange);
		}

		override protected void OnUIOpen()
		{
			base.OnUIOpen();
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.USE_CHARGE_STATUS, OnToolChargeStatus);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.USE_CHARGE_START, OnToolChargeStart);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.USE_CHARGE_STOP, OnToolChargeStop);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.BOX_ELEMENT_RAISE_CHARGE_START, OnRaiseItemChargeStart);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.BOX_ELEMENT_RAISE_CHARGE_STOP, OnRaiseItemChargeStop);
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.BOX_ELEMENT_RAISE_CHARGE, OnRaiseItemChargeChange);
		}

		override public void BindPlayer(PlayerID pID)
		{
			base.BindPlayer(pID);
			// The player is cached here for the charge callbacks; if none is found, p stays null
			// and UpdateInfo is skipped.
			p = GameFacade.CurrentMatch().GetPlayer(m_BindPlayerID);
			if (p == null)
				return;

			UpdateInfo();
		}

		override protected bool UpdateInfo()
		{
			if (!base.UpdateInfo())
				return false;

			return true;
		}

		private Vector3 GetRefPos(Player p)
		{
			return p.Position;
		}

		private void OnToolChargeStart(params object[] data)
		{
			chargeDefItemDataBase = (ItemDataBase)data[0];
			currentCircleIdx = 0;

			// The callback ignores the tween's own 0-to-1 value. The tween only acts as a per-step
			// timer for up to 3 seconds, while progress is read from the player.
			chargeToolTween =  DOVirtual.Float(0, 1, 3, onChargeToolUpdate).SetDelay(chargeStartDelayValue);
			// The getter and setter read currentCircleIdx on each step, so they follow whichever
			// circle the index points to at that moment. OnStart shows the right circles once the
			// delay ends.
			chargeCircleTween = DOTween.To(()=>chargeCircles[currentCircleIdx].alpha, x=> chargeCircles[currentCircleIdx].alpha = x, 1, 0.2f).SetDelay(chargeStartDelayValue).OnStart(onStartToolCharge);

		}

		private void onStartToolCharge()
		{
			refreshChargeCircle();
		}

		private void onChargeToolUpdate(float value)
		{
		
			if(chargeDefItemDataBase != null)
			{
				float chargeValue = 0;
				if(p.GetUseChargeLevel() == 0)
				{
					// At level 0 the start delay is subtracted and the rest rescaled to 0..1.
					// Example: UseChargeValue 0.575 gives (0.575 - 0.15) / 0.85 = 0.5.
					chargeValue = (p.UseChargeValue - chargeStartDelayValue) / (1 - chargeStartDelayValue);
				}
				else
				{
					// At higher levels the part above the level is used; for example, a value of
					// 1.4 at level 1 gives 0.4.
					chargeValue = p.UseChargeValue - p.GetUseChargeLevel();
				}

				if(chargeValue < 0)
					chargeValue = 0;

				// The circle is written only while its index has not passed the player's level.
				if(currentCircleIdx <= p.GetUseChargeLevel())
				{
					chargeCircles[currentCircleIdx].value = chargeValue;
				}
			}
		}

		private void OnToolChargeStop(params object[] data)
		{
			m_View.maxChargeLabel.SetVisible(false);
			
			// Both tweens are killed so no further update writes into the circles after they are
			// hidden.
			DOTween.Kill(chargeToolTween);
			chargeCircleTween.Kill();

			for(int i = 0; i < UI_CHARGE_CIRCLE_AMOUNT; ++i)
			{
				chargeCircles[i].SetVisible(false);
				chargeCircles[i].alpha = 0;
			}
		}

		private void OnToolChargeStatus(params object[] data)
		{
			if(circleShineSequence != null)
				circleShineSequence.Kill();

			circleShineSequence = DOTween.Sequence();

			// Copied to a local so the pulse lambdas keep targeting the completed circle after
			// currentCircleIdx advances below.
			int finishedCircleIdx = currentCircleIdx;

			circleShineSequence.Append(DOTween.To(()=>chargeCircles[finishedCircleIdx].transform.localScale, x=> chargeCircles[finishedCircleIdx].transform.localScale = x, new Vector3(1.5f, 1.5f), 0.2f));
			circleShineSequence.Append(DOTween.To(()=>chargeCircles[finishedCircleIdx].transform.localScale, x=> chargeCircles[finishedCircleIdx].transform.localScale = x, new Vector3(1f, 1f), 0.25f));

			chargeCircles[currentCircleIdx].value = 1;

			currentCircleIdx = p.GetUseChargeLevel();

			// A next circle fades in only if the new level still has a slider; with two sliders,
			// level 2 gets none.
			if(chargeCircles.Count-1 >= currentCircleIdx)
				chargeCircleTween = DOTween.To(()=>chargeCircles[currentCircleIdx].alpha, x=> chargeCircles[currentCircleIdx].alpha = x, 1, 0.3f);

			
			// Reaching the item's charge maximum shows the max label, which OnToolChargeStop hides
			// again.
			if(currentCircleIdx == p.GetChargeDefItemDataBase().GetChargeMax())
			{
				m_View.maxChargeLabel.SetVisible(true);
			}

			refreshChargeCircle();
		}

		private void refreshChargeCircle()
		{
			// The loop bound is the larger of the charge maximum and the current level. Circles up
			// to currentCircleIdx are shown and later ones hidden; for example, maximum 2 with
			// index 0 shows circle 0 and hides circle 1.
			int maxCircleAmount = Mathf.Max((int)p.GetChargeDefItemDataBase().GetChargeMax(), p.GetUseChargeLevel());
				
			for(int i = 0; i < maxCircleAmount; ++i)
			{
				if(i <= currentCircleIdx)
				{
					chargeCircles[i].SetVisible(true);				
				}
				else
				{
					chargeCircles[i].SetVisible(false);
				}
			}

			// A single circle sits centred; with two, they are offset by 5 units to either side on
			// x.
			if(currentCircleIdx == 0)
			{
				chargeCircles[0].transform.localPosition = new Vector3(0, 0, 0);
			}
			else if(currentCircleIdx == 1)
			{
				chargeCircles[0].transform.localPosition = new Vector3(5, 0, 0);
				chargeCircles[1].transform.localPosition = new Vector3(-5, 0, 0);
			}
		}

		private void OnRaiseItemChargeStart(params object[] data)
		{
			// Same pattern as tool charging: a 3-second virtual tween polls lifting progress after
			// the shared delay, while the container fades in.
			chargeRaiseTween =  DOVirtual.Float(0, 1, 3, onChargeRaiseUpdate).SetDelay(chargeStartDelayValue);
			chargeRaiseContainerTween = DOTween.To(()=>m_View.raiseChargeContainer.alpha, x=> m_View.raiseChargeContainer.alpha = x, 1, 0.2f).SetDelay(chargeStartDelayValue).OnStart(onStartRaiseItem);
		}

		private void onStartRaiseItem()
		{
			// Difficulty values are divided by 3 for the slider. The target marker's x maps
			// difficulty 0 to -32 and difficulty 3 to +32, spanning 64 units.
			m_View.raiseChargeEnableSlider.value = p.maxRaiseDifficulty / 3;
			Vector3 temp = m_View.raiseChargeTargetWeight.transform.localPosition;
			temp.x = 64 * (p.BoxToRaise.GetRaiseDifficulty() / 3) - 32;
			m_View.raiseChargeTargetWeight.transform.localPosition = temp;

			// The container is made visible at alpha 0, and the container tween raises its alpha
			// to 1.
			m_View.raiseChargeContainer.SetVisible(true);
			m_View.raiseChargeContainer.alpha = 0;

			m_View.raiseChargeSuccess.alpha = 0;
		}

		private void OnRaiseItemChargeStop(params object[] data)
		{
			DOTween.Kill(chargeRaiseTween);
			chargeRaiseContainerTween.Kill();
			m_View.raiseChargeContainer.SetVisible(false);
		}

		private void OnRaiseItemChargeChange(params object[] data)
		{
			if(raiseSuccessSequence != null)
				raiseSuccessSequence.Kill();

			// Each change restarts the success pop: scale snaps to 0, then the sequence fades
			// alpha to 1 over 0.3 s and grows the scale to 1 over another 0.3 s.
			m_View.raiseChargeSuccess.transform.localScale = new Vector3(0, 0, 0);

			raiseSuccessSequence = DOTween.Sequence();
			raiseSuccessSequence.Append(DOTween.To(()=>m_View.raiseChargeSuccess.alpha, x=> m_View.raiseChargeSuccess.alpha = x, 1, 0.3f));
			raiseSuccessSequence.Append(DOTween.To(()=>m_View.raiseChargeSuccess.transform.localScale, x=> m_View.raiseChargeSuccess.transform.localScale = x, new Vector3(1, 1), 0.3f));

		}

		private void onChargeRaiseUpdate(float value)
		{
			// Lifting progress is divided by 3 to fit the slider's 0..1 range, the same scale used
			// for difficulty.
			m_View.raiseChargeBgSlider.value = p.GetLiftingChargeProgress() / 3;
		}

		
	}
}
