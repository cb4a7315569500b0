// Stand-in for the iTween plugin's old lower-case API (moveTo, rotateTo, scaleTo, fadeTo, stop):
// each call adds an iTween component that moves its object's local position / local euler angles /
// local scale / widget alpha to the target over `time` after `delay`, calls its oncomplete method
// and removes itself.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens run from each component's own Update. The delay counts down first; only then does Begin
/// take the start value and stop any earlier running tween of the same kind on the object, so the
/// tween that begins later wins. Progress is linear, elapsed over time, and time left over from the
/// delay is carried in: with a delay of 0.5, a first frame of 0.6 seconds starts the tween at 0.1.
/// A time of zero or less finishes in the frame the delay runs out. Stop runs before Complete, so
/// the callback finds the tween already disabled.
/// </summary>
public class iTween : MonoBehaviour
{
    enum Kind
    {
        Move,
        Rotate,
        Scale,
        Fade,
    }

    bool configured;
    Kind kind;
    float time;
    float delay;
    Vector3 target;
    float targetAlpha;
    GameObject onCompleteTarget;
    string onComplete;
    object onCompleteParams;
    float elapsed;
    bool running;
    Vector3 start;
    UIRect[] fadeRects;
    float[] fadeStart;

    public static void moveTo(GameObject go, float time, float delay, Vector3 position)
    {
        Add(go, Kind.Move, time, delay, position);
    }

    public static void moveTo(GameObject go, float time, float delay, Vector3 position,
        GameObject onCompleteTarget, string onComplete, object onCompleteParams)
    {
        iTween t = Add(go, Kind.Move, time, delay, position);
        if (t != null)
        {
            t.onCompleteTarget = onCompleteTarget;
            t.onComplete = onComplete;
            t.onCompleteParams = onCompleteParams;
        }
    }

    public static void rotateTo(GameObject go, float time, float delay, Vector3 eulerAngles)
    {
        Add(go, Kind.Rotate, time, delay, eulerAngles);
    }

    public static void rotateTo(GameObject go, float time, float delay, float x, float y, float z)
    {
        Add(go, Kind.Rotate, time, delay, new Vector3(x, y, z));
    }

    public static void scaleTo(GameObject go, float time, float delay, Vector3 scale)
    {
        Add(go, Kind.Scale, time, delay, scale);
    }

    public static void fadeTo(GameObject go, float time, float delay, float alpha)
    {
        iTween t = Add(go, Kind.Fade, time, delay, Vector3.zero);
        if (t != null)
        {
            t.targetAlpha = alpha;
        }
    }

    /// <summary>Stops and removes every iTween on the object.</summary>
    public static void stop(GameObject go)
    {
        if (!go)
        {
            return;
        }
        foreach (iTween t in go.GetComponents<iTween>())
        {
            t.Stop();
        }
    }

    static iTween Add(GameObject go, Kind kind, float time, float delay, Vector3 target)
    {
        if (!go)
        {
            return null;
        }
        iTween t = go.AddComponent<iTween>();
        t.configured = true;
        t.kind = kind;
        t.time = time;
        t.delay = delay;
        t.target = target;
        return t;
    }

    void Stop()
    {
        enabled = false;
        Destroy(this);
    }

    void Update()
    {
        if (!configured)
        {
            // A copy made by Instantiate: the tween stays with the original.
            Stop();
            return;
        }
        elapsed += Time.deltaTime;
        if (!running)
        {
            if (elapsed < delay)
            {
                return;
            }
            elapsed -= delay;
            Begin();
        }
        float f = time > 0f ? Math.Min(1f, elapsed / time) : 1f;
        Apply(f);
        if (f >= 1f)
        {
            Stop();
            Complete();
        }
    }

    /// <summary>Takes the start value now; an older running tween of the same kind gives way.</summary>
    void Begin()
    {
        running = true;
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.enabled && other.running && other.kind == kind)
            {
                other.Stop();
            }
        }
        switch (kind)
        {
            case Kind.Move:
                start = transform.localPosition;
                break;
            case Kind.Rotate:
                start = transform.localEulerAngles;
                break;
            case Kind.Scale:
                start = transform.localScale;
                break;
            case Kind.Fade:
                fadeRects = GetComponentsInChildren<UIRect>();
                fadeStart = new float[fadeRects.Length];
                for (int i = 0; i < fadeRects.Length; i++)
                {
                    fadeStart[i] = fadeRects[i].alpha;
                }
                break;
        }
    }

    void Apply(float f)
    {
        switch (kind)
        {
            case Kind.Move:
                transform.localPosition = Vector3.Lerp(start, target, f);
                break;
            case Kind.Rotate:
                transform.localEulerAngles = new Vector3(Angle(start.x, target.x, f),
                    Angle(start.y, target.y, f), Angle(start.z, target.z, f));
                break;
            case Kind.Scale:
                transform.localScale = Vector3.Lerp(start, target, f);
                break;
            case Kind.Fade:
                for (int i = 0; i < fadeRects.Length; i++)
                {
                    if (fadeRects[i]) fadeRects[i].alpha = fadeStart[i] + (targetAlpha - fadeStart[i]) * f;
                }
                break;
        }
    }

    /// <summary>From a to b the short way round, at factor f.</summary>
    static float Angle(float a, float b, float f)
    {
        float d = ((b - a) % 360f + 540f) % 360f - 180f;
        return f >= 1f ? b : a + d * f;
    }

    /// <summary>Calls the oncomplete method on every component of its target that has it.</summary>
    void Complete()
    {
        if (string.IsNullOrEmpty(onComplete))
        {
            return;
        }
        GameObject receiver = onCompleteTarget ? onCompleteTarget : gameObject;
        EngineConsole.SendToComponents(receiver, onComplete, onCompleteParams);
    }
}
