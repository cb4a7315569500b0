/*
 * Drives one card sprite in an NGUI layout. RealVal packs the card value into its low five bits
 * and the suit into bits 5 to 8. Setting RealVal runs GetpaiValRes, which picks the suit pip, the
 * corner and number sprites and the number color, and flags values it cannot show. Paival,
 * SpePaival and weight derive the values used for comparison. The coroutines move, fade or flip
 * the card frame by frame, and Init stops them before resetting state.
 */
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Debug = UnityEngine.Debug;
public class Pk : MonoBehaviour {
    public UISprite tmp_back;
    public UISprite tmp_face;
    public UISprite tmp_paival;
    public UISprite tmp_dhua;
    public UISprite tmp_dhua2;
    public UISprite tmp_xhua;
    public BoxCollider col;

    /// <summary>
    /// Layout: bits 0-4 hold the value, bits 5-8 the suit; GetpaiValRes accepts suits 1, 2, 4 and
    /// 8.
    /// </summary>
    int realVal;//真正牌值
    public bool isValueError;

    public bool eventable = false;
    PaiChecktype paicheck;
    bool visible = false;

    public byte Paival
    {
        get {
            // Low bits 0xF become 2 and 0xE become 1; for example realVal 0x4E has low bits 0xE,
            // so Paival is 1 while Huase is (0x4E >> 5) & 0xF = 2.
            if ((byte)(realVal & 0x1F) == 0xF)
            {
                return 0x2;
            }
            if ((byte)(realVal & 0x1F) == 0xE)
            {
                return 0x1;
            }
            return (byte)(realVal & 0x1F);
        }
    }

    /// <summary>
    /// 显示用的值
    /// </summary>
    public byte OutPaival
    {
        // Yields 1 for low bits 0xE, 2 for 0xF, and otherwise the low five bits, 16 and 17
        // included.
        get
        {
            if ((byte)(realVal & 0x1F) == 0xE)
            {
                return 0x1;//A
            }

            if ((byte)(realVal & 0x1F) == 0xF)
            {
                return 0x2;
            }

            if ((byte)(realVal & 0x1F) == 0x10)
            {
                return 16;//王
            }

            if ((realVal & 0x1F) == 0x11)
            {
                return 17;//王
            }

            return (byte)(realVal & 0x1F);
        }
    }

    /// <summary>
    /// 比较用的值
    /// </summary>
    public byte SpePaival
    {
        // Maps 0xE to 1 and 0xF to 2, and counts 11, 12, 13, 16 and 17 as 10, so for example a
        // card with low bits 12 compares as 10.
        get
        {
            if ((byte)(realVal & 0x1F) == 0xE)
            {
                return 0x1;//A
            }

            if ((byte)(realVal & 0x1F) == 0xF)
            {
                return 0x2;//2
            }

            if ((byte)(realVal & 0x1F) == 0x10 || (realVal & 0x1F) == 17 || (realVal & 0x1F) == 11 || (realVal & 0x1F) == 12 || (realVal & 0x1F) == 13)
            {
                return 10;
            }

            return (byte)(realVal & 0x1F);
        }
    }

    public byte Huase
    {
        get
        {
            // Bits 5-8 of realVal, giving 0-15.
            return (byte)((realVal >> 5) & 0x000f);
        }
    }

    public int RealVal
    {
        get { return realVal; }
        set
        {
            realVal = value;
            // Setting the value refreshes the sprites at once, so every sprite field must already
            // be assigned.
            GetpaiValRes();
        }
    }

    public int weight
    {
        get
        {
            // Rank times ten plus suit: value 13 with suit 8 gives 138, so suit breaks ties only
            // within one rank.
            return (Paival * 10) + Huase;
        }
    }

    /// <summary>
    /// Values 1-10 show the large suit pip on tmp_dhua, and higher values show a "min_" suit sprite
    /// on tmp_dhua2 instead. For example, low bits 12 with suit 4 select "min_hong12", a red number
    /// and "num_12".
    /// </summary>
    void GetpaiValRes()
    {
        isValueError = false;
        byte hua = Huase;
        byte val = Paival;
        // A value that is a multiple of 14 becomes 0 here and is then shown as 1.
        val = (byte)(val % 14);
        if (val == 0)
        {
            val = 1;
        }
        tmp_xhua.enabled = true;
        bool isHongTao = true;

        if (val <= 10 || val == 14)
        {
            tmp_dhua.gameObject.SetActive(true);
            tmp_dhua2.gameObject.SetActive(false);
            if (hua == 1)
            {
                tmp_dhua.spriteName = "icon_fang";
                tmp_xhua.spriteName = "icon_fang";
                isHongTao = true;
            }
            else if (hua == 2)
            {
                tmp_dhua.spriteName = "icon_mei";
                tmp_xhua.spriteName = "icon_mei";
                isHongTao = false;
            }
            else if (hua == 4)
            {
                tmp_dhua.spriteName = "icon_hong";
                tmp_xhua.spriteName = "icon_hong";
                isHongTao = true;
            }
            else if (hua == 8)
            {
                tmp_dhua.spriteName = "icon_hei";
                tmp_xhua.spriteName = "icon_hei";
                isHongTao = false;
            }
            else
            {
                // Suits other than 1, 2, 4 and 8 keep the previous pip sprites but flag the value.
                isValueError = true;
            }
        }
        else
        {
            tmp_dhua.gameObject.SetActive(false);
            tmp_dhua2.gameObject.SetActive(true);
            if (hua == 1)
            {
                tmp_xhua.spriteName = "icon_fang";
                tmp_dhua2.spriteName = "min_fang" + val;
            }
            else if (hua == 2)
            {
                tmp_xhua.spriteName = "icon_mei";
                tmp_dhua2.spriteName = "min_mei" + val;
                isHongTao = false;
            }
            else if (hua == 4)
            {
                tmp_xhua.spriteName = "icon_hong";
                tmp_dhua2.spriteName = "min_hong" + val;
            }
            else if (hua == 8)
            {
                tmp_xhua.spriteName = "icon_hei";
                tmp_dhua2.spriteName = "min_hei" + val;
                isHongTao = false;
            }
            else
            {
                isValueError = true;
            }
        }


        // Number sprites exist for 1-13; any other value logs an error and sets isValueError, and
        // the number sprite keeps its old image.
        if (val < 14 && val > 0)
        {
            if (isHongTao)
            {
                tmp_paival.color = new Color32(204, 0, 0, 255);
            }
            else
            {
                tmp_paival.color = UnityEngine.Color.black;
            }
            tmp_paival.spriteName = "num_" + val;
        }
        else
        {
            Debug.LogError("牌值有误 v:" + val);
            isValueError = true;
        }
    }

    public void SetBanker()
    {
        //不需要
    }

    public void SetPokerBack(byte _pokerBackColor)
    {
        // The back sprite name is "PokerBack" followed by the byte in decimal.
        tmp_back.spriteName = "PokerBack"+_pokerBackColor;
    }

    public bool TurnRound {
        // True means the back is active; its depth sits above the face, so it covers the card.
        get { return tmp_back.gameObject.activeSelf; }
        set
        {
            if (value)
            {
                tmp_back.gameObject.SetActive(true);
            }
            else
            {
                tmp_back.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each card uses a band of three depths: baseDepth 0 becomes 6, which gives the face 12, the
    /// pips and number 13, and the back 14.
    /// </summary>
    public void resetDepth(int baseDepth)
    {
        baseDepth += 6;
        tmp_back.depth = 2 * baseDepth + 2;
        tmp_face.depth = 2 * baseDepth + 0;
        tmp_dhua.depth = 2 * baseDepth + 1;
        tmp_dhua2.depth = 2 * baseDepth + 1;
        tmp_xhua.depth = 2 * baseDepth + 1;
        tmp_paival.depth = 2 * baseDepth + 1;
    }

    public bool Color {
        set
        {
        }
    }

    public PaiChecktype PaiCheck {
        get { return paicheck; }
        set
        {
            paicheck = value;
            ApplyPaiCheck(paicheck);
        }
    }

    /// <summary>
    /// NONE lowers the card and enables events, TIMCHECK raises it; other enum values leave the
    /// card untouched.
    /// </summary>
    void ApplyPaiCheck(PaiChecktype check)
    {
        switch (check)
        {
            case PaiChecktype.NONE:
                // The PaiCheck setter stores paicheck before calling here, so IsSelect = false
                // sees NONE and lowers the card.
                IsSelect = false;
                Color = true;
                eventable = true;
                break;

            case PaiChecktype.TIMCHECK:
                IsSelect = true;
                Color = false;
                eventable = true;
                break;
        }
    }

    public bool IsSelect {
        set
        {
            if (value)
            {
                // A selected card is lifted to local y 30, keeping x and z.
                transform.localPosition = new Vector3(transform.localPosition.x, 30, transform.localPosition.z);
                col.center = new Vector3(0, 0, 0);
            }
            else if (paicheck == PaiChecktype.NONE)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                col.center = new Vector3(0, 0, 0);
            }
        }
    }

    public bool Visible {
        get { return visible; }
        set
        {
            visible = value;
            // Uses the legacy active flag to skip SetActive when the state already matches; the
            // visible field is updated either way.
            if (gameObject.active != value)
            {
                if (value)
                {
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    public void Init()
    {
        // Running move, fade or flip coroutines are stopped first so they cannot move the card
        // after the reset. realVal is cleared directly, so the sprites keep their old images until
        // RealVal is set again.
        StopAllCoroutines();
        realVal = 0;
        Visible = false;
        PaiCheck = PaiChecktype.NONE;
        eventable = false;
        TurnRound = true;
        Color = true;
    }

    public string GetReadableValue()
    {
        // Suits 1/2/4/8 map to their Chinese names, and any other suit to "错误" plus the number;
        // values 11-13 become J/Q/K, and a value whose remainder mod 13 is 1 becomes A.
        string resValue = Huase == 1 ? "方片" :
                          Huase == 2 ? "梅花" :
                          Huase == 4 ? "红桃" :
                          Huase == 8 ? "黑桃" : "错误" + Huase;

        resValue += Paival == 11 ? "J" :
                    Paival == 12 ? "Q" :
                    Paival == 13 ? "K" :
                    Paival % 13 == 1 ? "A" : Paival.ToString();
        return resValue;
    }
    #region 移动
    #region 瞬间移动
    /// <summary>
    /// 瞬间移动
    /// </summary>
    /// <param name="topos"></param>
    /// <param name="time"></param>
    public void MoveTo(Vector3 topos, float time)
    {
        // Animates only when time is positive and the object is active, because Unity cannot start
        // coroutines on an inactive object; otherwise the card jumps straight to the world
        // position.
        if (time > 0 && gameObject.active)
        {
            StartCoroutine(moveTrans(topos, time));
        }
        else
        {
            transform.position = topos;
        }
    }
    /// <summary>
    /// 瞬间移动
    /// </summary>
    /// <param name="toPos"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator moveTrans(Vector3 toPos, float time)
    {
        float val = 0;
        float smoothval = 0;

        float bTime = Time.time;

        Vector3 fpos = transform.position;
        Vector3 tpos = toPos;
        // The fraction is elapsed time over duration, and Vector3.Lerp clamps it to 1, so the
        // frame that passes the duration lands exactly on the target; yielding 2 simply waits one
        // frame.
        while (val < time)
        {
            val = Time.time - bTime;
            smoothval = val / time;

            transform.position = Vector3.Lerp(fpos, tpos, smoothval);

            //通知下一帧执行
            yield return 2;
        }
    }
    #endregion

    #region 由一个点移动到另一个点
    /// <summary>
    /// 由A点移动到B点
    /// </summary>
    /// <param name="fpos"></param>
    /// <param name="topos"></param>
    /// <param name="time"></param>
    public void MoveTo(Vector3 fpos, Vector3 topos, float time)
    {
        // Unlike the first overload, this one works in local space and starts from the given fpos
        // rather than the current position.
        if (time > 0 && gameObject.active)
        {
            StartCoroutine(moveTrans(fpos, topos, time));
        }
        else
        {
            transform.localPosition = topos;
        }
    }
    IEnumerator moveTrans(Vector3 fpos, Vector3 topos, float time)
    {
        float val = 0;
        float smoothval = 0;

        float bTime = Time.time;

        while (val < time)
        {
            val = Time.time - bTime;
            smoothval = val / time;

            transform.localPosition = Vector3.Lerp(fpos, topos, smoothval);

            //通知下一帧执行
            yield return 2;
        }
    }
    #endregion

    #region 由一个Transform移动到另一个transform
    /// <summary>
    /// 由A点移动到B点
    /// </summary>
    /// <param name="fpos"></param>
    /// <param name="topos"></param>
    /// <param name="time"></param>
    public void MoveTo(Transform fromTrans, Transform toTrans, float time)
    {
        if (time > 0 && gameObject.active)
        {
            StartCoroutine(moveTrans(fromTrans, toTrans, time));
        }
        else
        {
            transform.position = toTrans.position;
            transform.rotation = toTrans.rotation;
            transform.localScale = toTrans.localScale;
        }
    }

    /// <summary>
    /// The start and end transforms are sampled once, so later movement of toTrans is not followed.
    /// </summary>
    IEnumerator moveTrans(Transform fromTrans, Transform toTrans, float time)
    {
        float val = 0;
        float smoothval = 0;

        float bTime = Time.time;

        Vector3 fpos = fromTrans.position;
        Vector3 tpos = toTrans.position;


        Vector3 fscale = fromTrans.localScale;
        Vector3 tscale = toTrans.localScale;


        Quaternion fqua = fromTrans.rotation;
        Quaternion tqua = toTrans.rotation;
        while (val < time)
        {
            val = Time.time - bTime;
            smoothval = val / time;

            transform.position = Vector3.Lerp(fpos, tpos, smoothval);
            transform.rotation = Quaternion.Slerp(fqua, tqua, smoothval);
            transform.localScale = Vector3.Lerp(fscale, tscale, smoothval);
            //通知下一帧执行
            yield return 2;
        }
    }
    #endregion
    #endregion

    #region 改变透明度
    public void MoveAlpha(byte formalpha, byte toalpha, float time)
    {
        // Zero or negative time hides the card at once, whatever toalpha is.
        if (time > 0)
        {
            StartCoroutine(AlphaAnim(formalpha, toalpha, time));
        }
        else
        {
            Visible = false;
        }
    }

    IEnumerator AlphaAnim(byte fromalpha, byte toalpha, float time)
    {
        float val = 0;
        float smoothval = 0;

        float bTime = Time.time;

        while (val < time)
        {
            val = Time.time - bTime;
            smoothval = val / time;

            // Mathf.Lerp clamps, and the byte cast truncates: fading 255 to 0 reaches 127 at t =
            // 0.5.
            byte alpha = (byte)Mathf.Lerp(fromalpha, toalpha, smoothval);

            paialphachange(alpha);

            //通知下一帧执行
            yield return 2;
        }

        // Hides the card after a fade to zero; paialphachange has already hidden it when the last
        // step reached 0.
        if (toalpha == 0)
        {
            Visible = false;
        }
    }

    void paialphachange(byte alpha)
    {
        // Alpha 0 deactivates the card rather than drawing it transparent; a byte is never above
        // 255, so colors are set for 1-255.
        if (alpha == 0)
        {
            Visible = false;
            return;
        }
        if (alpha > 0 && alpha <= 255)
        {
            // These four sprites get full white RGB with the new alpha, while the number and dhua2
            // sprites change alpha only and keep their red or black color.
            tmp_back.color = new Color32(255, 255, 255, alpha);
            tmp_dhua.color = new Color32(255, 255, 255, alpha);
            tmp_face.color = new Color32(255, 255, 255, alpha);
            tmp_xhua.color = new Color32(255, 255, 255, alpha);
            tmp_paival.alpha = alpha / 255f;
            tmp_dhua2.alpha = alpha / 255f;
        }
    }
    #endregion

    public void StopIe()
    {
        StopAllCoroutines();
    }

    #region 牌的动画

    public void fanPaiAni()
    {
        // Starts the two-stage flip; OnFanPaiFinish is not started from here.
        StartCoroutine(CreateDealPokerAnim());
    }
    
    IEnumerator OnFanPaiFinish()
    {
        yield return new WaitForSeconds(0.15f);
        TurnRound = false;
        iTween.rotateTo(gameObject, 0.15f, 0f, 0f, 0f, 0f);
    }
    
    IEnumerator CreateDealPokerAnim()
    {
        Vector3 rotateFrom = Vector3.zero;
        Vector3 rotateTo = new Vector3(0, -90, 0);
        TurnRound = true;
        float time = 0.15f;
        // Frame counts come from targetFrameRate: at 60 each half takes (int)(0.15 * 60) = 9
        // frames, while a value at or below zero gives 0 frames, which skips the loops so the card
        // flips instantly.
        int allFrame = (int)(time * Application.targetFrameRate);
        int frame = 0;

        while (frame < allFrame)
        {
            frame++;

            float f = (float)frame / (float)allFrame;
            transform.localEulerAngles = Vector3.Lerp(rotateFrom, rotateTo, f);

            yield return null;
        }

        // At -90 degrees the card is edge-on, so this is where the back is hidden and the face
        // revealed before the card turns back to 0.
        TurnRound = false;
        time = 0.15f;
        allFrame = (int)(time * Application.targetFrameRate);
        frame = 0;
        rotateFrom = new Vector3(0, -90, 0);
        rotateTo = Vector3.zero;
        while (frame < allFrame)
        {
            frame++;

            float f = (float)frame / (float)allFrame;
            transform.localEulerAngles = Vector3.Lerp(rotateFrom, rotateTo, f);

            yield return null;
        }
        // Snaps to the exact final angle, which also covers the case where the loops never ran.
        transform.localEulerAngles = rotateTo;
    }
    #endregion

}
