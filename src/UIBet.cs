/*
 * Runs a singleton betting panel. It has five preset buttons, a slider whose positions map to
 * multiples of the minimum bet, an input label and a confirm button. SetBtn opens the panel with
 * up to five amounts and takes the slider range from the first and last amounts. A preset click,
 * the confirm button or releasing the slider commits a bet through CommitBet, which hides the
 * panel and sends the amount with GameMsg.SendMsg_4_17.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBet : MonoBehaviour
{
    /// <summary>
    /// 单例
    /// </summary>
    public static UIBet Self = null;

    /// <summary>
    /// 下注按钮
    /// </summary>
    private GameObject[] btnBet = new GameObject[5];

    /// <summary>
    /// 下注确认按钮
    /// </summary>
    private GameObject btnConfirm;

    /// <summary>
    /// 滑动条
    /// </summary>
    private UISlider slider;

    /// <summary>
    /// 拖动块
    /// </summary>
    private GameObject btnThumb;

    /// <summary>
    /// 滑动条背景
    /// </summary>
    private GameObject btnSliderBg;

    /// <summary>
    /// 下注输入值
    /// </summary>
    private UIInput input;

    /// <summary>
    /// 输入值信息
    /// </summary>
    private UILabel lbInput;

    /// <summary>
    /// 下注分数保存
    /// </summary>
    private long[] keepcoin = new long[5];

    /// <summary>
    /// 当前下注分数的Label
    /// </summary>
    private UILabel[] coinValue = new UILabel[5];

    /// <summary>
    /// 最小下注分数
    /// </summary>
    private long minBet=0;

    /// <summary>
    /// 最大下注分数
    /// </summary>
    private long maxBet=0;

    /// <summary>
    /// 滑动百分比分数
    /// </summary>
    private int totalSteps=0;

    void Start()
    {
        // Only the first instance wires up its children and events; any later one stays unwired.
        if (Self == null)
        {
            Self = this;

            for (int i = 0; i < btnBet.Length; i++)
            {
                btnBet[i] = transform.Find("BtnBet" + i).gameObject;
                coinValue[i] = btnBet[i].transform.Find("Label").GetComponent<UILabel>();
                UIEventListener.Get(btnBet[i]).onClick = OnClick;
            }

            btnConfirm = transform.Find("BtnConfirm").gameObject;
            slider = transform.Find("Slider").GetComponent<UISlider>();

            btnThumb = slider.transform.Find("Thumb").gameObject;
            btnSliderBg = slider.transform.Find("Background").gameObject;
            input = btnThumb.transform.Find("InputValue").GetComponent<UIInput>();
            lbInput = btnThumb.transform.Find("InputValue/Label").GetComponent<UILabel>();

            UIEventListener.Get(btnConfirm).onClick = OnClick;
            UIEventListener.Get(btnThumb).onPress = OnSliderPress;
            UIEventListener.Get(btnSliderBg).onPress = OnSliderPress;
            EventDelegate.Add(slider.onChange, OnSlider);
            EventDelegate.Add(input.onSubmit, OnInput);
            // The panel starts hidden until SetBtn opens it.
            HideBtn();
        }
    }

    private void OnClick(GameObject go)
    {
        // The clicked object is matched against each preset button to find the amount that SetBtn
        // stored for it.
        for (int i = 0; i < btnBet.Length; i++)
        {
            if (go == btnBet[i])
            {
                SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
                CommitBet(keepcoin[i]);
            }
        }
        if (go == btnConfirm)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
            // The label text is parsed as a float and truncated to long.
            float value = float.Parse(lbInput.text);
            Debug.Log("下注:" + value);
            CommitBet((long)value);
        }
    }

    private void OnSliderPress(GameObject go, bool isPress)
    {
        Debug.Log("OnSliderPress isPress:" + isPress);
        // Releasing the thumb or the background commits the amount shown at once; pressing only
        // shows the input field.
        if (!isPress)
        {
            input.gameObject.SetActive(false);
            Debug.Log("OnSliderPress value:" + slider.value);
            float value = float.Parse(lbInput.text);
            Debug.Log("下注:" + value);
            CommitBet((long)value);
        }
        else
        {
            input.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 下注提交
    /// </summary>
    /// <param name="chip"></param>
    private void CommitBet(long chip)
    {
        UIGameTips.Self.HideAllPlayerTip(true);
        this.HideBtn();

        GameMsg.Self.SendMsg_4_17(chip);
    }

    public void SetSlider(long _minBet , long _maxBet)
    {
        minBet = _minBet;
        maxBet = _maxBet;
        // Integer division: a minimum of 100 and a maximum of 1000 give 10 steps, while a minimum
        // of 0 throws DivideByZeroException.
        totalSteps = (int)(maxBet / minBet);
        OnSlider();
    }

    private void OnSlider()
    {
        // With 10 steps and a minimum of 100, slider 0 gives 100, slider 1 gives round(9) + 1 = 10
        // times 100 = 1000, and slider 0.25 gives round(2.25) = 2, which means 300.
        int steps = Mathf.RoundToInt((totalSteps - 1) * slider.value);
        long value = (steps + 1) * minBet;
        value = value > maxBet ? maxBet : value;
        lbInput.text = Utility.ToDecimal(value);
    }

    private void OnInput()
    {
        Debug.Log("OnInput:" + lbInput.text);
        // The typed amount is clamped to [minBet, maxBet] and written back as a whole number; it
        // is not committed here.
        float value = float.Parse(lbInput.text);
        Debug.Log(value);

        // Clamps to minBet and maxBet.
        if (value > maxBet)
        {
            value = maxBet;
        }
        else if (value < minBet)
        {
            value = minBet;
        }
        Debug.Log(value);
        lbInput.text = Utility.ToDecimal((long)value);
    }

    public void HideBtn()
    {
        input.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
        for (int i = 0; i < btnBet.Length; i++)
        {
            btnBet[i].SetActive(false);
        }
    }

    public void ShowHideBtn(int index,bool isShow)
    {
        // Index must be 0-4.
        btnBet[index].SetActive(isShow);
    }

    public void SetBtn(List<long> coins)
    {
        this.gameObject.SetActive(true);
        for (int i = 0; i < btnBet.Length; i++)
        {
            ShowHideBtn(i, false);
        }

        // Expects one to five amounts, ordered so that the first is the minimum and the last the
        // maximum; an empty list throws at coins[0], and more than five overflow the arrays.
        for (int i = 0; i < coins.Count; i++)
        {
            coinValue[i].text = Utility.ToDecimal(coins[i]);
            keepcoin[i] = coins[i];
            ShowHideBtn(i, true);
        }
        SetSlider(coins[0], coins[coins.Count - 1]);
    }
}
