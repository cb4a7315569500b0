/*
 * Shows a row of up to five grab-banker buttons, each tied to a bid rate set by SetRate. A click
 * finds the button's index, hides the panel and sends that rate with SendMsg_4_14. After each
 * SetRate, Update keeps repositioning the grid for five seconds so that the newly enabled buttons
 * are laid out.
 */
using UnityEngine;

public class UIGetBanker2 : MonoBehaviour
{
    public static UIGetBanker2 Self;

    GameObject[] btnQiang = new GameObject[5];
    UILabel[] lbRate = new UILabel[5];
    byte[] rate = new byte[5];

    UIGrid gd;
    /// <summary>
    /// Seconds left in the repositioning window; Update counts it down only while the panel is
    /// active.
    /// </summary>
    float fReposition;

    /// <summary>
    /// Self is assigned in the constructor, so it is already set before Start runs.
    /// </summary>
    UIGetBanker2()
    {
        Self = this;
    }
    void Start()
    {
        for (int i = 0; i < btnQiang.Length;i++)
        {
            btnQiang[i] = transform.Find("BtnQiang" + i).gameObject;
            lbRate[i] = btnQiang[i].transform.Find("Label").GetComponent<UILabel>();

            UIEventListener.Get(btnQiang[i]).onClick = OnClick;
        }

        gd = GetComponent<UIGrid>();

        Hide();
    }

    void Update()
    {
        if (fReposition > 0)
        {
            fReposition -= Time.deltaTime;
            gd.Reposition();
        }
    }
    void OnClick(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);

        for (byte i = 0; i < btnQiang.Length;i++)
        {
            if(btnQiang[i] == go)
            {
                Qiang(i);
                return;
            }
        }

    }
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);


        // Every button is disabled so that the next SetRate shows only the buttons it fills.
        for (int i = 0; i < btnQiang.Length; i++)
        {
            btnQiang[i].SetActive(false);
        }
    }
    /// <summary>
    /// 抢庄确认
    /// </summary>
    public void Qiang(byte index)
    {
        Hide();

        // index is the button position, and rate[index] is the value stored for it by SetRate.
        GameMsg.Self.SendMsg_4_14(rate[index]);
    }

    /// <summary>
    /// Only the first rates.Length buttons are enabled, so rates may hold at most 5 entries. A rate of 0 is
    /// labeled as a refusal.
    /// </summary>
    public void SetRate(byte[] rates)
    {
        // For example, rates {0, 1, 2} label the buttons "不抢", "1倍" and "2倍", enable buttons 0 to
        // 2, and leave 3 and 4 hidden from the last Hide.
        for (int i = 0; i < rates.Length; i++)
        {
            rate[i] = rates[i];
            lbRate[i].text = rate[i] + "倍";
            if(rate[i] == 0)
            {
                lbRate[i].text = "不抢";
            }
            btnQiang[i].SetActive(true);
        }

        // Starts the five-second window in which Update repositions the grid on every frame.
        fReposition = 5;
    }
}
