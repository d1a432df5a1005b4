namespace COW
{
    /// <summary>
    /// A floating number for damage taken or health gained.
    /// </summary>
    public enum EDamageNumberStyle
    {
        Damage,
        Heal,
    }
}
