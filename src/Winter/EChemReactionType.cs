namespace Winter
{
    /// <summary>
    /// What a work station makes: food (the cooker) or items (the forge).
    /// </summary>
    public enum EChemReactionType
    {
        Food = 0,
        Item,
    }
}
