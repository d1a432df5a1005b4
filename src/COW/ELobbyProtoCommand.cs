namespace COW
{
    /// <summary>
    /// Commands the lobby sends on the notification channel.
    /// </summary>
    public enum ELobbyProtoCommand
    {
        ProtoGroupInvite,
        ProtoGroupPrepareMatch,
    }
}
