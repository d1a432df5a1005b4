namespace Winter
{
    /// <summary>
    /// What an elite (a rare variant) replaces: an item, or an interact entity such as an animal.
    /// </summary>
    public enum EEliteType
    {
        EItem = 0,
        EInteractEntity,
    }
}
