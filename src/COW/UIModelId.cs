namespace COW
{
    /// <summary>
    /// Model type ids, as the models' GetModelType return them.
    /// </summary>
    public enum UIModelId
    {
        Match = 0,
        Login = 1,
        Chat = 2,
        Friend = 3,
    }
}
