/*
 * Wires a menu button and the three buttons inside its panel to one click handler. The handler
 * plays the click sound. The menu button opens or closes the panel; any other button closes it and
 * then sends the leave or dismiss message or opens the settings screen. The public static Self
 * gives access to the methods that turn leave and dismiss input on or off through their colliders
 * and that show or hide the menu button.
 */
using UnityEngine;

/// <summary>
/// 游戏内菜单: leave the room, ask to dismiss it, settings.
/// </summary>
public class UIMenu : MonoBehaviour
{
    public static UIMenu Self;

    GameObject btnMenu;
    GameObject objMenu;
    GameObject btnLeave;
    GameObject btnDismiss;
    GameObject btnSet;

    UIMenu()
    {
        // Each construction overwrites Self, so it holds the most recently constructed UIMenu.
        Self = this;
    }

    void Awake()
    {
        // Each of these paths must exist under this object: a missing child makes Find return
        // null, and the .gameObject access then throws.
        btnMenu = transform.Find("BtnMenu").gameObject;
        objMenu = transform.Find("Menu").gameObject;
        btnLeave = transform.Find("Menu/BtnLeave").gameObject;
        btnDismiss = transform.Find("Menu/BtnDismiss").gameObject;
        btnSet = transform.Find("Menu/BtnSet").gameObject;
        UIEventListener.Get(btnMenu).onClick = OnClick;
        UIEventListener.Get(btnLeave).onClick = OnClick;
        UIEventListener.Get(btnDismiss).onClick = OnClick;
        UIEventListener.Get(btnSet).onClick = OnClick;
        // The panel starts hidden; only BtnMenu opens it.
        objMenu.SetActive(false);
    }

    void OnClick(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        if (go == btnMenu)
        {
            objMenu.SetActive(!objMenu.activeSelf);
            return;
        }
        // Every button except BtnMenu closes the panel first, so it is already gone when the leave
        // or dismiss message is sent or the settings screen opens.
        objMenu.SetActive(false);
        if (go == btnLeave)
        {
            MessageLogic.SendMsg_2_108();
        }
        else if (go == btnDismiss)
        {
            MessageLogic.SendMsg_3_72();
        }
        else if (go == btnSet)
        {
            UIGameSet.Self.Show();
        }
    }

    /// <summary>
    /// 离开按钮是否可点 (its collider, as UIStart does for its start button)
    /// </summary>
    public void SetLeaveClickable(bool isClickable)
    {
        btnLeave.GetComponent<BoxCollider>().enabled = isClickable;
    }

    public void SetDismissClickable(bool isClickable)
    {
        btnDismiss.GetComponent<BoxCollider>().enabled = isClickable;
    }

    public void ShowMenuButton()
    {
        btnMenu.SetActive(true);
    }

    /// <summary>
    /// 回放时隐藏菜单
    /// </summary>
    public void HideMenuButton()
    {
        btnMenu.SetActive(false);
        // The open panel is hidden too, so it cannot stay on screen without its button.
        objMenu.SetActive(false);
    }
}
