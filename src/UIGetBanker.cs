/*
 * Shows a two-choice grab-banker panel. Either button plays a click sound, hides the panel and
 * sends SendMsg_4_14 with 1 for grab or 0 for pass. Show turns both buttons back on, since Hide
 * turns them off along with the panel.
 */
using UnityEngine;
//UIGetBanker

public class UIGetBanker : MonoBehaviour
{
    public static  UIGetBanker  Self = null;

    GameObject btnNo;                   //不抢不按钮
    GameObject btnYes;                  //抢庄按钮

    void Start()
    {
        if (Self == null)
        {
            Self = this;

            btnNo = transform.Find("BtnBuQiang").gameObject;
            btnYes = transform.Find("BtnQiang").gameObject;

            UIEventListener.Get(btnNo).onClick = OnClick;
            UIEventListener.Get(btnYes).onClick = OnClick;
        }

        // Hide runs even when Self was already set, so every instance starts hidden.
        Hide();
    }

    void OnClick(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);

        if (go == btnNo)
        {
            BuQiang();
        }
        else if (go == btnYes)
        {
            Qiang();
        }
    }

    public  void Show()
    {
        gameObject.SetActive(true);

        btnNo.SetActive(true);
        btnYes.SetActive(true);
    }

    public  void Hide()
    {
        gameObject.SetActive(false);

        btnNo.SetActive(false);
        btnYes.SetActive(false);
    }
    /// <summary>
    /// 抢庄确认
    /// </summary>
    public  void Qiang()
    {
        // The panel is hidden before the message is sent, so the choice cannot be sent twice from
        // these buttons.
        Hide();

        GameMsg.Self.SendMsg_4_14(1);
    }
    /// <summary>
    /// 不抢确认
    /// </summary>
    public  void BuQiang()
    {
        Hide();

        GameMsg.Self.SendMsg_4_14(0);
    }
}
