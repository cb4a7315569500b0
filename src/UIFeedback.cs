/*
 * Shows a panel that displays contact values from GameConfig and has one close button. Start finds
 * the close button and three labels by child path, binds the click handler, fills the labels and
 * hides the panel. Show reactivates the panel and calls UIHall.Self.ReqContact. UpdateContact can
 * be called again at any time to refill the labels.
 */
using UnityEngine;


public class UIFeedback : MonoBehaviour
{
    /// <summary>
    /// Assigned by the constructor, so it refers to the most recently constructed instance.
    /// </summary>
    public static UIFeedback Self;

    #region Contact Params

    // 控件
    private GameObject closeGo;
    private UILabel QQLabel;
    private UILabel QQGroupLabel;
    private UILabel WEIXINLabel;

    #endregion
    private UIFeedback() { Self = this; }
    bool isInit;
    public void Start()
    {
        // Start is public, so this guard stops a direct call from repeating the child lookups and
        // binding the handler again.
        if(!isInit)
        {
            isInit = true;
            closeGo = transform.Find("BtnClose").gameObject;
            QQLabel = transform.Find("Right/FrameWithoutPhone/LabelQQ/Label").GetComponent<UILabel>();
            QQGroupLabel = transform.Find("Right/FrameWithoutPhone/LabelQQGroup/Label").GetComponent<UILabel>();
            WEIXINLabel = transform.Find("Right/FrameWithoutPhone/LabelWechat/Label").GetComponent<UILabel>();
            UIEventListener.Get(closeGo).onClick = OnClick;
            UpdateContact();
            Hide();
        }
    }
    public void UpdateContact ()
    {
        // The labels stay null until Start has run, so an earlier call changes nothing. Only
        // QQLabel is checked, so the three labels are assumed to be found together.
        if(QQLabel)
        {
            QQLabel.text = GameConfig.QQ;
            QQGroupLabel.text = GameConfig.QQ_GROUP;
            WEIXINLabel.text = GameConfig.WEIXIN;
        }
    }
    public void Show ()
    {
        transform.gameObject.SetActive(true);
        UIHall.Self.ReqContact();
    }
    public void Hide()
    {
        StopAllCoroutines();
        transform.gameObject.SetActive(false);
    }

    void OnInputContactChanged ( )
    {

    }
    void OnInputQuestionChanged ()
    {
    }

    /// <summary>
    /// 响应点击
    /// </summary>
    void OnClick (GameObject go)
    {
        if(go == closeGo)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            Hide();
        }
    }

    /// <summary>
    /// 提交反馈
    /// </summary>
    void SubmitFeedback ()
    {
    }

    /// <summary>
    /// 使输入框失去焦点
    /// </summary>
    /// <param name="input"></param>
    void SetLostFocus (UIInput input)
    {
        input.isSelected = false;
        input.label.color = new Color32(182, 137, 93, 255);
    }
}
