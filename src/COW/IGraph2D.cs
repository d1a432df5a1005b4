namespace COW
{
    /// <summary>Something that draws debug graphs through a Graph2D component.</summary>
    public interface IGraph2D
    {
        void Draw(Graph2D settings);
    }
}
