/*
 * Plays a one-shot win highlight built from four child widgets. Awake caches the sprites and
 * tweens of the children named StarUp, StarRotate, MoveLight and BgLight, so those children and
 * components must exist. Show activates the object and calls Animated, which restarts the StarUp
 * alpha tween and starts three coroutines that run side by side on their own timings. Deactivating
 * the object stops any coroutine still waiting.
 */
using UnityEngine;
using System.Collections;

public class WinEffect : MonoBehaviour
{
    //提示角的赢状态特效

    private UISprite spStarRotate;
    private UISprite spMoveLight;
    private UISprite spBgLight;
    private UIWidget widStarUp;

    /// <summary>
    /// On each play the move light is placed at vMoveLightBeginPos and travels to vMoveLightEndPos.
    /// </summary>
    public Vector3 vMoveLightBeginPos;
    public Vector3 vMoveLightEndPos;

    private TweenColor tcMoveLight;
    private TweenColor tcBgLight;
    private TweenColor tcStarRotate;
    private TweenAlpha taStarUp;

    private void Awake()
    {
        widStarUp = transform.Find("StarUp").GetComponent<UIWidget>();
        spStarRotate = transform.Find("StarRotate").GetComponent<UISprite>();
        spMoveLight = transform.Find("MoveLight").GetComponent<UISprite>();
        spBgLight = transform.Find("BgLight").GetComponent<UISprite>();

        taStarUp = widStarUp.GetComponent<TweenAlpha>();
        tcMoveLight = spMoveLight.GetComponent<TweenColor>();
        tcBgLight = spBgLight.GetComponent<TweenColor>();
        tcStarRotate = spStarRotate.GetComponent<TweenColor>();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        Animated();
    }

    private void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Animated()
    {
        TweenStarUp();
        StartCoroutine(IeStarCtrl());
        StartCoroutine(IeMoveLightCtrl());
        StartCoroutine(IeBgLightCtrl());
    }

    private void TweenStarUp()
    {
        widStarUp.alpha = 1f;
        taStarUp.ResetToBeginning();
        taStarUp.PlayForward();
    }

    /// <summary>
    /// 胜利旋转特效
    /// </summary>
    /// <returns></returns>
    IEnumerator IeStarCtrl()
    {
        // Rewinds the frame animation and restores full white, so a replay starts from the same
        // state as the first run.
        spStarRotate.GetComponent<UISpriteAnimation>().frameIndex = 0;
        spStarRotate.GetComponent<UISpriteAnimation>().Play();
        spStarRotate.color = Color.white;
        float disappearTime = 0.3f;

        // The star spins for one second, then its colour tween fades it over 0.3 s.
        yield return new WaitForSeconds(1f);
        TweenStarRotate(disappearTime);
    }
    private void TweenStarRotate(float time)
    {
        tcStarRotate.ResetToBeginning();
        tcStarRotate.duration = time; ;
        tcStarRotate.PlayForward();
    }

    /// <summary>
    /// 上下左右移动的光
    /// </summary>
    /// <returns></returns>
    IEnumerator IeMoveLightCtrl()
    {
        spMoveLight.transform.localPosition = vMoveLightBeginPos;
        spMoveLight.color = new Color32(255, 255, 255, 255);
        float showTime = 0.2f;
        float disappearTime = 0.8f;

        iTween.moveTo(spMoveLight.gameObject , showTime + disappearTime, 0f, vMoveLightEndPos);
        // The light fades in over 0.2 s, then the same colour tween plays in reverse over 0.8 s,
        // while the move spans the full 1 s.
        TweenMoveLight(true, showTime);

        yield return new WaitForSeconds(showTime);
        TweenMoveLight( false, disappearTime);
    }
    /// <summary>
    /// There is no ResetToBeginning here, so the reverse pass continues from where the forward pass
    /// left off.
    /// </summary>
    private void TweenMoveLight(bool isShow,float time)
    {
        tcMoveLight.duration = time;
        if(isShow)
            tcMoveLight.PlayForward();
        else
            tcMoveLight.PlayReverse();
    }

    /// <summary>
    /// 背景光
    /// </summary>
    /// <returns></returns>
    IEnumerator IeBgLightCtrl()
    {
        spBgLight.color = Color.white;
        float disappearTime = 0.8f;

        yield return new WaitForSeconds(0.2f);
        TweenBgLight(disappearTime);
    }

    private void TweenBgLight(float time)
    {
        tcBgLight.ResetToBeginning();
        tcBgLight.duration = time;
        tcBgLight.PlayForward();
    }
}
