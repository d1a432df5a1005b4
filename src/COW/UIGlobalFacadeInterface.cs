namespace COW
{
    /// <summary>
    /// What the game gives the shared UI code (UIGlobalFacade) to call back into.
    /// </summary>
    public interface UIGlobalFacadeInterface
    {
        void PlayButtonClickSound(int soundID);
    }
}
