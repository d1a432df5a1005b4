/*
 * Shows one lobby team slot: either a bound player's level, name and portrait, or an empty
 * placeholder. InstantiateItem loads the prefab once into a static cache, adds it under a
 * container, attaches this component and runs Init, which builds the view, records the default
 * portrait sprite and wires the delete button. SetupControl then stores the delete callback and
 * empties the slot. BindingData and ClearBinding switch between the filled and empty states,
 * either instantly or through staggered DOTween tweens tagged with the slot id, and a separate
 * repeating flash tween marks highlighted slots.
 */
using UnityEngine;
using SolneZa;
using TsiU;
using DG.Tweening;

namespace COW
{
    public class LobbyTeamPlayerUISlot : MonoBehaviour
    {
        public delegate void DeleteCallback( LobbyTeamPlayerUISlot InSlot );

        /// <summary>
        /// When null, the delete button is hidden on bind and skipped by both animations.
        /// </summary>
        private DeleteCallback m_DeleteActionCallback;
        /// <summary>
        /// Captured in Init before anything can change the sprite, so ResetHeroPortrait can restore
        /// what the prefab showed.
        /// </summary>
        private UIAtlas m_atlasPortraitDefault;
        private string m_strPortraitDefault;

        public HTTP_AccountInfo PlayerAccountInfo = null;

        private bool m_bIsHighlighted = false;
        /// <summary>
        /// True only inside StopHighlight, so the flash's OnComplete, which the completing Kill
        /// fires, does not restart the loop.
        /// </summary>
        private bool m_bStoppingHighlight = false;
        private UILobbyTeamPlayerPortraitView m_View = new UILobbyTeamPlayerPortraitView();

        private string StrSlotHighlightTweenId = "LobbyTeamPlayerUISlot_Highlight";
        /// <summary>
        /// Replaced in Init by the caller's id; DOTween.Kill in DoAnimation stops every tween
        /// carrying this id, so the id decides which animations are cancelled together.
        /// </summary>
        private string StrSlotTweenId = "TeamPlayerUISlot";

        /// <summary>
        /// Holds the local player's real portrait; ClearBinding does not clear it, so
        /// ResetHeroPortrait can show it again.
        /// </summary>
        private Texture m_PortaitTex;
        /// <summary>
        /// While true the slot shows the texture instead of the sprite, and BindingData and
        /// ClearBinding take the instant path instead of animating.
        /// </summary>
        private bool m_ShowingTexPortait = false;
        private bool m_bShowNameLabel = true;

        public ulong GetAccountId()
        {
            // An unbound slot reports 0.
            return PlayerAccountInfo != null ? PlayerAccountInfo.account_id : 0;
        }

        /// <summary>
        /// Static, so all slots share one load; a failed load is not cached and is retried on the
        /// next call.
        /// </summary>
        static GameObject m_GoPrefabRes = null;
        public static LobbyTeamPlayerUISlot InstantiateItem(GameObject InItemContainerGO, bool InShowNameLabel, string InStrSlotId )
        {
            if(m_GoPrefabRes == null)
            {
                m_GoPrefabRes = TSingleton<ResourceManager>.instance.GetResource(ResourceIDDef.UILOBBY_TEAM_PLAYER_PORTRAIT) as GameObject;
                if(m_GoPrefabRes == null)
                {
                    Debugger.LogError("[LobbyTeamPlayerPortrait] Failed to find item resource '" + ResourceIDDef.UILOBBY_TEAM_PLAYER_PORTRAIT.ToString() + "'!");
                    return null;
                }
            }
            GameObject newItemGO = NGUITools.AddChild(InItemContainerGO, m_GoPrefabRes);
            if(newItemGO == null)
            {
                Debugger.LogError("[LobbyTeamPlayerPortrait] Failed to instantiate new item!");
                return null;
            }

            // The component is added at runtime, so the prefab does not need to carry it.
            LobbyTeamPlayerUISlot newItem = newItemGO.AddComponent<LobbyTeamPlayerUISlot>();
            if (!newItem)
                return null;

            UIWidget containerWidget = InItemContainerGO.GetComponent<UIWidget>();
            if(containerWidget)
            {
                // Shifts the new widgets' depths by the container's depth so the item draws
                // relative to its container.
                NGUITools.AdjustDepth(newItemGO, containerWidget.depth);
            }
            // Init must run before SetupControl or BindingData, because it creates the view those
            // methods use.
            newItem.Init(InItemContainerGO, InShowNameLabel, InStrSlotId);
            return newItem;
        }

        void Init(GameObject InContainerGO, bool InShowNameLabel, string InStrSlotId )
        {
            m_bShowNameLabel = InShowNameLabel;
            StrSlotTweenId = InStrSlotId;
            m_View = new UILobbyTeamPlayerPortraitView();
            m_View.Init(null, this.transform);
            // Read before any SetPickedHeroPortrait call can overwrite the sprite.
            m_atlasPortraitDefault = m_View.SpritePortraitImg.atlas;
            m_strPortraitDefault = m_View.SpritePortraitImg.spriteName;

            //Assign delegate for delete button
            EventDelegate.Add(m_View.BtnDelete.onClick, OnDeleteClick );
        }

        public void SetupControl(DeleteCallback InDeleteActionCallback = null )
        {
            m_DeleteActionCallback = InDeleteActionCallback;
            // Clears without animation, so a freshly set-up slot is empty at once.
            ClearBinding();
        }

        public bool IsBoundWithPlayer()
        {
            return (PlayerAccountInfo != null);
        }

        public bool BindingData(HTTP_AccountInfo InPlayerInfo, bool InDoAnimation = true, bool InIsHighlighted = false )
        {
            // Assigned before the null check; a null player falls through to ClearBinding, which
            // leaves the field null as well.
            PlayerAccountInfo = InPlayerInfo;
            if (InPlayerInfo == null)
            {
                ClearBinding();
                return false;
            }

            // Stops any running flash first, so rebinding a highlighted slot does not start a
            // second repeating loop.
            if (m_bIsHighlighted) { StopHighlight(); }
            m_bIsHighlighted = InIsHighlighted;
            if (m_bIsHighlighted) { FlushHighlightRepeatedly(); }

            m_View.BtnDelete.SetVisible(m_DeleteActionCallback != null);
            m_View.LabelLevelMedal.text = InPlayerInfo.level.ToString();
            if(m_bShowNameLabel){
                m_View.LabelName.text = InPlayerInfo.nickname;
            }

            m_ShowingTexPortait = false;
            // Drops the previous binding's texture so another player's portrait cannot carry over.
            m_View.TexturePortrait.mainTexture = m_PortaitTex = null;

            //if it is local player, try to show the real portrait
            if(InPlayerInfo.account_id == LobbyManager.instance.GetAccountId())
            {
                // Only the local account gets a real texture; if GetMyPortrait returns null the
                // flag stays false and the sprite is used.
                m_PortaitTex = LobbyManager.instance.GetMyPortrait();
                m_View.TexturePortrait.mainTexture = m_PortaitTex;
                m_ShowingTexPortait = (m_PortaitTex != null );
            }  

            // For example, a local player with a portrait and InDoAnimation true takes the else
            // branch: the texture, medal and name show immediately with no tween.
            if (InDoAnimation && m_ShowingTexPortait == false )
            {
                DoAnimation(true);
            }
            else
            {
                ShowTexPortait(m_ShowingTexPortait);

                m_View.SpriteLevelMedal.SetVisible(true);
                m_View.LabelName.SetVisible(m_bShowNameLabel);
                m_View.SpriteEmptySlot.SetVisible(false);
            }
            return true;
        }

        public void ClearBinding(bool InDoAnimation = false )
        {
            PlayerAccountInfo = null;
            if (m_bIsHighlighted) 
            { 
                StopHighlight();
                m_bIsHighlighted = false; 
            }

            if(InDoAnimation && m_ShowingTexPortait == false )
            {
                DoAnimation(false);
            }
            else
            {
                // ResetHeroPortrait may show the texture again, but the lines after it hide both
                // portraits, leaving only the empty-slot sprite and nothing else.
                ResetHeroPortrait();
                m_View.BtnDelete.SetVisible(false);
                m_View.SpriteEmptySlot.SetVisible(true);
                m_View.SpritePortraitImg.SetVisible(false);
                m_View.TexturePortrait.gameObject.SetActive( false );
                m_View.SpriteLevelMedal.SetVisible( false );
                m_View.LabelName.SetVisible(false);
            }
            // Reset after both branches; the animated branch has already read the flag inside
            // DoAnimation.
            m_ShowingTexPortait = false;
        }

        public void SetPickedHeroPortrait(UIAtlas InAtlas, string InHeroSprite )
        {
            m_View.SpritePortraitImg.atlas = InAtlas;
            m_View.SpritePortraitImg.spriteName = InHeroSprite;
            // A picked hero sprite always takes priority over the real portrait texture.
            ShowTexPortait(false);
        }

        public void ResetHeroPortrait()
        {
            m_View.SpritePortraitImg.atlas = m_atlasPortraitDefault;
            m_View.SpritePortraitImg.spriteName = m_strPortraitDefault;
            ShowTexPortait((m_PortaitTex != null));
        }

        /// <summary>
        /// Keeps the flag and the visibility in step: exactly one of texture and sprite is shown.
        /// </summary>
        void ShowTexPortait(bool b)
        {
            m_ShowingTexPortait = b;
            m_View.TexturePortrait.gameObject.SetActive( b );
            m_View.SpritePortraitImg.SetVisible(b==false);
        }

        #region Animation
        private void DoAnimation(bool InReveal)
        {
            // Cancels a running reveal or hide first, so an earlier hide's OnComplete cannot reset
            // the portrait after a quick rebind.
            DOTween.Kill(StrSlotTweenId);
            if (InReveal)
            {
                m_View.TexturePortrait.gameObject.SetActive( m_ShowingTexPortait );
                m_View.SpritePortraitImg.SetVisible(m_ShowingTexPortait == false);
                
                //Portrait
                if ( !m_ShowingTexPortait )
                {//hero portrait
                    m_View.SpritePortraitImg.DoTweenFadeIn(0.5f, 1).SetId(StrSlotTweenId);
                }
                else
                {
                    //player real portrait
                    m_View.TexturePortrait.DoTweenFadeIn( 0.5f, 1 ).SetId(StrSlotTweenId);
                }

                //Delete button
                if(m_DeleteActionCallback != null)
                {
                    // Staggered delays of 0.3, 0.4 and 0.5 s pop the button, medal and name in
                    // sequence; the empty-slot sprite is hidden only when the name tween ends, 1.5
                    // s after the start.
                    m_View.BtnDelete.DoTweenScale(0f, 1f, 0.8f, Ease.OutElastic).SetDelay(0.3f).SetId(StrSlotTweenId);
                }

                //Medal label
                m_View.SpriteLevelMedal.DoTweenScale(0f, 1f, 0.8f, Ease.OutElastic).SetDelay(0.4f).SetId(StrSlotTweenId);

                //Character name label 
                m_View.LabelName.DoTweenScaleX(0f, 1f, 1f, Ease.OutElastic).SetDelay(0.5f).OnComplete(()=> m_View.SpriteEmptySlot.SetVisible(false)).SetId(StrSlotTweenId);
            }
            else
            {
                // The placeholder appears at once, and the hide runs in reverse order: the name at
                // 0 s, the medal at 0.3 s, the button at 0.4 s and the portrait at 0.5 s.
                m_View.SpriteEmptySlot.SetVisible(true);

                //Character name label 
                m_View.LabelName.DoTweenScaleX(1f, 0f, 1f, Ease.InElastic).SetId(StrSlotTweenId);

                //Medal label
                m_View.SpriteLevelMedal.DoTweenScale(1f, 0f, 0.8f, Ease.OutCubic).SetDelay(0.3f).SetId(StrSlotTweenId);

                //Delete button
                if (m_DeleteActionCallback != null)
                {
                    m_View.BtnDelete.DoTweenScale(1f, 0f, 0.8f, Ease.OutCubic).SetDelay(0.4f).SetId(StrSlotTweenId);
                }

                //Portrait
                if (m_ShowingTexPortait == false)
                {//hero portrait
                    // After the fade, ResetHeroPortrait restores the default sprite for the next
                    // binding.
                    m_View.SpritePortraitImg.DoTweenFadeOut(0.5f).SetDelay(0.5f).OnComplete(ResetHeroPortrait).SetId(StrSlotTweenId);
                }
                else
                {
                    //player real portrait
                    m_View.TexturePortrait.DoTweenFadeOut(0.5f ).SetDelay(0.5f).OnComplete(ResetHeroPortrait).SetId(StrSlotTweenId);
                }
            }
        }
        #endregion

        /// <summary>
        /// The flash calls itself again each time it completes. It only stops when StopHighlight is
        /// called, or when DOTween.Kill is called with the highlight id without completing.
        /// </summary>
        public void FlushHighlightRepeatedly()
        {
            // Each completed flash schedules the next one unless StopHighlight has raised the
            // stopping flag.
            m_View.itemWidget.DoTweenFlashColor(Color.white * 0.65f, 1, 0.7f).OnComplete(() => { if (!m_bStoppingHighlight) FlushHighlightRepeatedly(); }).SetId(StrSlotHighlightTweenId);
        }

        private void StopHighlight()
        {
            m_bStoppingHighlight = true;
            // Killing with complete set to true fires OnComplete, so the flag must be raised
            // before this call and lowered after it.
            DOTween.Kill(StrSlotHighlightTweenId, true);
            m_bStoppingHighlight = false;
        }

        public void OnDeleteClick()
        {
            // Passes this slot so the owner knows which slot's delete button was pressed.
            if (m_DeleteActionCallback != null) { m_DeleteActionCallback(this); }
        }
    }
}
