/*
 * Keeps a label over a bound player's head. BindPlayer stores the id and sets the nickname, and
 * every LateUpdate re-projects the character's top point from the main camera into the UI camera
 * and refreshes the text.
 */
using UnityEngine;
using SolneZa;


namespace COW
{
    class UIHudNameController : UIBaseController
    {
        private UIHudNameView m_View;
        private FollowCamera m_FollowCamera;
        private PlayerID m_BindPlayer = PlayerID.INVALID;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDNAME;
        }

        override protected void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIHudNameView>();
            m_View.Name.text = string.Empty;
        }

        override protected void OnUIOpen()
        {
            base.OnUIOpen();

            m_FollowCamera = UnityEngine.Camera.main.GetComponent<FollowCamera>();
        }

        public void BindPlayer(PlayerID pID)
        {
            m_BindPlayer = pID;
            Player p = GameFacade.CurrentMatch().GetPlayer(m_BindPlayer);
            if (p == null)
                return;

            m_View.Name.text = p.NickName;
            UpdateNamePosition();
        }

        /// <summary>
        /// LateUpdate runs after Update, so the label follows the player's position for the current
        /// frame.
        /// </summary>
        void LateUpdate()
        {
            UpdateNamePosition();
        }

        void UpdateNamePosition()
        {
            // Nothing happens until BindPlayer has set an id.
            if (m_BindPlayer == PlayerID.INVALID)
                return;

            Player p = GameFacade.CurrentMatch().GetPlayer(m_BindPlayer);
            if (p == null)
                return;

            Vector3 transPos = GetRefPos(p);
            // Projecting through screen space maps the 3D point into UI world coordinates.
            Vector3 posScreen = Camera.main.WorldToScreenPoint(transPos);
            Vector3 wpos = UICamera.mainCamera.ScreenToWorldPoint(posScreen);
            gameObject.transform.position = wpos;


            // Other players' labels go blank whenever a local player exists. Otherwise the text
            // shows the nickname with current and maximum HP, for example Hero-80/100.
            if (!p.IsLocalPlayer() && GameFacade.CurrentLocalPlayer() != null)
            {
                m_View.Name.text = string.Empty;
            }
            else
            {
                m_View.Name.text = string.Format("{0}-{1}/{2}", p.NickName, p.CurHP, p.MaxHP);
            }

            // A depth of zero or less means the point is behind the camera, so the label is
            // hidden.
            m_View.Name.enabled = (posScreen.z > 0);
        }

        private Vector3 GetRefPos(Player p)
        {
            return p.GetCharacterControllerTopPosition();
        }

    }
}
