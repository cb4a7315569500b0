/*
 * Drives a card-rubbing view. ReadyToRub loads the card face and replays Rub, and then Update maps
 * a finger dragged up the screen onto the animation's normalized time until the card turns and the
 * callback fires. Once isTurned is set, touch handling stops until the next ReadyToRub.
 */
using UnityEngine;
using System;

public class RubPoker : MonoBehaviour
{
    Vector3 beginPos = Vector3.zero;
    float downRate = 1f / 14.4f;
    float upRate = 13f / 14.4f;
    /// <summary>
    /// A drag may start only inside this horizontal band, given as fractions of screen width; on a
    /// 1280-pixel-wide screen, x must lie between 250 and 1000.
    /// </summary>
    float leftRate = 0.1953125f;
    float rightRate = 0.78125f;
    /// <summary>
    /// The rub area runs from 1/14.4 to 13/14.4 of screen height, so on a 1440-pixel screen it
    /// starts at y 100 and totalH is 1200.
    /// </summary>
    float totalH
    {
        get { return (upRate - downRate) * Screen.height; }
    }

    Animator animator;
    /// <summary>
    /// 是否已经翻牌成功
    /// </summary>
    bool isTurned = false;
    /// <summary>
    /// 搓牌中
    /// </summary>
    bool IsPlaying;
    /// <summary>
    /// 开始滑动搓牌  = 手指按在搓牌区域
    /// </summary>
    bool beginSlider = false;
    /// <summary>
    /// 滑动搓牌的时长
    /// </summary>
    float sliderTime = 0f;

    /// <summary>
    /// 搓牌成功后的回调
    /// </summary>
    Action callbackOnRubOneEnd;



    public Material matFore;

    // Use this for initialization
    void Start()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.StartPlayback();
        Hide();

    }

    // Update is called once per frame
    void Update()
    {
        if (isTurned) return;
        if (Input.touchCount > 0)
        {
            // Only the first touch counts, and a drag begins on its first Moved phase; the start x
            // must be inside the band, but the start height is not checked.
            if (Input.GetTouch(0).phase == TouchPhase.Moved && !beginSlider)//开始滑动
            {
                animator.StartPlayback();
                beginPos = Input.GetTouch(0).position;

                if (beginPos.x / Screen.width > leftRate && beginPos.x / Screen.width < rightRate)
                {
                    beginSlider = true;
                    sliderTime = 0f;
                }
            }
            if (beginSlider)
            {
                sliderTime += Time.deltaTime;
                Vector3 nowPos = Input.GetTouch(0).position;

                float curH = nowPos.y - downRate * Screen.height;
                // Height above the bottom of the area becomes normalized time: with the numbers
                // above, a finger at y 700 gives 600 / 1200 = 0.5.
                animator.ForceStateNormalizedTime(curH / totalH);

                //识别是否翻牌成功（当滑动距离超过80%）
                if (curH >= totalH * 0.8f)
                {
                    // At 80% of the area (curH 960 on a 1440-pixel screen), playback mode ends and
                    // the Turn state plays.
                    animator.StopPlayback();
                    animator.Play("Turn");
                    beginSlider = false;
                    isTurned = true;
                    //搓牌完成
                    Invoke("OnRubOneEnd", 0.3f);
                }

                beginPos = nowPos;

            }
        }
        else
        {
            // With no finger down, the drag ends and Rub plays normally with the speed parameter
            // set to -3, every frame until a new drag starts.
            beginSlider = false;
            animator.SetFloat("speed", -3f);
            animator.StopPlayback();
            animator.Play("Rub");
        }

    }


    /// <summary>
    /// 搓牌一张牌
    /// </summary>
    /// <param name="huase"></param>
    /// <param name="value"></param>
    /// <param name="callback"></param>
    public void ReadyToRub(byte huase, byte value, Action callback)
    {
        string resName = string.Empty;
        if (huase == 1)//方片
        {
            resName = "fangkuai" + value;
        }
        else if (huase == 2)
        {
            resName = "meihua" + value;
        }
        else if (huase == 4)
        {
            resName = "hongtao" + value;
        }
        else if (huase == 8)
        {
            resName = "heitao" + value;
        }
        else
        {
            Debug.LogError("错误的花色或牌值 huase:" + huase + " value:" + value);
        }

        // Suits 1, 2, 4 and 8 choose the texture name, so suit 4 with value 12 loads
        // RubPokerFace/hongtao12.
        matFore.mainTexture = Resources.Load<Texture2D>("RubPokerFace/" + resName);

        callbackOnRubOneEnd = callback;
        isTurned = false;

        beginSlider = false;

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.Play("Rub");
        animator.StartPlayback();
    }



    void OnRubOneEnd()
    {
        // This method is called by name through Invoke, so renaming it stops the callback.
        callbackOnRubOneEnd();
    }

    public void Hide()
    {
        // Deactivating the parent also stops this component's Update, and Start calls Hide, so the
        // view starts hidden.
        transform.parent.gameObject.SetActive(false);
    }
}
