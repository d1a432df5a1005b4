/*
 * End-of-match result panel. It starts hidden on open and becomes visible when the lobby
 * dispatches GAME_RESULT, which shows a win, lose or draw background with a pop-in animation.
 * GAME_STATS_RESULT then fills in gold and experience from a JSON income string, shows a limit
 * notice when either is zero, and, when a level reward is present, captures and blurs the screen
 * behind a level-up panel. The back, more and ok buttons go to the lobby, start another online
 * game, or close the level-up panel, raising OnHide or OnHideLevelUp.
 */
using UnityEngine;
using System.Collections;
using SolneZa;

namespace COW
{
	public class UIHudGameResultController : UIBaseController
	{
		/// <summary>
		/// Localization keys; ShowStatsResult picks one depending on whether gold, exp or both came
		/// back as zero.
		/// </summary>
		public const string GOLD_LIMIT = "TXT_LOBBY_GAME_RESULT_GOLD_LIMIT";
		public const string EXP_LIMIT = "TXT_LOBBY_GAME_RESULT_EXP_LIMIT";
		public const string GOLD_EXP_LIMIT = "TXT_LOBBY_GAME_RESULT_GOLD_EXP_LIMIT";

		/// <summary>
		/// Seconds the back and more buttons stay disabled after a result appears, counted in real
		/// time.
		/// </summary>
		public static float DelayShowBackBtTime = 1.0f;

		public event System.Action OnHideLevelUp;
		public event System.Action OnHide;

		private HudGameResultView m_View;

		private bool m_win = false;
		private bool m_lose = false;

		private bool m_firstWin = false;

		private BlurImageEffect m_blurEffect;
		public RenderTexture m_blurBg;

		/// <summary>
		/// Gates the more button in ShowLevelup; it is false unless set elsewhere.
		/// </summary>
		private bool m_ShowMoreBtn = false;
		/// <summary>
		/// Cleared by DisableMoreBtn, after which EnableButtons keeps the more button disabled.
		/// </summary>
		private bool m_MoreBtnEnabled = true;

		public static ResourceID GetResourceID()
		{
			return ResourceIDDef.UIHUDGAMERESULT;
		}

		public UIHudGameResultController()
			: base()
		{
		}

		protected override void OnUIInit()
		{
			base.OnUIInit();

			m_View = CreateView<HudGameResultView>();
			EventDelegate.Add(m_View.moreBt.onClick, OnClickMore);
			EventDelegate.Add(m_View.backBt.onClick, OnClickBack);
			EventDelegate.Add(m_View.okBt.onClick, OnClickOk);

			// Registered once at init and removed at destroy, so results arrive even while the
			// panel is hidden.
			LobbyManager.RegisterEvent(EventID.GAME_RESULT, ShowGameResult);
			LobbyManager.RegisterEvent(EventID.GAME_STATS_RESULT, ShowStatsResult);
		}

		protected override void OnUIDestory()
		{
			base.OnUIDestory();

			LobbyManager.UnregisterEvent(EventID.GAME_RESULT, ShowGameResult);
			LobbyManager.UnregisterEvent(EventID.GAME_STATS_RESULT, ShowStatsResult);
		}

		protected override void OnUIOpen()
		{
			gameObject.SetActive (false);
		}

		/// <summary>
		/// Expects data[0] = win and data[1] = lose. Neither true means a draw.
		/// </summary>
		public void ShowGameResult(params object[] data)
		{
            SolneZa.BSLog.LogAndFlush("[UIHudGameResultController]  'ShowGameResult' invoked ...");
			HidePanels();
			m_win = (bool)data[0];
			m_lose = (bool)data[1];

			// Both flags set is logged and treated as a win.
			if (m_win && m_lose)
			{
				Debugger.LogError("win & lose");
				m_lose = false;
			}

			if (m_win)
			{
				m_View.win_bg.SetActive(true);
			}
			else if (m_lose)
			{
				m_View.lose_bg.SetActive(true);
			}
			else
			{
				m_View.deuce_bg.SetActive(true);
			}

			this.gameObject.SetActive(true);

			// The container starts at y = -60, fully transparent and at zero scale.
			UIWidget pw = m_View.container;
			Vector3 pPos = pw.transform.localPosition;
            pPos.y = -60f;
			pw.transform.localPosition = pPos;

			float duration = 0.3f;
            pw.alpha = 0f;
            TweenAlpha.Begin(pw.gameObject, duration, 1f);

            pw.transform.localScale = Vector3.zero;
            // Container grows from zero to its normal size while fading in over 0.3 seconds.
            TweenScale.Begin(pw.gameObject, duration, Vector3.one);

            StartCoroutine(DelayShowBackButton());
        }

        private IEnumerator DelayShowBackButton()
        {
            EnableButtons(false);
            yield return new WaitForSecondsRealtime(DelayShowBackBtTime);
            EnableButtons(true);
        }

        /// <summary>
        /// The back button follows enable. The more button also needs a non-offline lobby build and
        /// must not have been disabled by DisableMoreBtn.
        /// </summary>
        private void EnableButtons(bool enable)
        {
            m_View.backBt.isEnabled = enable;
            m_View.moreBt.isEnabled = enable && !LobbyManager.instance.IsLobbyDevOfflineVersion() && m_MoreBtnEnabled;
        }

		private void HidePanels()
		{
            m_View.win_bg.SetActive(false);
            m_View.lose_bg.SetActive(false);
            m_View.deuce_bg.SetActive(false);
			m_View.firstWinContainer.SetActive(false);
			m_View.stats.SetActive(false);
			m_View.levelUpContainer.SetActive(false);
			m_View.limitText.gameObject.SetActive(false);
		}

		public void ShowStatsResult(params object[] data)
		{
            SolneZa.BSLog.LogAndFlush("[UIHudGameResultController]  'ShowStatsResult' invoked ...");
			// Stats are ignored unless ShowGameResult has already made the panel active.
			if ( ! this.gameObject.activeSelf )
			{
				return;
			}

			HTTP_PlayerStats stats = (HTTP_PlayerStats)data[0];

			LitJson.JsonData json = LitJson.JsonMapper.ToObject(stats.income);
			int totalCoins = (int)json["total_coins"];
			int totalMatchCoins = (int)json["db_first_map_match_coins"];
			int totalExp = (int)json["exp_total"];
			int totalMatchExp = (int)json["exp_daily"];

			// A first win is any match-specific coin or exp bonus. The split labels then show base
			// and bonus separately; for example, total_coins 150 with db_first_map_match_coins 100
			// gives "+ 50" and "+ 100".
			m_firstWin = totalMatchCoins > 0 || totalMatchExp > 0;

			if (m_firstWin)
			{
                m_View.firstWinContainer.SetActive(true);
				m_View.goldLabel1.text = "+ " + (totalCoins - totalMatchCoins);
				m_View.expLabel1.text = "+ " + (totalExp - totalMatchExp);
				m_View.goldLabel2.text = "+ " + totalMatchCoins;
				m_View.expLabel2.text = "+ " + totalMatchExp;
			}
			else
			{
                m_View.stats.SetActive(true);
				m_View.goldLabel.text = "+ " + totalCoins;
				m_View.expLabel.text = "+ " + totalExp;
			}

			bool noCoins = totalCoins == 0;
			bool noExp = totalExp == 0;

			// show limit if gold or exp is zero
			if (noCoins && noExp)
			{
				m_View.limitText.text = SolneZa.LocManager.instance.DoLoc(GOLD_EXP_LIMIT);
			}
			else if(noCoins)
			{
				m_View.limitText.text = SolneZa.LocManager.instance.DoLoc(GOLD_LIMIT);
			}
			else if(noExp)
			{
				m_View.limitText.text = SolneZa.LocManager.instance.DoLoc(EXP_LIMIT);
			}
			m_View.limitText.gameObject.SetActive(noCoins || noExp);

			// Enables the buttons at once, even if the DelayShowBackButton wait has not finished.
			EnableButtons(true);

			// if level up -- show animated panel
			m_View.levelUpContainer.SetActive(false);
			// A reward_level above zero triggers the level-up panel.
			int level = (int)json["reward_level"];
			bool hasReward = level > 0;
			if (hasReward)
			{
				int gold = (int) json["level_reward_coins"];
				if (gold > 0) {
                    m_View.lvlGold.text = "+ " + gold;
                }
				m_View.levelupGold.SetActive(gold > 0);
				// data[1] may be null, in which case the lobby's stored account info is used.
				HTTP_AccountInfo account = (HTTP_AccountInfo)data[1];
				if (account == null)
				{
					account = LobbyManager.instance.GetAccountInfo();
				}
                m_View.playerName.text = account.nickname.ToUpper();

				// set levelup exp progress
				float p = 0;
				if (account.next_level_exp <= 0)
				{
					p = 1;
				}
				else
				{
					// Fraction of the current level's exp span. For example, cur_level_exp 100,
					// next_level_exp 300 and experience 250 give 150 / 200 = 0.75. A non-positive
					// next level, an empty span or overflow shows a full bar.
					int max = account.next_level_exp - account.cur_level_exp;
					int cur = account.experience - account.cur_level_exp;
					if (cur >= max || max == 0)
					{
						p = 1;
					}
					else
					{
						p= (float)cur / max;
					}
				}
				m_View.lvlProgress.value = p;
                m_View.lvlNumber.text = account.level.ToString();

				// set portrait
				Texture portrait = LobbyManager.instance.GetMyPortrait();
                m_View.TexturePortrait.mainTexture = portrait;
				bool hasPortraitTexture = portrait != null;
                // Shows the portrait texture when one exists, and the fallback sprite otherwise.
                m_View.TexturePortrait.gameObject.SetActive(hasPortraitTexture);
				m_View.SpritePortrait.gameObject.SetActive(!hasPortraitTexture);

				StartCoroutine(StartBlur());
			}
		}

		/// <summary>
		/// Creates the blur effect and a screen-sized render texture with no depth buffer the first
		/// time, then reuses them for later results.
		/// </summary>
		private void SetupBlur()
		{
			if (m_blurEffect == null)
			{
				m_blurEffect = new BlurImageEffect();
			}

			if (m_blurBg == null)
			{
				m_blurBg = new RenderTexture(Screen.width, Screen.height, 0);
			}

			m_View.lvlupBg.mainTexture = m_blurBg;
		}

		/// <summary>
		/// Waits one frame after setup, then points the UI camera at m_blurBg for a frame so it
		/// captures the current UI. After restoring the camera to the screen, it blurs the capture
		/// in place and only then shows the level-up panel on top of it.
		/// </summary>
		private IEnumerator StartBlur()
		{
			SetupBlur();

			yield return null;

			UICamera.mainCamera.targetTexture = m_blurBg;
			Graphics.Blit(m_blurBg, null);
			yield return null;

			UICamera.mainCamera.targetTexture = null;
			m_blurEffect.Blur(m_blurBg, m_blurBg);

			ShowLevelup(true);
		}

		/// <summary>
		/// true hides the result backgrounds, buttons and gold/exp panel and shows the level-up
		/// container; false restores the result view using the stored win, lose and first-win
		/// flags.
		/// </summary>
		private void ShowLevelup(bool show)
		{
            m_View.win_bg.SetActive(!show && m_win);
            m_View.lose_bg.SetActive(!show && m_lose);
            m_View.deuce_bg.SetActive(!show && !m_win && !m_lose);

			// other pan
			m_View.moreBt.gameObject.SetActive(!show && m_ShowMoreBtn);
			m_View.backBt.gameObject.SetActive(!show);
			if (m_firstWin)
			{
                m_View.firstWinContainer.SetActive(!show);
			}
			else
			{
                m_View.stats.SetActive(!show);
			}

			// levelup container
			m_View.levelUpContainer.SetActive(show);
		}

		/// <summary>
		/// Disables the more button now and keeps it disabled for later EnableButtons calls.
		/// </summary>
		public void DisableMoreBtn()
		{
			m_View.moreBt.isEnabled = m_MoreBtnEnabled = false;
		}

		protected void OnClickMore()
		{
			LobbyManager.instance.EnterOnlineGame();
		}

		/// <summary>
		/// Returns to the lobby before notifying OnHide listeners.
		/// </summary>
		protected void OnClickBack()
		{
			LobbyManager.instance.EnterLobby(string.Empty);
			if ( this.OnHide != null )
			{
				this.OnHide();
			}
		}

		/// <summary>
		/// Closes the level-up panel back to the result view, then notifies OnHideLevelUp
		/// listeners.
		/// </summary>
		protected void OnClickOk()
		{
            ShowLevelup(false);
			if ( this.OnHideLevelUp != null )
			{
				this.OnHideLevelUp();
			}
		}
	}
}
