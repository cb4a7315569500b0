// Stand-in for NGUI 3.x input plumbing (UIEventListener, EventDelegate, UICamera): delegates the
// game hooks up and the NGUI messages (OnClick, OnPress, OnDragStart, OnDragEnd) that reach them,
// here sent by EngineConsole.
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VoidDelegate onDragStart;
    public VoidDelegate onDragEnd;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener[] found = go.GetComponents<UIEventListener>();
        return found.Length > 0 ? found[0] : go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null) onPress(gameObject, isPressed);
    }

    void OnDragStart()
    {
        if (onDragStart != null) onDragStart(gameObject);
    }

    void OnDragEnd()
    {
        if (onDragEnd != null) onDragEnd(gameObject);
    }
}

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    public EventDelegate(Callback callback)
    {
        mCallback = callback;
    }

    /// <summary>Adds the callback to the list unless it is there already.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate d in list)
        {
            if (d.mCallback == callback)
            {
                return d;
            }
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public void Execute()
    {
        if (mCallback != null) mCallback();
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate d in list.ToArray())
        {
            d.Execute();
        }
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>The object last pressed or clicked.</summary>
    public static GameObject selectedObject;
    /// <summary>The object under the pointer.</summary>
    public static GameObject hoveredObject;
}
