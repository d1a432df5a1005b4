namespace SolneZa
{
    /// <summary>
    /// An object an ObjectPool hands out: told when it is taken and when it is given back.
    /// </summary>
    public interface IObjectPoolCallback
    {
        void OnAllocated();

        void OnCollected();
    }
}
