// Stand-in for NGUI 3.x controls (UIWidgetContainer, UIToggle, UIProgressBar, UISlider,
// UIScrollBar, UIInput, UIGrid, UIScrollView, UITextList): their values, change events and layout.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIToggle : UIWidgetContainer
{
    public static UIToggle current;

    /// <summary>Shown (alpha 1) while the toggle is on, hidden (alpha 0) while it is off.</summary>
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    /// <summary>Radio group from the scene: of the toggles beside each other with the same
    /// nonzero group, one is on.</summary>
    public int group;
    [SerializeField] bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value)
            {
                return;
            }
            mIsActive = value;
            if (value && group != 0 && transform.parent != null)
            {
                // In NGUI a group spans every toggle in the scene. Here only toggles with the same
                // parent are turned off, inactive ones included.
                foreach (UIToggle other in transform.parent.GetComponentsInChildren<UIToggle>(true))
                {
                    if (other != this && other.group == group && other.transform.parent == transform.parent)
                    {
                        other.value = false;
                    }
                }
            }
            FindCheckmark();
            if (activeSprite)
            {
                activeSprite.alpha = value ? 1f : 0f;
            }
            UIToggle last = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = last;
        }
    }

    void Awake()
    {
        FindCheckmark();
    }

    void Start()
    {
        FindCheckmark();
    }

    /// <summary>Without one from the scene, the checkmark is the first sprite below the toggle.</summary>
    void FindCheckmark()
    {
        if (activeSprite)
        {
            return;
        }
        foreach (UIBasicSprite s in GetComponentsInChildren<UIBasicSprite>(true))
        {
            if (s.gameObject != gameObject)
            {
                activeSprite = s;
                activeSprite.alpha = mIsActive ? 1f : 0f;
                return;
            }
        }
    }

    void OnClick()
    {
        // A click does not turn off the one toggle of a group that is on.
        if (enabled && !(group != 0 && value))
        {
            value = !value;
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = value < 0f ? 0f : (value > 1f ? 1f : value);
            if (v == mValue)
            {
                return;
            }
            mValue = v;
            UIProgressBar last = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = last;
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIInput : UIWidgetContainer
{
    public static UIInput current;
    static readonly KeyCode[] submitKeys = ParseKeys("Return", "KeypadEnter");

    public bool isSelected;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    [SerializeField] string mValue = "";
    [SerializeField] UILabel mLabel;

    /// <summary>The label that shows the text: the scene's, or the first label below the input.</summary>
    public UILabel label
    {
        get
        {
            if (!mLabel)
            {
                UILabel[] labels = GetComponentsInChildren<UILabel>(true);
                mLabel = labels.Length > 0 ? labels[0] : null;
            }
            return mLabel;
        }
        set { mLabel = value; }
    }

    public string value
    {
        get { return mValue; }
        set { Set(value, true); }
    }

    public void Set(string text, bool notify = true)
    {
        text = text ?? "";
        if (text == mValue)
        {
            return;
        }
        mValue = text;
        if (label)
        {
            label.text = text;
        }
        if (notify)
        {
            Fire(onChange);
        }
    }

    void Fire(List<EventDelegate> list)
    {
        UIInput last = current;
        current = this;
        EventDelegate.Execute(list);
        current = last;
    }

    void Update()
    {
        if (!isSelected)
        {
            return;
        }
        foreach (KeyCode k in submitKeys)
        {
            if (Input.GetKeyDown(k))
            {
                isSelected = false;
                Fire(onSubmit);
                return;
            }
        }
    }

    static KeyCode[] ParseKeys(params string[] names)
    {
        List<KeyCode> keys = new List<KeyCode>();
        foreach (string n in names)
        {
            KeyCode k;
            if (Enum.TryParse(n, out k))
            {
                keys.Add(k);
            }
        }
        return keys.ToArray();
    }
}

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>Cells per row (or column); 0 puts every child on one line.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    void Start()
    {
        Reposition();
    }

    /// <summary>Places the active children, in order, in cells from the grid's origin.</summary>
    public void Reposition()
    {
        int i = 0;
        for (int c = 0; c < transform.childCount; c++)
        {
            Transform t = transform.GetChild(c);
            if (!t.gameObject.activeSelf)
            {
                continue;
            }
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int across = maxPerLine > 0 ? i / maxPerLine : 0;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(along * cellWidth, -across * cellHeight, z)
                : new Vector3(across * cellWidth, -along * cellHeight, z);
            i++;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragFinished;
    [SerializeField] bool mMoved;
    [SerializeField] Vector3 mStartPosition;
    [SerializeField] Vector2 mStartClip;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    /// <summary>The content's widgets' bounds in the scroll view's space.</summary>
    public Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
    }

    /// <summary>A finger drag: the view moves by delta while its clip area stays where it was.</summary>
    public void Drag(Vector2 delta)
    {
        UIPanel p = panel;
        if (!mMoved)
        {
            mMoved = true;
            mStartPosition = transform.localPosition;
            mStartClip = p.clipOffset;
        }
        // Unlike NGUI's UIScrollView, the move is not held within the content's bounds, and no
        // spring-back or momentum follows.
        transform.localPosition = transform.localPosition + new Vector3(delta.x, delta.y, 0f);
        p.clipOffset = p.clipOffset - delta;
    }

    public void ResetPosition()
    {
        // NGUI's ResetPosition places the view at the start of its content, worked out from the
        // bounds. This one returns to where the first Drag began, and does nothing before any
        // drag; mMoved is never cleared.
        if (mMoved)
        {
            transform.localPosition = mStartPosition;
            panel.clipOffset = mStartClip;
        }
    }
}

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 100;
    public List<string> paragraphs = new List<string>();

    public void Add(string text)
    {
        paragraphs.Add(text);
        while (paragraphs.Count > paragraphHistory)
        {
            paragraphs.RemoveAt(0);
        }
        if (!textLabel)
        {
            UILabel[] labels = GetComponentsInChildren<UILabel>(true);
            textLabel = labels.Length > 0 ? labels[0] : null;
        }
        if (textLabel)
        {
            textLabel.text = string.Join("\n", paragraphs);
        }
    }
}
