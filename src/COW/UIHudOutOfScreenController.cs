/*
 * Puts a portrait of a bound player at the screen edge, pointing toward that player, while they
 * are off screen. Each LateUpdate projects the local player and the target to screen pixels.
 * MathUnity.LineRectIntersection is then tested against a rect just larger than the screen, and if
 * that hits, against a rect shrunk by the portrait radius to get the edge point. The portrait is
 * moved there and rotated toward the target, and a DOTween alpha fade runs whenever visibility
 * changes. Attack and retreat pings for the bound player make the portrait flash.
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;

namespace COW
{
    public class UIHudOutofScreenController : UIBaseController
    {
        HudOutOfScreenPortraitView m_View;
        /// <summary>
        /// Portrait sprite and sizes depend on the bound player and the UI root, so they are set up
        /// lazily on the first update that finds both players.
        /// </summary>
        bool m_bPortraitInited;
        /// <summary>
        /// Set to 1 px, so the outer rect reaches one pixel past each screen edge.
        /// </summary>
        float m_fCharacterBoundRadiusInPixel;
        float m_fPortraitRadiusInPixel;

        bool m_bVisibility;
        Tween tween;
        /// <summary>
        /// Made unique per bound player during setup, so killing tweens by ID affects only this
        /// portrait.
        /// </summary>
        string m_strTweenId = "UIHUDOutOfScreenTweenId";
        PlayerID m_BindPlayer = PlayerID.INVALID;

        public UIHudOutofScreenController()
        {
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUD_OUT_OF_SCREEN_PORTRAIT;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<HudOutOfScreenPortraitView>();
            m_View.Container.SetVisible(false);

            // Raises the widget's depth by 1000 so the portrait draws above most other HUD
            // widgets.
            NGUITools.AdjustDepth(gameObject, 1000);

            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.RECEIVED_GAME_MESSAGE, OnReceivedGameMSg);
        }

        public void BindPlayer(PlayerID pID)
        {
            m_BindPlayer = pID;

            UpdateStatus();
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();

            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.RECEIVED_GAME_MESSAGE, OnReceivedGameMSg);
        }

        private void LateUpdate()
        {
            UpdateStatus();
        }

        void UpdateStatus()
        {
            Player local_player = GameFacade.CurrentMatch().GetLocalPlayer();
            Player player = GameFacade.CurrentMatch().GetPlayer(m_BindPlayer);
            // Skips binding to the local player and any missing player; the portrait then keeps
            // its last position and fade state.
            if (null == player || null == local_player || local_player == player)
            {
                return;
            }

            if (!m_bPortraitInited)
            {
                UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);

                UIManager.BindAtlasSpriteByResourceID(player.HeroData.ResIcon, m_View.SpritePortrait);

                m_fCharacterBoundRadiusInPixel = 1f;

                float heroImgScale = 1f;
                // Scales the portrait against a 1280 reference height; for example, a manualHeight
                // of 720 gives 0.5625.
                heroImgScale = ((float)uiRoot.manualHeight / 1280f);
                m_View.Container.transform.localScale = Vector3.one * heroImgScale;

                // Example: a frame 100 wide, scale 0.5625 and pixelSizeAdjustment 1 give a radius
                // of 28.125 px; this keeps the whole portrait inside the inner rect.
                m_fPortraitRadiusInPixel = m_View.SpriteFrame.localSize.x / 2f * heroImgScale / uiRoot.pixelSizeAdjustment;

                m_strTweenId = "UIHUDOutOfScreenTweenId_" + m_BindPlayer.ToString();

                m_bPortraitInited = true;
            }

            // Get Positions of Local Player and Binded player
            Vector3 target_pos_ingame = player.Position;
            Vector3 target_pos_inner = Camera.main.WorldToScreenPoint(target_pos_ingame);
            Vector3 hero_pos_ingame = local_player.Position;
            Vector3 hero_pos_inner = Camera.main.WorldToScreenPoint(hero_pos_ingame);

            // Outer test rect: the screen grown by the bound radius on every side, used to decide
            // whether the portrait should show.
            Rect soulCaptureOutOfScreenRect = new Rect(
                -m_fCharacterBoundRadiusInPixel,
                -m_fCharacterBoundRadiusInPixel,
                Screen.width + m_fCharacterBoundRadiusInPixel * 2f,
                Screen.height + m_fCharacterBoundRadiusInPixel * 2f);

            Vector2 intersectPoint = new Vector2();

            bool visible = false;
            if (MathUnity.LineRectIntersection(
                                        hero_pos_inner,
                                        target_pos_inner,
                                        soulCaptureOutOfScreenRect,
                                        ref intersectPoint))
            {
                // Inner rect, inset by the portrait radius, gives the point where the portrait is
                // placed.
                Rect wndRect =
                    new Rect(
                        m_fPortraitRadiusInPixel,
                        m_fPortraitRadiusInPixel,
                        Screen.width - m_fPortraitRadiusInPixel * 2f,
                        Screen.height - m_fPortraitRadiusInPixel * 2f);
                if (MathUnity.LineRectIntersection(
                            hero_pos_inner,
                            target_pos_inner,
                            wndRect,
                            ref intersectPoint))
                {
                    Vector3 outofscreen_position_inner = UICamera.mainCamera.ScreenToWorldPoint(intersectPoint);
                    // Keeps the widget's own depth, since the point converted from screen space
                    // would carry the 2D point's zero z.
                    outofscreen_position_inner.z = this.gameObject.transform.position.z;

                    this.gameObject.transform.position = outofscreen_position_inner;
                    Vector2 angleVector = (target_pos_inner - hero_pos_inner).normalized;
                    // Vector2.Angle is unsigned, at most 180; for a downward direction it is
                    // mirrored. For example, (0,-1) gives 90 and becomes 270.
                    float fAngel = Vector2.Angle(new Vector2(1f, 0f), angleVector);
                    if (angleVector.y < 0)
                    {
                        fAngel = 360 - fAngel;
                    }
                    this.gameObject.transform.localEulerAngles = new Vector3(0, 0, fAngel);
                    // The mask is counter-rotated so the portrait image stays upright while the
                    // frame turns.
                    m_View.PanelMask.transform.localEulerAngles = new Vector3(0, 0, -fAngel);
                    visible = true;
                }
            }
            if (m_bVisibility != visible)
            {
                float fadeTime = 0.3f;
                DG.Tweening.DOTween.Kill(m_strTweenId, false);
                if (visible)
                {
                    if (!m_View.Container.IsVisible())
                    {
                        m_View.Container.DoTweenAlpha(0.0f, 1.0f, fadeTime, Ease.OutCubic).SetId(m_strTweenId);
                    }
                    else if (m_View.Container.alpha < 1f)
                    {
                        // Resumes from a partial fade in proportional time; for example, alpha 0.4
                        // gives 0.6 × 0.3 = 0.18 s.
                        float fTime = (1f - m_View.Container.alpha) * fadeTime;
                        m_View.Container.DoTweenAlpha(m_View.Container.alpha, 1.0f, fTime, Ease.OutCubic).SetId(m_strTweenId);
                    }
                }
                else
                {
                    if (m_View.Container.IsVisible())
                    {
                        // The fade-out time scales with the current alpha, so a fully shown
                        // portrait takes the full 0.3 s.
                        float fTime = m_View.Container.alpha * fadeTime;
                        m_View.Container.DoTweenAlpha(1.0f, 0.0f, fTime, Ease.OutCubic).SetId(m_strTweenId);
                    }
                }
                m_bVisibility = visible;
            }
        }

        private void OnReceivedGameMSg(params object[] data)
        {
            GameMessageType msgType = (GameMessageType)data[0];
            if (msgType != GameMessageType.AttackPing && msgType != GameMessageType.RetreatPing)
            {
                return;
            }

            // data[2] carries the player ID as a byte, which must be unboxed as byte before the
            // cast to PlayerID.
            if (m_BindPlayer != (PlayerID)(byte)data[2])
            {
                return;
            }

            if (null != tween)
            {
                // Any running flash is stopped first so two colour tweens never fight over the
                // sprite.
                DOTween.Kill(tween);
                tween = null;
            }

            Color initialColor = Color.white;
            Color tweenColor = msgType == GameMessageType.AttackPing ? Color.green : Color.red;
            UISprite sprite = m_View.SpritePortrait;
            sprite.color = initialColor;
            // Tweens from white to green for an attack ping or red for a retreat ping over 1 s,
            // repeated 5 times, then restores white and clears the handle.
            tween = DOTween.To(() => sprite.color, c => sprite.color = c, tweenColor, 1f).SetLoops(5).OnComplete( () => 
            {
                tween = null;
                sprite.color = initialColor;
            });
        }
    }
}
