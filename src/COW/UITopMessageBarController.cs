/*
 * Shows the network state in the top bar as a coloured sprite: hidden for None, solid for
 * connected or disconnected, and flashing while trying to connect. The flash reschedules itself on
 * completion under a shared tween id. It stops once the stored status is no longer TryConnecting
 * or the id is killed.
 */
using UnityEngine;
using SolneZa;

using DG.Tweening;


namespace COW
{
	public class UITopMessageBarController : UIBaseController
	{
        private ENetUIStatus LastUIStatus = ENetUIStatus.None;
        /// <summary>
        /// Colours are picked by the status value cast to uint: index 0 is grey, 1 green, 2 yellow
        /// and 3 red.
        /// </summary>
        Color[] NetStatusColor = new Color[]{ Color.grey, Color.green, Color.yellow, Color.red};

        string StrNetFlushTweenID = "UITOPMessageNetFlushID";
        UITopMessageBarView m_View;
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UITOP_MESSAGE_BAR;
        }
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UITopMessageBarView>();
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        public void UpdateNetStatus(ENetUIStatus InStatus)
        {
            LastUIStatus = InStatus;

            m_View.SpriteConnectStatus.gameObject.SetActive(InStatus != ENetUIStatus.None);
            switch (InStatus)
            {
                case ENetUIStatus.Connected:
                case ENetUIStatus.Disconnected:
                    {
                        // Killing any running flash keeps it from overwriting the solid colour set
                        // next.
                        DOTween.Kill(StrNetFlushTweenID, false);
                        m_View.SpriteConnectStatus.color = NetStatusColor[(uint)InStatus];
                    } break;
                case ENetUIStatus.TryConnecting:
                    {
                        DOTween.Kill(StrNetFlushTweenID, false);
                        m_View.SpriteConnectStatus.color = NetStatusColor[(uint)ENetUIStatus.TryConnecting];
                        FlushUIRepeatedly();
                    } break;
            }
        }

        public void FlushUIRepeatedly()
        {
            ENetUIStatus cachedLastStatus = LastUIStatus;
            if (cachedLastStatus != ENetUIStatus.TryConnecting)
            {
            }
            else
            {
                // Each finished flash calls this method again, and the status check above ends the
                // loop once UpdateNetStatus stores another status.
                m_View.SpriteConnectStatus.DoTweenFlashColor(NetStatusColor[2], 5, 5f).OnComplete(FlushUIRepeatedly).SetId(StrNetFlushTweenID);
            }
        }

	}
}
