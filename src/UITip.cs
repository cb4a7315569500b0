/*
 * Shows a short-lived text banner that hides itself after a delay or when tapped. ShowTip picks a
 * hall or in-game background, the latter tinted by GameConfig, and ChatTip uses a chat background.
 * Both size the background to the text and restart the hide timer.
 */
using UnityEngine;

public class UITip : MonoBehaviour
{
    public static UITip Self = null;
    UILabel lbText;
    UISprite spBg;

    void Start()
    {
        // Only the first instance registers as Self and gets its references; later copies are left
        // as they are.
        if (Self == null)
        {
            Self = this;
            spBg = transform.Find("Bg").GetComponent<UISprite>();
            lbText = transform.Find("Label").GetComponent<UILabel>();
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 轮播
    /// </summary>
    /// <param name="desc"></param>
    /// <param name="showTime"></param>
    /// <param name="isHall"></param>
    public void ShowTip(string desc, float showTime = 3f, bool isHall = false)
    {
        if (isHall)
        {
            spBg.spriteName = "bg_gongao";
        }
        else
        {
            spBg.spriteName = "bg_time";
            //修改tip底图颜色
            if (GameConfig.zmIndex == 1)
            {
                spBg.color = GameConfig.color1;
            }
            else
            {
                spBg.color = GameConfig.color2;
            }
        }
        Debug.Log("ShowTip " + desc);
        gameObject.SetActive(true);
        lbText.text = desc;
        // The background width follows the text width plus 150 pixels of padding.
        spBg.width = lbText.width + 150;
        // Cancelling first restarts the timer, so a new tip gets its full showTime.
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }
    /// <summary>
    /// 聊天
    /// </summary>
    /// <param name="desc"></param>
    /// <param name="showTime"></param>
    public void ChatTip(string desc, float showTime = 3f)
    {
        spBg.spriteName = "bg_chat";
        Debug.Log("ShowTip " + desc);
        gameObject.SetActive(true);
        lbText.text = desc;
        spBg.width = lbText.width + 150;
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }
    public void Hide()
    {
        CancelInvoke("Hide");
        // Panel alpha is reset to 1 so the next show starts fully opaque.
        transform.GetComponent<UIPanel>().alpha = 1;
        gameObject.SetActive(false);
    }

    void OnClick()
    {
        Hide();
    }
}
