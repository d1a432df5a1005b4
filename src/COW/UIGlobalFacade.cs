namespace COW
{
    /// <summary>
    /// The UI's way into the game: holds the implementation the game sets at start
    /// (COWGameEntry sets UIGlobalCOWImpl).
    /// </summary>
    public static class UIGlobalFacade
    {
        private static UIGlobalFacadeInterface s_Impl;

        public static void SetImpl(UIGlobalFacadeInterface impl)
        {
            s_Impl = impl;
        }
    }
}
