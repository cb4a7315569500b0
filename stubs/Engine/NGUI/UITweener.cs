// Stand-in for NGUI 3.x tweens (UITweener, TweenAlpha, TweenColor, TweenPosition, TweenScale) and
// UISpriteAnimation: they run over time in Update while enabled.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    /// <summary>Set once from/to hold values (from a clone's original, the game or the current state).</summary>
    [SerializeField] protected bool mInit;
    [SerializeField] float mFactor;
    [SerializeField] bool mForward = true;

    void Awake()
    {
        // A tween that was never given values is switched off here until the game plays it; in
        // NGUI, a tween left enabled in the scene starts playing by itself.
        if (!mInit)
        {
            // A tween the scene held but nobody configured: it rests on the current value until
            // the game plays it.
            EnsureInit();
            enabled = false;
        }
    }

    /// <summary>Values nobody gave yet are the object's current ones.</summary>
    protected void EnsureInit()
    {
        if (!mInit)
        {
            mInit = true;
            SetFromAndToCurrent();
        }
    }

    public void PlayForward()
    {
        EnsureInit();
        mForward = true;
        enabled = true;
    }

    public void PlayReverse()
    {
        EnsureInit();
        mForward = false;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction, and shows that value.</summary>
    public void ResetToBeginning()
    {
        EnsureInit();
        mFactor = mForward ? 0f : 1f;
        Sample(mFactor);
    }

    void Update()
    {
        // This is a linear, play-once step on scaled deltaTime. NGUI's delay, Loop and PingPong
        // styles, animation curve, ignoreTimeScale and onFinished callbacks do nothing in this
        // stub.
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor += mForward ? step : -step;
        mFactor = mFactor < 0f ? 0f : (mFactor > 1f ? 1f : mFactor);
        Sample(mFactor);
        if (mForward ? mFactor >= 1f : mFactor <= 0f)
        {
            enabled = false;
        }
    }

    protected abstract void SetFromAndToCurrent();
    protected abstract void Sample(float factor);
}

public class TweenAlpha : UITweener
{
    [SerializeField] float mFrom = 1f;
    [SerializeField] float mTo = 1f;

    public float from { get { return mFrom; } set { EnsureInit(); mFrom = value; } }
    public float to { get { return mTo; } set { EnsureInit(); mTo = value; } }

    /// <summary>The widget or panel of this object, else the first one below it.</summary>
    UIRect Target()
    {
        UIRect[] own = GetComponents<UIRect>();
        if (own.Length > 0) return own[0];
        UIRect[] below = GetComponentsInChildren<UIRect>(true);
        return below.Length > 0 ? below[0] : null;
    }

    protected override void SetFromAndToCurrent()
    {
        UIRect r = Target();
        mFrom = mTo = r ? r.alpha : 1f;
    }

    protected override void Sample(float f)
    {
        UIRect r = Target();
        if (r) r.alpha = mFrom + (mTo - mFrom) * f;
    }
}

public class TweenColor : UITweener
{
    [SerializeField] Color mFrom = Color.white;
    [SerializeField] Color mTo = Color.white;

    public Color from { get { return mFrom; } set { EnsureInit(); mFrom = value; } }
    public Color to { get { return mTo; } set { EnsureInit(); mTo = value; } }

    /// <summary>
    /// Only a UIWidget on this object is tinted, whereas NGUI's TweenColor can also drive lights
    /// and renderer materials.
    /// </summary>
    UIWidget Target()
    {
        UIWidget[] own = GetComponents<UIWidget>();
        return own.Length > 0 ? own[0] : null;
    }

    protected override void SetFromAndToCurrent()
    {
        UIWidget w = Target();
        mFrom = mTo = w ? w.color : Color.white;
    }

    protected override void Sample(float f)
    {
        UIWidget w = Target();
        if (w)
        {
            w.color = new Color(mFrom.r + (mTo.r - mFrom.r) * f, mFrom.g + (mTo.g - mFrom.g) * f,
                mFrom.b + (mTo.b - mFrom.b) * f, mFrom.a + (mTo.a - mFrom.a) * f);
        }
    }
}

public class TweenPosition : UITweener
{
    [SerializeField] Vector3 mFrom;
    [SerializeField] Vector3 mTo;

    public Vector3 from { get { return mFrom; } set { EnsureInit(); mFrom = value; } }
    public Vector3 to { get { return mTo; } set { EnsureInit(); mTo = value; } }

    protected override void SetFromAndToCurrent()
    {
        mFrom = mTo = transform.localPosition;
    }

    protected override void Sample(float f)
    {
        transform.localPosition = Vector3.Lerp(mFrom, mTo, f);
    }
}

public class TweenScale : UITweener
{
    [SerializeField] Vector3 mFrom = Vector3.one;
    [SerializeField] Vector3 mTo = Vector3.one;

    public Vector3 from { get { return mFrom; } set { EnsureInit(); mFrom = value; } }
    public Vector3 to { get { return mTo; } set { EnsureInit(); mTo = value; } }

    protected override void SetFromAndToCurrent()
    {
        mFrom = mTo = transform.localScale;
    }

    protected override void Sample(float f)
    {
        transform.localScale = Vector3.Lerp(mFrom, mTo, f);
    }
}

/// <summary>Shows spriteNames one after another on this object's sprite while enabled.</summary>
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public bool loop = true;
    /// <summary>
    /// Frames are listed by name here; NGUI's UISpriteAnimation gathers its frames from the atlas
    /// sprites matching namePrefix.
    /// </summary>
    public List<string> spriteNames = new List<string>();
    public int frameIndex;
    [SerializeField] bool mActive = true;
    [SerializeField] float mDelta;

    public void Play()
    {
        mActive = true;
        enabled = true;
    }

    void Update()
    {
        if (!mActive || spriteNames.Count == 0 || framesPerSecond <= 0)
        {
            return;
        }
        mDelta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        while (mDelta >= rate)
        {
            mDelta -= rate;
            if (frameIndex + 1 < spriteNames.Count)
            {
                frameIndex++;
            }
            else if (loop)
            {
                frameIndex = 0;
            }
            else
            {
                mActive = false;
                break;
            }
        }
        UISprite[] sprites = GetComponents<UISprite>();
        if (sprites.Length > 0 && frameIndex >= 0 && frameIndex < spriteNames.Count)
        {
            sprites[0].spriteName = spriteNames[frameIndex];
        }
    }
}
