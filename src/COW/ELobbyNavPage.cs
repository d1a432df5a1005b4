namespace COW
{
    /// <summary>
    /// Pages of the lobby nav bar; a page's value is the index of its button on the bar.
    /// </summary>
    public enum ELobbyNavPage
    {
        ELobbyNavPage_None = -1,
        ELobbyNavPage_Mine = 0,
        ELobbyNavPage_GameMode,
        ELobbyNavPage_Social,
        ELobbyNavPage_Setting,
    }
}
