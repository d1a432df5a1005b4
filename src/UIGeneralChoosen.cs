/*
 * Generic toggle group that tracks the selected button index and runs OnSelectionChange listeners;
 * UIAchievementCategoryChoosen builds on it.
 */
using UnityEngine;
using System.Collections.Generic;
public class UIGeneralChoosen : MonoBehaviour 
{
    public UIButton[] toggleBtns;
    public UIButton defaultBtn;
    public int groupID;
    private int selectedIdx;

    public List<EventDelegate> OnSelectionChange =new List<EventDelegate>();

    /// <summary>
    /// Does nothing unless defaultBtn is set. Otherwise each button joins groupID and is bound to
    /// OnSelectedChange by name with its index, and the default button starts active.
    /// </summary>
    public void Init()
    {
        if (defaultBtn != null)
        {
            for(int i=0;i<toggleBtns.Length;i++)
            {
                toggleBtns[i].GetComponent<UIToggle>().group=groupID;
                EventDelegate dele=new EventDelegate(this,"OnSelectedChange");
                dele.parameters[0] = new EventDelegate.Parameter(i);
                toggleBtns[i].onClick.Add(dele);
                if (toggleBtns[i]==defaultBtn)
                {
                    toggleBtns[i].GetComponent<UIToggle>().startsActive=true;
                    selectedIdx = i;
                }
            }
        }
    }

    private void OnSelectedChange(int idx)
    {
        selectedIdx = idx;
        EventDelegate.Execute(OnSelectionChange);
    }

    /// <summary>
    /// With boardCast false, the toggles and index are updated without running listeners, and an
    /// idx equal to the current one is logged and otherwise ignored. An idx outside the array turns
    /// every toggle off but is still stored.
    /// </summary>
    public void setSelectedIdx(int idx,bool boardCast=true)
    {
        Debug.Log("set idx:" + idx + "//" + selectedIdx);
        if (idx != selectedIdx)
        {
            selectedIdx = idx;
            for (int i = 0; i < toggleBtns.Length; i++)
            {
                toggleBtns[i].GetComponent<UIToggle>().value = i == selectedIdx ? true : false;
            }
            if (boardCast)
            {
                EventDelegate.Execute(OnSelectionChange);
            }
        }
    }

    public int getSelectedIdx()
    {
        return selectedIdx;
    }

    public int getLength()
    {
        return toggleBtns.Length;
    }
}
