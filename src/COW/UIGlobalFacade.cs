namespace COW
{
    /// <summary>
    /// The UI's way into the game: forwards to the implementation the game sets at start
    /// (COWGameEntry sets UIGlobalCOWImpl); does nothing before one is set.
    /// </summary>
    public static class UIGlobalFacade
    {
        private static UIGlobalFacadeInterface s_Impl;

        public static void SetImpl(UIGlobalFacadeInterface impl)
        {
            s_Impl = impl;
        }

        public static void PlayButtonClickSound(int soundID)
        {
            if (s_Impl != null)
            {
                s_Impl.PlayButtonClickSound(soundID);
            }
        }
    }
}
