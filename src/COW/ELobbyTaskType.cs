namespace COW
{
    /// <summary>
    /// Kind of a lobby resident task.
    /// </summary>
    public enum ELobbyTaskType
    {
        None,
        Network,
        PowerManagement,
    }
}
