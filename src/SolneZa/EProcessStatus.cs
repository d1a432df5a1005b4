namespace SolneZa
{
    /// <summary>
    /// State a loading process reports on each update.
    /// </summary>
    public enum EProcessStatus
    {
        Running,
        Finished,
        Exception,
    }
}
