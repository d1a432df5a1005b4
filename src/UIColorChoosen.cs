/*
 * Same toggle-group pattern for colors: button i maps to colorValues[i], and OnColorChange
 * listeners run after a click or a programmatic change. Without defaultBtn, Init binds nothing and
 * selectedIdx stays 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIColorChoosen : MonoBehaviour 
{
    public UIButton[] colorBtns;
    public UIButton defaultBtn;
    public int groupID;
    public Color[] colorValues;
    private int selectedIdx;

    public List<EventDelegate> OnColorChange =new List<EventDelegate>();

    public void Init()
    {
        if (defaultBtn != null)
        {
            for(int i=0;i<colorBtns.Length;i++)
            {
                colorBtns[i].GetComponent<UIToggle>().group=groupID;
                EventDelegate dele=new EventDelegate(this,"OnSelectedChange");
                dele.parameters[0] = new EventDelegate.Parameter(i);
                colorBtns[i].onClick.Add(dele);
                if (colorBtns[i]==defaultBtn)
                {
                    colorBtns[i].GetComponent<UIToggle>().startsActive=true;
                    selectedIdx = i;
                }
            }
        }
    }

    private void OnSelectedChange(int idx)
    {
        selectedIdx = idx;
        EventDelegate.Execute(OnColorChange);
    }

    /// <summary>
    /// Skips everything when idx is already selected. Otherwise it sets each toggle's value so only
    /// idx is on, then notifies; for example, setSelectedIdx(2) turns toggle 2 on and all others
    /// off.
    /// </summary>
    public void setSelectedIdx(int idx)
    {
        if (idx != selectedIdx)
        {
            selectedIdx = idx;
            for (int i = 0; i < colorBtns.Length; i++)
            {
                colorBtns[i].GetComponent<UIToggle>().value = i == selectedIdx ? true : false;
            }
            EventDelegate.Execute(OnColorChange);
        }
    }

    public int getSelectedIdx()
    {
        return selectedIdx;
    }

    /// <summary>
    /// Throws if selectedIdx is past the end of colorValues.
    /// </summary>
    public Color getSelectColor()
    {
        return colorValues[selectedIdx];
    }

    public int getColorLength()
    {
        return colorBtns.Length;
    }
}
