// Stand-in for NGUI 3.x helpers (BetterList<T>, NGUIMath, UIAtlas, UISpriteData).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BetterList<T> : IEnumerable<T>
{
    /// <summary>
    /// NGUI's BetterList starts with a null buffer and allocates on its first Add; here buffer is
    /// never null and holds 8 slots from the start.
    /// </summary>
    public T[] buffer = new T[8];
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (size == buffer.Length)
        {
            Array.Resize(ref buffer, size * 2);
        }
        buffer[size++] = item;
    }

    public void Clear()
    {
        Array.Clear(buffer, 0, size);
        size = 0;
    }

    public bool Contains(T item)
    {
        return IndexOf(item) >= 0;
    }

    /// <summary>Takes the last item off; default(T) when empty.</summary>
    public T Pop()
    {
        if (size == 0)
        {
            return default(T);
        }
        T item = buffer[--size];
        buffer[size] = default(T);
        return item;
    }

    public bool Remove(T item)
    {
        int i = IndexOf(item);
        if (i < 0)
        {
            return false;
        }
        size--;
        Array.Copy(buffer, i + 1, buffer, i, size - i);
        buffer[size] = default(T);
        return true;
    }

    int IndexOf(T item)
    {
        EqualityComparer<T> eq = EqualityComparer<T>.Default;
        for (int i = 0; i < size; i++)
        {
            if (eq.Equals(buffer[i], item)) return i;
        }
        return -1;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++)
        {
            yield return buffer[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

public static class NGUIMath
{
    public static float Lerp(float from, float to, float factor)
    {
        return from + (to - from) * factor;
    }

    /// <summary>
    /// Bounds, in relativeTo's space, of the active widgets at and below content (each widget a
    /// width x height rectangle centred on its position); empty bounds at zero when there is none.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool any = false;
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            for (int corner = 0; corner < 4; corner++)
            {
                Vector3 p = new Vector3((corner & 1) == 0 ? -w.width / 2f : w.width / 2f,
                    (corner & 2) == 0 ? -w.height / 2f : w.height / 2f, 0f);
                // ToRoot and FromRoot apply only local scale and position, so any rotation in the
                // chain is ignored, unlike Unity's own transform of points.
                p = FromRoot(relativeTo, ToRoot(w.transform, p));
                min = any ? new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z)) : p;
                max = any ? new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z)) : p;
                any = true;
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    static Vector3 ToRoot(Transform t, Vector3 p)
    {
        for (; t != null; t = t.parent)
        {
            Vector3 s = t.localScale;
            p = new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
        }
        return p;
    }

    static Vector3 FromRoot(Transform t, Vector3 p)
    {
        if (t == null)
        {
            return p;
        }
        p = FromRoot(t.parent, p) - t.localPosition;
        Vector3 s = t.localScale;
        return new Vector3(s.x != 0f ? p.x / s.x : 0f, s.y != 0f ? p.y / s.y : 0f, s.z != 0f ? p.z / s.z : 0f);
    }
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        foreach (UISpriteData d in spriteList)
        {
            if (d.name == name) return d;
        }
        return null;
    }
}

[Serializable]
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}
