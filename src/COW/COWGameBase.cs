using SolneZa;

namespace COW
{
    /// <summary>
    /// A game of this project: it becomes GameFacade's current game when it awakes, loads the
    /// selected map's scene unless it names another, makes the shared cut-scene mask when its UI
    /// scene is up, and after a game change shows the cut-out that ends the transition.
    /// </summary>
    public abstract class COWGameBase : BaseGame
    {
        /// <summary>
        /// Kind of game, also the names of Resconf's preload lists. GameFacade reads Win_Multiple as
        /// the multiplayer game.
        /// </summary>
        public enum GameType
        {
            Platform = 0,
            Win_Multiple = 1,
            Pioneer = 2,
        }

        protected bool m_CutInFinished = false;
        protected bool m_CutOutShowed = false;

        public override int GetGameType()
        {
            return (int)GameType.Platform;
        }

        public override ResourceID GetSceneResourceID()
        {
            return GameMapsManager.instance.GetSelectedMapResID();
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            GameFacade.SetCurrentGame(this);
        }

        protected override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            GameFacade.IsLoadingLevel = false;

            if (UICutSceneController.Instance == null)
            {
                UICutSceneController cutScene = UIBaseController.Create<UICutSceneController>(null);
                if (cutScene != null)
                {
                    UnityEngine.Object.DontDestroyOnLoad(cutScene.gameObject);
                }
            }
        }

        public override GamePostLoadedStatus UpdatePostLoadedStatus(float prevSceneUnloadProcess)
        {
            if (m_HadPrevGame && !m_CutOutShowed)
            {
                m_CutOutShowed = true;
                GameFacade.ShowCutScene(false, UIBaseScene.SceneUIRoot, null);
            }
            return GamePostLoadedStatus.Finished;
        }
    }
}
