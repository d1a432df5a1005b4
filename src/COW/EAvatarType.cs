namespace COW
{
    /// <summary>
    /// Player avatars by their Hero table id (Config/Hero.csv): the boy's model is the dog, the
    /// girl's the cat.
    /// </summary>
    public enum EAvatarType
    {
        Dog = 102,
        Cat = 103,
    }
}
