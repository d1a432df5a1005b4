namespace Winter
{
    /// <summary>
    /// The part of the character look an avatar table row sets.
    /// </summary>
    public enum EAvatarPart
    {
        Eye = 0,
        Skin,
        Hair,
        Clothes,
    }
}
