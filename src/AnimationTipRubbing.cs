/*
 * Plays the rubbing tip. On each enable after the first, the root and Mask fades run; once the
 * root fade ends, the three word sprites bounce one after another in an endless loop, with a
 * half-second pause between rounds. The first enable only caches the words and tweens and records
 * their rest positions, and disabling puts each word back there.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 搓牌动画
/// </summary>
public class AnimationTipRubbing : MonoBehaviour 
{
    /// <summary>
    /// 字体动画 3个
    /// </summary>
    private GameObject[] objWords = new GameObject[3];
    private Vector3[] vOriginPos = new Vector3[3];
    private TweenAlpha ta;
    private TweenAlpha taMask;
    private bool isInit;

    private void OnEnable()
    {
        if (false == isInit)
        {
            for (int i = 0; i < objWords.Length; i++)
            {
                objWords[i] = transform.Find("Sprite" + i).gameObject;
                // Rest positions are fixed rather than read from the sprites: indexes 0, 1 and 2
                // give x = -27, 0 and 27.
                vOriginPos[i] = new Vector3((i - 1) * 27, 0);//默认位置记录
            }
            ta = transform.GetComponent<TweenAlpha>();
            taMask = transform.Find("Mask").GetComponent<TweenAlpha>();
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

    /// <summary>
    /// 重置字体位置
    /// </summary>
    void Reset()
    {
        for (int i = 0; i < objWords.Length; i++)
        {
            objWords[i].transform.localPosition = vOriginPos[i];
        }
    }

    IEnumerator IeAnimation()
    {
        ta.ResetToBeginning();
        ta.PlayForward();
        taMask.ResetToBeginning();
        taMask.PlayForward();
        yield return new WaitForSeconds(ta.duration);

        // The loop never ends by itself; it stops only when the object is deactivated, since Unity
        // halts a deactivated object's coroutines.
        while (true)
        {
            //字体动画
            for (int i = 0; i < objWords.Length; i++)
            {
                float fTweenTime = 0.15f;
                // Each bounce moves up 12, down 17, then up 5, which sums to zero, and each wait
                // matches its tween time, so a word is back where it started before the next word
                // moves.
                iTween.moveTo(objWords[i], fTweenTime, 0f, objWords[i].transform.localPosition + new Vector3(0, 12, 0));
                yield return new WaitForSeconds(fTweenTime);

                fTweenTime = 0.2f;
                iTween.moveTo(objWords[i], fTweenTime, 0f, objWords[i].transform.localPosition + new Vector3(0, -17, 0));
                yield return new WaitForSeconds(fTweenTime);
                
                fTweenTime = 0.05f;
                iTween.moveTo(objWords[i], fTweenTime, 0f, objWords[i].transform.localPosition + new Vector3(0, 5, 0));
                yield return new WaitForSeconds(fTweenTime);         
            }
            yield return new WaitForSeconds(0.5f);            
        }
    }
}
