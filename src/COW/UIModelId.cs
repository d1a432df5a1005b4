namespace COW
{
    /// <summary>
    /// Model type ids, as the models' GetModelType return them.
    /// </summary>
    public enum UIModelId
    {
        Match = 0,
        Login = 1,
        Friend = 2,
        Chat = 3,
    }
}
