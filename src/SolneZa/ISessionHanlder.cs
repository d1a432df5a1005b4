namespace SolneZa
{
    /// <summary>
    /// Told by a network client, on the engine loop, of its connect result and of the end of its
    /// session.
    /// </summary>
    public interface ISessionHanlder
    {
        void OnConnected(bool result);

        void OnDisconnected(DisconnectedReason reason);
    }
}
