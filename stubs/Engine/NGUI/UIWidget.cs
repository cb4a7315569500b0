// Stand-in for NGUI 3.x widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel,
// UIPanel, UIRoot): plain values that the game sets and the console shows; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public delegate void OnDimensionsChanged();

    public Color color = Color.white;
    public int depth;
    public OnDimensionsChanged onChange;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { SetSize(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetSize(mWidth, value); }
    }

    void SetSize(int w, int h)
    {
        if (w == mWidth && h == mHeight)
        {
            return;
        }
        mWidth = w;
        mHeight = h;
        if (onChange != null)
        {
            onChange();
        }
    }

    /// <summary>Snaps the position to whole units and the scale to plus or minus one.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
        Vector3 s = transform.localScale;
        transform.localScale = new Vector3(s.x < 0f ? -1f : 1f, s.y < 0f ? -1f : 1f, 1f);
    }
}

public abstract class UIBasicSprite : UIWidget
{
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    /// <summary>Clip area in the panel's space: a rectangle of clipSize centred on clipOffset.</summary>
    public Vector2 clipOffset;
    public Vector2 clipSize = new Vector2(1280f, 720f);

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }

    /// <summary>
    /// The shift that would bring the rectangle min..max inside the clip area (or, when it is
    /// larger than the area, make it cover the area).
    /// </summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        return new Vector3(Constrain(min.x, max.x, clipOffset.x, clipSize.x),
            Constrain(min.y, max.y, clipOffset.y, clipSize.y), 0f);
    }

    static float Constrain(float min, float max, float centre, float size)
    {
        float lo = centre - size / 2f;
        float hi = centre + size / 2f;
        if (max - min <= size)
        {
            if (min < lo) return lo - min;
            if (max > hi) return hi - max;
        }
        else
        {
            if (min > lo) return lo - min;
            if (max < hi) return hi - max;
        }
        return 0f;
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}
