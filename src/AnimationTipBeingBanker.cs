/*
 * Plays a scale-and-fade tip on every enable after the first, then deactivates the object when the
 * scale tween's duration ends. The first enable only caches the sprite and tweens. Disabling
 * resets alpha to zero and scale to one, so each play starts from the same state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 上庄动画
/// </summary>
public class AnimationTipBeingBanker : MonoBehaviour
{
    private UISprite sp;
    private TweenScale ts;
    private TweenAlpha ta;
    private bool isInit;

    private void OnEnable()
    {
        if (false == isInit)
        {
            sp = transform.GetComponent<UISprite>();
            ts = transform.GetComponent<TweenScale>();
            ta = transform.GetComponent<TweenAlpha>();
            isInit = true;
        }
        else
        {
            //每次调用 播放动画 并在动画结束 隐藏
            StartCoroutine(IeAnimation());
        }        
    }

    private void OnDisable()
    {
        StopCoroutine(IeAnimation());
        Reset();
    }

    void Reset()
    {
        sp.alpha = 0;
        sp.transform.localScale = Vector3.one;       
    }

    IEnumerator IeAnimation()
    {
        ts.ResetToBeginning();
        ts.PlayForward();
        ta.ResetToBeginning();
        ta.PlayForward();
        // Only the scale tween's duration is awaited, so a longer fade is cut off by the
        // deactivation.
        yield return new WaitForSeconds(ts.duration);
        gameObject.SetActive(false);
    }
}
