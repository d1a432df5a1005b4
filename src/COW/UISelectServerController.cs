using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// The game server the direct multiplayer entry connects to: the label shows it as
    /// "address:port" (the saved choice, else GameConfig's), and the select button saves the
    /// label's server under SERVER_IP_KEY and SERVER_PORT_KEY.
    /// </summary>
    public class UISelectServerController : UIBaseController
    {
        public const string SERVER_IP_KEY = "SelectServer.IP";
        public const string SERVER_PORT_KEY = "SelectServer.Port";

        private UISelectServerView m_View;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UISELECTSERVER;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UISelectServerView>();
            EventDelegate.Add(m_View.SelectButton.onClick, OnSelectClick);
        }

        protected override bool OnUIShow()
        {
            string addr = GameConfig.GameServerAddr;
            int port = GameConfig.GameServerPort;
            if (PlayerPrefs.HasKey(SERVER_IP_KEY) && PlayerPrefs.HasKey(SERVER_PORT_KEY))
            {
                addr = PlayerPrefs.GetString(SERVER_IP_KEY);
                port = PlayerPrefs.GetInt(SERVER_PORT_KEY);
            }
            m_View.Label.text = addr + ":" + port;
            return base.OnUIShow();
        }

        private void OnSelectClick()
        {
            string text = m_View.Label.text;
            int split = text.LastIndexOf(':');
            int port;
            if (split <= 0 || !int.TryParse(text.Substring(split + 1), out port))
            {
                Debugger.LogError("SelectServer: invalid server " + text);
                return;
            }
            PlayerPrefs.SetString(SERVER_IP_KEY, text.Substring(0, split));
            PlayerPrefs.SetInt(SERVER_PORT_KEY, port);
            PlayerPrefs.Save();
        }
    }
}
