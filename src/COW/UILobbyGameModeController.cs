/*
 * Builds the lobby's game mode page from the map catalogue and turns a tile click into entering a
 * match. OnUIInit clones the item prefab once per map under the view's grid, fills the tile's
 * labels and lock markers, and binds its button to OnMapClick with that map's index. OnMapClick
 * checks the lock again, stores the index as the selected map, and then enters the online or
 * offline game according to the global online flag.
 */
using System.Collections.Generic;
using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// The lobby's game mode page: a tile for each map of the catalogue. A tile that is not locked
    /// selects its map and enters the game, online when the online flag is set, else offline.
    /// </summary>
    internal class UILobbyGameModeController : UIBaseController
    {
        private UILobbyGameModeView m_View;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBY_NAV_PAGE_GAMEMODE;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UILobbyGameModeView>();

            GameObject itemPrefab = ResourceManager.instance.GetResource(ResourceIDDef.UILOBBY_NAV_PAGE_GAMEMODE_ITEM) as GameObject;
            List<GameMap> maps = GameMapsManager.instance.GetGameMaps();
            // If the item prefab is missing, the loop never runs and the grid stays empty instead
            // of failing.
            for (int i = 0; itemPrefab != null && i < maps.Count; i++)
            {
                GameMap map = maps[i];
                GameObject itemObject = Object.Instantiate(itemPrefab, m_View.GridGM.transform) as GameObject;
                itemObject.name = map.Name;
                UILobbyGameModeItemView item = new UILobbyGameModeItemView();
                item.Init(this, itemObject.transform);

                item.LabelBig.text = GameMapsManager.instance.GetLocalizedGameModeName(map.ModeType);
                item.LabelSmall.text = map.Name;
                item.SpriteLock.gameObject.SetActive(map.Locked);
                item.LabelLockTitle.gameObject.SetActive(map.Locked);
                item.LabelUnlockTime.gameObject.SetActive(map.Locked);
                item.LabelUnlockTime.text = map.Msg;

                // Each tile's handler needs its own copy of the index. A for-loop variable
                // captured directly is shared, so every tile would see the final count.
                int mapIndex = i;
                EventDelegate.Add(item.ButtonItem.onClick, () => OnMapClick(mapIndex));
            }
            // The tiles are laid out once, after all of them have been added.
            m_View.GridGM.Reposition();
        }

        private void OnMapClick(int InMapIndex)
        {
            GameMapsManager maps = GameMapsManager.instance;
            // Every tile's button is bound, locked or not, so the lock is checked here and a
            // locked map's click does nothing.
            if (maps.GetGameMaps()[InMapIndex].Locked)
            {
                return;
            }
            maps.SetSelectedMapIndex(InMapIndex);
            if (GameFacade.IsOnlineGameFlag)
            {
                LobbyManager.instance.EnterOnlineGame();
            }
            else
            {
                LobbyManager.instance.EnterSingleGame();
            }
        }
    }
}
