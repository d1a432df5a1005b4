using System.Text;
using LitJson;

namespace SolneZa
{
    /// <summary>
    /// Base of the notification channel's messages (JSON bodies).
    /// </summary>
    public class TCPClientMessageBase
    {
        /// <summary>
        /// The message's public fields as UTF-8 JSON.
        /// </summary>
        public byte[] Serialize()
        {
            return Encoding.UTF8.GetBytes(JsonMapper.ToJson(this));
        }
    }
}
