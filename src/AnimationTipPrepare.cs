/*
 * Plays the tip shown when players must get ready. On each enable after the first, the root scale
 * and fade tweens run, and once the scale duration has passed the Light and Sprite children fade
 * in by their own tweens. The first enable only caches components, and disabling sets both child
 * alphas back to zero.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 庄家达到最大时 玩家准备
/// </summary>
public class AnimationTipPrepare : MonoBehaviour
{
    private UISprite spLight;
    private UISprite spMask;
    private TweenScale ts;
    private TweenAlpha ta;
    private bool isInit;

    private void OnEnable()
    {
        if (false == isInit)
        {
            spLight = transform.Find("Light").GetComponent<UISprite>();
            spMask = transform.Find("Sprite").GetComponent<UISprite>();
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
        spLight.alpha = 0;
        spMask.alpha = 0;
    }

    IEnumerator IeAnimation()
    {
        ts.ResetToBeginning();
        ts.PlayForward();
        ta.ResetToBeginning();
        ta.PlayForward();
        // The object is not deactivated here, so the tip stays up until something else disables
        // it.
        yield return new WaitForSeconds(ts.duration);

        spLight.GetComponent<TweenAlpha>().ResetToBeginning();
        spMask.GetComponent<TweenAlpha>().ResetToBeginning();
        spLight.GetComponent<TweenAlpha>().PlayForward();
        spMask.GetComponent<TweenAlpha>().PlayForward();
    }
}
