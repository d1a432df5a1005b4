namespace Winter
{
    /// <summary>
    /// One interaction of a stage: the policies it runs, in order (null when it has none).
    /// </summary>
    public class InteractionData
    {
        public PolicyData[] policies;
    }
}
