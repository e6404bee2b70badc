// Stand-in for 2D Toolkit (tk2d): only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public int maxChars = 16;

    // The real component rebuilds its mesh here; the stand-in has no mesh to rebuild.
    public void Commit()
    {
    }
}

public class tk2dSprite : MonoBehaviour
{
    public Color color = Color.white;

    public string CurrentSpriteName { get; private set; }

    public void SetSprite(string name)
    {
        CurrentSpriteName = name;
    }
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    // What a tap on the button does.
    public void SimulateClick()
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
    }
}

public class tk2dUIToggleControl : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleMethodName = "";
    private bool isOn;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (isOn == value)
                return;
            isOn = value;
            if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
                sendMessageTarget.SendMessage(SendMessageOnToggleMethodName);
        }
    }
}

public class tk2dUIScrollbar : MonoBehaviour
{
    // A copy made by Instantiate starts with no listeners, as in Unity.
    [field: NonSerialized]
    public event Action<tk2dUIScrollbar> OnScroll;
    public GameObject sendMessageTarget;
    public string SendMessageOnScrollMethodName = "";
    public string SendMessageOnReleaseMethodName = "";
    // Share of the content one mouse-wheel step moves.
    public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;
    private float value;

    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp01(value);
            if (OnScroll != null)
                OnScroll(this);
            if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
                sendMessageTarget.SendMessage(SendMessageOnScrollMethodName);
        }
    }

    // The user lets go of the handle.
    public void Release()
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnReleaseMethodName))
            sendMessageTarget.SendMessage(SendMessageOnReleaseMethodName);
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public static tk2dUIScrollableArea ActiveSwipeList;

    public float ContentLength;
    public float VisibleAreaLength;
    public GameObject contentContainer;
    public tk2dUIScrollbar scrollBar;
    public bool isHorizontal;
    public List<Transform> SortedChildren = new List<Transform>();
    private float value;

    // 0 shows the start of the content, 1 its end.
    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp01(value);
            UpdateScrollbarPosition();
        }
    }

    private float Range
    {
        get { return Mathf.Max(0, ContentLength - VisibleAreaLength); }
    }

    void OnEnable()
    {
        if (scrollBar != null)
        {
            scrollBar.OnScroll -= ScrollbarMoved;
            scrollBar.OnScroll += ScrollbarMoved;
        }
    }

    void OnDisable()
    {
        if (scrollBar != null)
            scrollBar.OnScroll -= ScrollbarMoved;
        if (ActiveSwipeList == this)
            ActiveSwipeList = null;
    }

    private void ScrollbarMoved(tk2dUIScrollbar bar)
    {
        if (bar.Value != value)
            Value = bar.Value;
    }

    // Moves the content to Value and keeps the scrollbar in step (lengths may have changed).
    public void UpdateScrollbarPosition()
    {
        if (contentContainer != null)
        {
            Transform t = contentContainer.transform;
            Vector3 p = t.localPosition;
            if (isHorizontal)
                p.x = -value * Range;
            else
                p.y = value * Range;
            t.localPosition = p;
        }
        if (scrollBar != null && scrollBar.Value != value)
            scrollBar.Value = value;
    }

    // The stand-in has no swipe momentum, so there is nothing to stop.
    public void StopScrolling()
    {
    }

    public void SortChildrenList()
    {
        SortedChildren = new List<Transform>(); // a copy made by Instantiate must not share the list
        if (contentContainer == null)
            return;
        Transform t = contentContainer.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
                SortedChildren.Add(t.GetChild(i));
        }
        SortedChildren.Sort((a, b) => Offset(a).CompareTo(Offset(b)));
    }

    // How far into the content a child starts (rows go down, columns go right).
    private float Offset(Transform child)
    {
        return isHorizontal ? child.localPosition.x : -child.localPosition.y;
    }

    public void SnapScrollToFirstItem()
    {
        SnapScrollToItem(0);
    }

    public void SnapScrollToItem(int i)
    {
        if (i < 0 || i >= SortedChildren.Count)
            return;
        Value = Range > 0 ? Offset(SortedChildren[i]) / Range : 0;
    }
}

public class tk2dCamera : MonoBehaviour
{
    public Rect ScreenExtents
    {
        get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); }
    }
}
