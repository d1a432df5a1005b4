using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// The server choice on the dev helper screen: the scroll view lists Dev.json's game servers,
    /// a click on one puts it in the label as "address:port" (shown at first: the saved choice,
    /// else Dev.json's first, else GameConfig's), and the select button saves the label's server
    /// under SERVER_IP_KEY and SERVER_PORT_KEY. The backend address is Dev.json's.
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
            foreach (DevConfig.GameServerInfo info in DevConfig.Instance().GameServers)
            {
                GameObject row = new GameObject(info.ip + ":" + info.port);
                row.transform.parent = m_View.ScrollView.transform;
                UILabel rowLabel = row.AddComponent<UILabel>();
                rowLabel.text = row.name;
                EventDelegate.Add(row.AddComponent<UIButton>().onClick,
                    delegate { m_View.Label.text = rowLabel.text; });
            }
        }

        protected override bool OnUIShow()
        {
            GameConfig.ServerAddr = DevConfig.Instance().GetBackendAddress();
            string addr = GameConfig.GameServerAddr;
            int port = GameConfig.GameServerPort;
            if (DevConfig.Instance().GameServers.Count > 0)
            {
                addr = DevConfig.Instance().GameServers[0].ip;
                port = DevConfig.Instance().GameServers[0].port;
            }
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
