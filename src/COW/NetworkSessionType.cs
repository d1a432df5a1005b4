namespace COW
{
    /// <summary>
    /// Which connection a disconnection log entry is about.
    /// </summary>
    public enum NetworkSessionType
    {
    }
}
