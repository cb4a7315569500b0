/*
 * Sizes Wrapper's width to fit WrapWidget plus every entry in Widgets, measured relative to this
 * transform, then raised to the minimums and padded. The size is recomputed when any of those
 * widgets fires onChange, when the component is enabled, and every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIWrapper : MonoBehaviour
{
    public UIWidget WrapWidget;
    public UIWidget Wrapper;

    /// <summary>
    /// Guards registration so Start and OnEnable do not subscribe the same handlers twice.
    /// </summary>
    private bool isInit;

    /// <summary>
    /// Padding is added after the minimum is applied, so it always counts in full.
    /// </summary>
    public int PaddingVertical = 15;
    public int PaddingHorizontal = 15;

    public int MinWidth = 60;
    public int MinHeight = 40;

    public List<UIWidget> Widgets = new List<UIWidget>();
    [NonSerialized]
    public bool EnableWrapper = true;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        AddListener(WrapWidget);
        for (int i = 0; i < Widgets.Count; i++)
        {
            try
            {
                AddListener(Widgets[i]);
            }
            catch (Exception ex)
            {
                ;
            }
        }
    }

    void OnEnable()
    {

        Init();
        OnSizeChanged();

    }

    void AddListener(UIWidget widget)
    {
        if (widget)
        {
            widget.onChange += OnSizeChanged;
        }
    }

    void RemoveListener(UIWidget widget)
    {
        if (widget)
        {
            widget.onChange -= OnSizeChanged;

        }
    }

    void OnDestroy()
    {
        RemoveListener(WrapWidget);
        for (int i = 0; i < Widgets.Count; i++)
        {
            try
            {
                RemoveListener(Widgets[i]);
            }
            catch (Exception ex)
            {
                ;
            }
        }
    }

    void Update()
    {
        OnSizeChanged();
    }

    [ContextMenu("Wrapper")]
    public void OnSizeChanged()
    {
        // A disabled component leaves Wrapper untouched even though widget events still call this.
        if (!enabled)
        {
            return;
        }

        int width = 0;
        int height = 0;

        if (WrapWidget)
        {
            // Size of WrapWidget's hierarchy in this transform's space, truncated to whole units.
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, WrapWidget.transform);
            width = (int)bounds.size.x;
            height = (int)bounds.size.y;
        }

        // Child sizes are added on both axes, as if the children were laid out diagonally; empty
        // entries are skipped.
        for (int i = 0; i < Widgets.Count; i++)
        {
            if (!Widgets[i]) continue;
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, Widgets[i].transform);
            width += (int)bounds.size.x;
            height += (int)bounds.size.y;
        }

        // Example: WrapWidget 100 wide, no children: stays 100, plus 15 padding gives 115, and
        // Wrapper.width becomes 95.
        if (width < MinWidth)
        {
            width = MinWidth;
        }

        if (height < MinHeight)
        {
            height = MinHeight;
        }

        width += PaddingHorizontal;
        height += PaddingVertical;

        // Only the width is written to Wrapper, 20 less than the padded total.
        Wrapper.width = width - 20;
    }

}
