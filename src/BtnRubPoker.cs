/*
 * Drives the turn and rub buttons for the player's cards. Turning reveals all cards and opens the
 * commit panel, while rubbing starts the rub animation; either choice plays a click sound and
 * hides the bar. The bar hides itself at start until Show is called.
 */
using UnityEngine;

/// <summary>
/// 搓翻牌按钮
/// </summary>
public class BtnRubPoker : MonoBehaviour 
{    
    public static BtnRubPoker Self;

    GameObject btnTurn;
    GameObject btnRub;

    /// <summary>
    /// Self is set when the component is constructed, so it points at the most recently constructed
    /// instance.
    /// </summary>
    BtnRubPoker()
    {
        Self = this;
    }

    void Start()
    {
        btnTurn = transform.Find("BtnTurnPoker").gameObject;
        btnRub = transform.Find("BtnRubPoker").gameObject;
        UIEventListener.Get(btnTurn).onClick = OnClick;
        UIEventListener.Get(btnRub).onClick = OnClick;
        Hide();
    }

    void OnClick(GameObject go)
    {
        if (go == btnTurn)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            UIPoker.Self.ShowAllPokers(0);//翻牌
            Hide();
            UICommitPoker.Self.Show();
        }
        else if (go == btnRub)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            UIPoker.Self.RubPokerAnimation(true, false);//搓牌
            Hide();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 代码点击 搓牌按钮
    /// </summary>
    public void ClickRub()
    {
        // Goes through the same path as a tap, so the sound plays and the bar hides as well.
        OnClick(btnRub);
    }

    /// <summary>
    /// 设置搓牌按钮可点击相关
    /// </summary>
    /// <param name="isShow"></param>
    public void SetBtnRub(bool isShow)
    {
        btnRub.SetActive(isShow);
    }
}
