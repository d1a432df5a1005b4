/*
 * Chat panel that lists preset phrases as buttons and sends the clicked phrase as the local
 * player's chat. init finds the tab buttons and list by scene name when a UIItemReference is
 * present, hooks the tabs, raises the first tab and loads the list item prefab. refreshList must
 * come after init, because it builds one prefab instance per phrase from that prefab. The group
 * tabs only change which button looks raised, while the keyboard tab dispatches game event 103
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;

public class UIChattingEmotionGroup : UIWidget
{
    public UIButton tabBtnGroup_0;
    public UIButton tabBtnGroup_1;
    public UIButton tabBtnKeyboard;

    public UIScrollView emotionListView;
    public UIGrid emotionListGrid;

    private COW.Player _currentPlayer;
    private UIButton _currentSelectedTabBtn;
    private float _originalDTabBtnPosY;

    public virtual void init()
    {
        // With an item reference present, the inspector fields are replaced by objects found by
        // name in the scene; if a name is missing, Find returns null and the GetComponent call
        // throws.
        SolneZa.UIItemReference uiItemRef = base.GetComponent<SolneZa.UIItemReference>();
        if (uiItemRef != null)
        {
            this.tabBtnGroup_0 = GameObject.Find("tabBtnGroup_0").GetComponent<UIButton>();
            this.tabBtnGroup_1 = GameObject.Find("tabBtnGroup_1").GetComponent<UIButton>();
            this.tabBtnKeyboard = GameObject.Find("tabBtnKeyboard").GetComponent<UIButton>();
            this.emotionListView = GameObject.Find("emotionListView").GetComponent<UIScrollView>();
            this.emotionListGrid = GameObject.Find("emotionListGrid").GetComponent<UIGrid>();
        }

        // Recorded before any tab is raised, so ChangeEmotionGroup can put a deselected tab back
        // at this height; the same height is used for every tab it restores.
        _originalDTabBtnPosY = tabBtnGroup_0.transform.localPosition.y;
        EventDelegate.Add(tabBtnGroup_0.onClick, this.OnGroup0BtnClick);
        EventDelegate.Add(tabBtnGroup_1.onClick, this.OnGroup1BtnClick);
        EventDelegate.Add(tabBtnKeyboard.onClick, this.OnKeyboardBtnClick);
        // _currentSelectedTabBtn is still null here, so nothing is restored and group 0 is simply
        // raised.
        ChangeEmotionGroup(tabBtnGroup_0);

        SolneZa.UIScrollViewDragRepositionHelper.AddDragRepositionHelper(this.emotionListView);

        // init the item prefab.
        m_objectItemPrefabRes = TsiU.TSingleton<SolneZa.ResourceManager>.instance.GetResource(COW.ResourceIDDef.UIHUD_EMOTION_LISTITEM, false, null) as GameObject;
        this.tabBtnGroup_1.SetVisible(false);
    }

    public void refreshList()
    {
        // m_lstEmotionItems is never cleared, so a second call appends nine more phrases and
        // RefreshList adds rows for all eighteen on top of the nine already built.
        AddEmotionData(false);
        RefreshList();
    }

    private void AddEmotionData(bool isRefresh)
    {
        List<string> locKeys = new List<string>();
        locKeys.Add("UITXT_CHAT_HI");
        locKeys.Add("UITXT_CHAT_THANKS");
        locKeys.Add("UITXT_CHAT_BYE");
        locKeys.Add("UITXT_CHAT_COOL");
        locKeys.Add("UITXT_CHAT_URWELCOME");
        locKeys.Add("UITXT_CHAT_WAIT");
        locKeys.Add("UITXT_CHAT_STH_GOOD");
        locKeys.Add("UITXT_CHAT_COME");
        locKeys.Add("UITXT_CHAT_STH_FORYOU");

        // Each key is localized when added, and the localized string stored as itemName is what
        // OnItemLineClick later sends as chat.
        for (int i = 0; i < locKeys.Count; ++i)
        {
            COW.UIHudEmotionDataItem data = new COW.UIHudEmotionDataItem();
            data.itemName = TsiU.TSingleton<SolneZa.LocManager>.instance.DoLoc(locKeys[i]);

            m_lstEmotionItems.Add(data);
        }
    }

    private void RefreshList()
    {
        foreach (COW.UIHudEmotionDataItem it in m_lstEmotionItems)
        {
            // Depends on the prefab loaded in init.
            it.itemGO = NGUITools.AddChild(emotionListGrid.gameObject, m_objectItemPrefabRes);

            it.SetupItem(this.emotionListGrid);

            // add a click event here
            EventDelegate clickEvent = new EventDelegate(this, "OnItemLineClick");
            // NGUI resolves OnItemLineClick by name, so renaming that method breaks this binding;
            // the data item is bound as its single argument.
            clickEvent.parameters[0] = new EventDelegate.Parameter(it);

            it.itemGO.GetComponentInChildren<UIButton>().onClick.Add(clickEvent);
        }
        // Three items per row, set before RepositionGrid lays them out.
        emotionListGrid.maxPerLine = 3;
        emotionListView.RepositionGrid(this.emotionListGrid);
    }

    private void ChangeEmotionGroup(UIButton btn)
    {
        // Clicking the tab that is already raised does nothing.
        if (_currentSelectedTabBtn != btn)
        {
            Vector3 pos = Vector3.zero;
            // The previous tab returns to the recorded y and normal scale, and the new one is
            // lifted 5 units and stretched to 1.1 on y. For example, with tabs at y=0, selecting
            // group 1 moves it to 5 and puts group 0 back at 0.
            if (_currentSelectedTabBtn)
            {
                pos = _currentSelectedTabBtn.transform.localPosition;
                pos.y = _originalDTabBtnPosY;
                _currentSelectedTabBtn.transform.localPosition = pos;
                _currentSelectedTabBtn.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            _currentSelectedTabBtn = btn;
            pos = _currentSelectedTabBtn.transform.localPosition;
            pos.y += 5f;
            _currentSelectedTabBtn.transform.localPosition = pos;

            _currentSelectedTabBtn.transform.localScale = new Vector3(1f, 1.1f, 1f);
        }
    }

    private void OnItemLineClick(COW.UIHudEmotionDataItem item)
    {
        Debug.Log("send chat:" + item.itemName);
        // Sends the localized phrase through the local player that getPlayer fetches.
        this.getPlayer.GSTalk(item.itemName);
    }

    private void OnGroup0BtnClick()
    {
        ChangeEmotionGroup(this.tabBtnGroup_0);
    }

    private void OnGroup1BtnClick()
    {
        ChangeEmotionGroup(this.tabBtnGroup_1);
    }

    private void OnKeyboardBtnClick()
    {
        COW.GameFacade.CurrentGameEventDispatcher().DispatchEvent(103u);
    }

    private COW.Player getPlayer
    {
        get
        {
            // The player is cached on first use; if GameFacade returns null, it is asked again on
            // the next access.
            if (_currentPlayer == null)
            {
                _currentPlayer = COW.GameFacade.CurrentLocalPlayer();
            }
            return _currentPlayer;
        }
    }

    protected GameObject m_objectItemPrefabRes;

    private List<COW.UIHudEmotionDataItem> m_lstEmotionItems = new List<COW.UIHudEmotionDataItem>();
}
