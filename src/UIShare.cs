/*
 * Share panel whose two buttons play a click sound and ask GameBridge to share to WeChat friends
 * or WeChat Moments, while clicking the mask hides it. Start wires the buttons and hides the
 * panel.
 */
using UnityEngine;

public class UIShare : MonoBehaviour
{
    public static UIShare Self = null;
    bool isInit = false;
    private UIShare() { Self = this; }
    public void Start()
    {
        // isInit limits the wiring and the initial Hide to one run, so Unity's later call to Start
        // does not hide a panel Show already opened.
        if (!isInit)
        {
            isInit = true;
            //启用按钮实现
            GameObject wechatFriendsGo = transform.Find("WeChatFriends").gameObject;
            GameObject wechatMomentGo = transform.Find("WeChatMoments").gameObject;
            GameObject maskGo = transform.Find("Mask").gameObject;
            UIEventListener.Get(wechatFriendsGo).onClick = ShareWechatOnClick;
            UIEventListener.Get(wechatMomentGo).onClick = ShareMomentOnClick;
            UIEventListener.Get(maskGo).onClick = HideOnClick;

            Hide();
        }
    }

    public void Show()
    {
        // Start runs first, so its hiding cannot undo a Show made before the panel started.
        Start();
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    void ShareWechatOnClick(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        GameBridge.Instance.ShareToWeChatFriends();
    }

    void ShareMomentOnClick(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        GameBridge.Instance.ShareToWeChatMoments();
    }

    void HideOnClick(GameObject go)
    {
        Hide();
    }
}
