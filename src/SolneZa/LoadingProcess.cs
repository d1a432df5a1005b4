namespace SolneZa
{
    /// <summary>
    /// One step a game runs while it loads, after its scene and preload resources and before its UI
    /// scene is made (e.g. finding and connecting to a game server). The engine starts the steps in
    /// order, updates each one every frame until it finishes, and cleans it up; a main step that
    /// fails stops the loading.
    /// </summary>
    public abstract class LoadingProcess
    {
        private bool m_Started = false;

        public virtual bool IsMainProcess()
        {
            return false;
        }

        public EProcessStatus UpdateProcess()
        {
            if (!m_Started)
            {
                m_Started = true;
                OnStartProcess();
            }
            return OnUpdateProcess();
        }

        public void CleanProcess()
        {
            if (m_Started)
            {
                OnCleanProcess();
            }
        }

        protected virtual void OnStartProcess()
        {
        }

        protected abstract EProcessStatus OnUpdateProcess();

        protected virtual void OnCleanProcess()
        {
        }
    }
}
