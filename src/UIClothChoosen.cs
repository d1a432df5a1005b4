/*
 * Toggle group of cloth buttons whose index selects a material, running OnClothChange listeners
 * whenever the choice changes. Init does its setup only when defaultBtn is set: every button's
 * UIToggle joins groupID, each click is bound to its own index, and the default button starts
 * active and becomes the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIClothChoosen : MonoBehaviour 
{
    public UIButton[] clothBtns;
    public UIButton defaultBtn;
    public int groupID;
    public Material[] clothMaterialValues;
    private int selectedIdx;

    public List<EventDelegate> OnClothChange =new List<EventDelegate>();

    public void Init()
    {
        if (defaultBtn != null)
        {
            for(int i=0;i<clothBtns.Length;i++)
            {
                clothBtns[i].GetComponent<UIToggle>().group=groupID;
                // OnSelectedChange is found by name and receives the loop index, so button i picks
                // clothMaterialValues[i] and the two arrays must line up.
                EventDelegate dele=new EventDelegate(this,"OnSelectedChange");
                dele.parameters[0] = new EventDelegate.Parameter(i);
                clothBtns[i].onClick.Add(dele);
                if (clothBtns[i]==defaultBtn)
                {
                    clothBtns[i].GetComponent<UIToggle>().startsActive=true;
                    selectedIdx = i;
                }
            }
        }
    }

    /// <summary>
    /// Notifies on every click, even on the button that is already selected.
    /// </summary>
    private void OnSelectedChange(int idx)
    {
        selectedIdx = idx;
        EventDelegate.Execute(OnClothChange);
    }


    public void setSelectedIdx(int idx)
    {
        if (idx != selectedIdx)
        {
            selectedIdx = idx;
            for (int i = 0; i < clothBtns.Length; i++)
            {
                clothBtns[i].GetComponent<UIToggle>().value = i == selectedIdx ? true : false;
            }
            EventDelegate.Execute(OnClothChange);
        }
    }

    public int getSelectedIdx()
    {
        return selectedIdx;
    }

    public Material getSelectCloth()
    {
        return clothMaterialValues[selectedIdx];
    }

    public Material getClothByIdx(int idx)
    {
        return clothMaterialValues[idx];
    }

    public int getClothLength()
    {
        return clothBtns.Length;
    }
}
