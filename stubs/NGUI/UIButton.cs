// Stand-in for NGUI's clickable controls: UIWidgetContainer, UIButtonColor (the pressed/hover/
// disabled state), UIButton (onClick, isEnabled), UIToggle (value, group, onChange) and
// UIEventTrigger. They react to the touch messages UICamera sends: OnPress(bool) and OnClick.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    [NonSerialized] protected State mState = State.Normal;

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    public virtual void SetState(State state, bool instant)
    {
        // Only the state is stored; NGUI's UIButtonColor also tweens its target's color to match
        // it.
        mState = state;
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            SetState(isPressed ? State.Pressed : State.Normal, false);
        }
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public string normalSprite;

    /// <summary>Clickable: the behaviour is enabled and its collider, if it has one, too.</summary>
    public override bool isEnabled
    {
        get
        {
            // No Collider2D is checked, and a button without a collider counts as clickable here,
            // unlike NGUI, where it needs an enabled Collider or Collider2D.
            if (!enabled)
            {
                return false;
            }
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            Collider c = GetComponent<Collider>();
            if (c != null)
            {
                c.enabled = value;
            }
            else
            {
                enabled = value;
            }
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onClick);
            }
            finally
            {
                current = null;
            }
        }
    }
}

public class UIToggle : UIWidgetContainer
{
    static readonly List<UIToggle> s_Active = new List<UIToggle>();

    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;

    /// <summary>
    /// Toggles sharing a group other than 0 are exclusive: turning one on turns the others off, and
    /// the one that is on stays on until another is turned on.
    /// </summary>
    public int group;

    public bool startsActive;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [NonSerialized] bool mIsActive;
    [NonSerialized] bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted)
            {
                startsActive = value;
            }
            else if (group == 0 || value)
            {
                Set(value);
            }
        }
    }

    void OnEnable()
    {
        s_Active.Add(this);
    }

    void OnDisable()
    {
        s_Active.Remove(this);
    }

    void Start()
    {
        if (mStarted)
        {
            return;
        }
        mStarted = true;
        mIsActive = false;
        if (startsActive)
        {
            Set(true);
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }

    void Set(bool state)
    {
        if (mIsActive == state)
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle other in s_Active.ToArray())
            {
                if (other != this && other.group == group && other.mStarted)
                {
                    other.Set(false);
                }
            }
        }
        mIsActive = state;
        UIToggle previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }
}

/// <summary>Runs event lists on the touch messages its object gets.</summary>
public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    /// <summary>
    /// Only press, release and drag lists exist here; NGUI's UIEventTrigger also has onClick,
    /// hover, select and others.
    /// </summary>
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        Run(pressed ? onPress : onRelease);
    }

    void OnDragStart()
    {
        Run(onDragStart);
    }

    void OnDrag(Vector2 delta)
    {
        Run(onDrag);
    }

    void OnDragEnd()
    {
        Run(onDragEnd);
    }

    void Run(List<EventDelegate> list)
    {
        if (current != null || !enabled)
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
