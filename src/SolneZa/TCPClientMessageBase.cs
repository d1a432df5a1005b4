namespace SolneZa
{
    /// <summary>
    /// Base of the notification channel's messages (JSON bodies).
    /// </summary>
    public class TCPClientMessageBase
    {
    }
}
