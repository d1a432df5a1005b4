/*
 * Drives the head-up display above another player: name, HP bar, floating damage and heal numbers,
 * a gem count and kill-count icons. OnUIInit builds the view, hands its number labels to the base
 * class and hides the gem and kill groups. BindPlayer resolves the player and picks ally or enemy
 * colours and sprites by comparing the player's team with the local team. The gem handlers filter
 * events by the bound player ID before updating the count.
 */
using System;
using UnityEngine;
using SolneZa;
namespace COW
{
    public class UIHudOtherPlayerInfoController : UIHudPlayerInfoInfoControllerBase
    {
        /// <summary>
        /// Only the ally and enemy pairs are applied, in BindPlayer.
        /// </summary>
        private static Color EnemyHPColor = new Color(1f, 0.12f, 0.12f);    //    red
        private static Color EnemyNameColor = new Color(1f, 0.12f, 0.12f);  //    red
        private static Color AllyHPColor = new Color(0f, 1f, 1f);           //    cyan
        private static Color AllyNameColor = new Color(0.65f, 0.97f, 1f);   //    light cyan
        private static Color Team1HPColor = new Color(0.114f, 0.75f, 0.92f);   //    Tiffany
        private static Color Team1NameColor = new Color(0.114f, 0.75f, 0.92f);  //   Tiffany
        private static Color Team2HPColor = new Color(1f, 0.1f, 0.96f);    //  Pink
        private static Color Team2NameColor = new Color(1f, 0.1f, 0.96f);  //  Pink
        private static Color Team3HPColor = new Color(1f, 0.36f, 0f);  // Orange
        private static Color Team3NameColor = new Color(1f, 0.36f, 0f);    //  Orange
        private static Color Team4HPColor = new Color(0.97f, 0.769f, 0.098f);  //     Yellow
        private static Color Team4NameColor = new Color(0.97f, 0.769f, 0.098f);    //   Yellow

        private HudOtherPlayerInfoView m_View;
        private int killScore;
        private int bigGemCount;
        /// <summary>
        /// Looked up again in BindPlayer after the base class has bound the same ID.
        /// </summary>
        private Player p;

        public UIHudOtherPlayerInfoController()
        {
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDOTHERPLAYERINFO;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<HudOtherPlayerInfoView>();

            m_View.lbName.text = string.Empty;

            m_View.barHP.value = 1f;
            m_View.barHP.SetVisible(false);

            // These fields are what ShowDamageNumber uses as prefabs; while they are null, no
            // numbers appear.
            m_DamageNumber = m_View.damageNumber;
            m_HealNumber = m_View.healNumber;
            m_View.topPlayerIcon.enabled = false;

            m_View.iconKillCountGroup.SetActive(false);

            // killScore is still 0 here, so this only hides the kill container.
            refreshKillScore();
            m_View.gemContainer.SetActive(false);
            m_View.killContainer.SetActive(false);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
        }

        private void OnLeadingTeamChange(params object[] data)
        {
        }

        private void OnPlayerUpgrade(params object[] data)
        {
            // In this event data[0] is a Player, while in OnPlayerScoreChange it is a PlayerID.
            if (this.m_BindPlayerID != ((Player)data[0]).PlayerID)
            {
                return;
            }

            // Convert.ToInt16 throws OverflowException for values outside the Int16 range.
            this.bigGemCount = Convert.ToInt16(data[1]);
            refreshGemCount();

            Debug.Log("@@ OnPlayerUpgrade() " + data[1]);
        }

        private void OnPlayerScoreChange(params object[] data)
        {
            if (this.m_BindPlayerID != (PlayerID)data[0])
            {
                return;
            }

            this.bigGemCount = Convert.ToInt16(data[1]);

            refreshGemCount();
        }

        public override void BindPlayer(PlayerID pID)
        {
            // The base class sets m_BindPlayerID and m_BindPlayer and snaps the widget to the
            // player; if the player is not found, the view keeps its previous text and colours.
            base.BindPlayer(pID);
            p = GameFacade.CurrentMatch().GetPlayer(m_BindPlayerID);
            if (null != p)
            {
                m_View.playerNameLabel.text = p.NickName;

                if (p.TeamID == GameFacade.LocalTeamID())
                {
                    // Ally frames swap the plain backgrounds for the ally ones; only icon 4 uses
                    // the large sprite, the rest share the small one.
                    this.m_View.gemBg.enabled = this.m_View.killBg.enabled = false;
                    (this.m_View.gemBgAlly).enabled = (this.m_View.killBgAlly).enabled = true;

                    var spriteName = "tdm_killcount_ally_s";
                    this.m_View.killIcon_4.spriteName = "tdm_killcount_ally_l";
                    this.m_View.killIcon_3.spriteName = this.m_View.killIcon_2.spriteName = this.m_View.killIcon_1.spriteName = this.m_View.killIcon_0.spriteName = spriteName;
                }
                else
                {
                    this.m_View.gemBg.enabled = this.m_View.killBg.enabled = true;
                    (this.m_View.gemBgAlly).enabled = (this.m_View.killBgAlly).enabled = false;
                    var spriteName = "tdm_killcount_enemy_s";
                    this.m_View.killIcon_4.spriteName = "tdm_killcount_enemy_l";
                    this.m_View.killIcon_3.spriteName = this.m_View.killIcon_2.spriteName = this.m_View.killIcon_1.spriteName = this.m_View.killIcon_0.spriteName = spriteName;
                }

                m_View.lbName.text = p.NickName;
                if (p.TeamID == GameFacade.LocalTeamID())
                {
                    m_View.spBarFG.color = AllyHPColor;
                    m_View.lbName.color = AllyNameColor;
                }
                else
                {
                    m_View.spBarFG.color = EnemyHPColor;
                    m_View.lbName.color = EnemyNameColor;
                }

                // Runs one update straight away so position and HP are right before the next
                // LateUpdate.
                UpdateInfo();
            }
        }

        private void InitializeInfo()
        {

        }

        private Vector3 GetRefPos(Player p)
        {
            return p.Position;
        }

        private void refreshGemCount()
        {
            // A count of 0 hides the container; any other value, including a negative one, shows
            // it with the number.
            var more1Gem = 0 != this.bigGemCount;
            this.m_View.gemContainer.SetActive(more1Gem);
            this.m_View.gemCount.text = this.bigGemCount.ToString();
        }

        private void refreshKillScore()
        {
            var more1Kill = 0 != this.killScore;

            this.m_View.killContainer.SetActive(more1Kill);

            if (more1Kill)
            {
                this.m_View.iconKillCountGroup.SetActive(this.killScore > 0);
                // Example: a score of 3 shows icons 0 to 2 and hides 3 and 4; a score of 5 shows
                // only icon 4, the single large icon used past four kills. A negative score shows
                // the container but hides the icon group.
                this.m_View.killIcon_0.SetVisible(this.killScore >= 1 && this.killScore <= 4);
                this.m_View.killIcon_1.SetVisible(this.killScore >= 2 && this.killScore <= 4);
                this.m_View.killIcon_2.SetVisible(this.killScore >= 3 && this.killScore <= 4);
                this.m_View.killIcon_3.SetVisible(this.killScore >= 4 && this.killScore <= 4);
                this.m_View.killIcon_4.SetVisible(this.killScore > 4);
            }
        }
    }
}
