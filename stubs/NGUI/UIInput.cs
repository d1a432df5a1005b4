// Stand-in for NGUI's value controls: UIProgressBar, UISlider and UIScrollBar (a value from 0 to 1
// with onChange), UIInput (typed text with onChange and onSubmit), UIPopupList (a list of items and
// the chosen one, with onChange) and UITextList (the lines of text it holds, shown in its label).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    /// <summary>The control whose onChange is running.</summary>
    public static UIProgressBar current;

    [SerializeField] protected float mValue = 1f;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>From 0 to 1; a change runs onChange.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            if (current == null)
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }

    /// <summary>The alpha of the widget the bar is drawn with, on its own object.</summary>
    public float alpha
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.alpha : 1f;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
            {
                w.alpha = value;
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIInput : MonoBehaviour
{
    /// <summary>The input whose onChange or onSubmit is running.</summary>
    public static UIInput current;

    /// <summary>The input that has the keyboard focus.</summary>
    public static UIInput selection;

    /// <summary>Shows the typed text.</summary>
    public UILabel label;

    [SerializeField] protected string mValue = string.Empty;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? string.Empty;
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            if (label != null)
            {
                label.text = v;
            }
            Run(onChange);
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                selection = this;
            }
            else if (selection == this)
            {
                selection = null;
            }
        }
    }

    /// <summary>Enter was pressed: runs onSubmit.</summary>
    public void Submit()
    {
        Run(onSubmit);
    }

    void Run(List<EventDelegate> list)
    {
        if (current != null)
        {
            return;
        }
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = null;
        }
    }
}

public class UIPopupList : UIWidgetContainer
{
    /// <summary>The list whose onChange is running.</summary>
    public static UIPopupList current;

    public List<string> items = new List<string>();

    [SerializeField] string mSelectedItem;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>The chosen item; a change runs onChange.</summary>
    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value)
            {
                return;
            }
            mSelectedItem = value;
            if (current == null)
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }

    public void Clear()
    {
        items.Clear();
    }

    public void AddItem(string text)
    {
        items.Add(text);
    }
}

public class UITextList : MonoBehaviour
{
    /// <summary>How many lines are kept.</summary>
    public int paragraphHistory = 100;

    /// <summary>The label that shows the lines, one a line.</summary>
    public UILabel textLabel;

    [NonSerialized] readonly List<string> mParagraphs = new List<string>();

    public void Add(string text)
    {
        mParagraphs.Add(text);
        if (mParagraphs.Count > paragraphHistory)
        {
            mParagraphs.RemoveRange(0, mParagraphs.Count - paragraphHistory);
        }
        UpdateLabel();
    }

    public void Clear()
    {
        mParagraphs.Clear();
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
    }
}
