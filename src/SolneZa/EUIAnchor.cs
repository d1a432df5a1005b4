namespace SolneZa
{
    /// <summary>
    /// The point of the screen a controller opened with UIBaseScene.OpenUI is placed from.
    /// </summary>
    public enum EUIAnchor
    {
        Center,
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
