/*
 * Runs a single modal message box through static members. Start caches the buttons and labels of
 * the one scene instance, wires the clicks and hides the box, so ShowMsgBox works only after Start
 * has run. The two-callback overloads show confirm and cancel buttons with captions, and the
 * others show only a centred confirm. A click plays a sound, runs the stored callback, then hides
 * the box.
 */
using System;
using UnityEngine;

public class UIMsgBox : MonoBehaviour
{
    static UILabel lbMessage;
    static UILabel lbConfirm;
    static UILabel lbCancel;
    static GameObject btnConfirm;
    static GameObject btnCenterConfirm;
    static GameObject btnCancel;
    static GameObject self;
    /// <summary>
    /// Callbacks stay stored after a click and are replaced only by the overloads that set them.
    /// </summary>
    static Action actConfirm = null;
    static Action actCancel = null;

    void Start()
    {
        btnConfirm = transform.Find("BtnConfirm").gameObject;
        btnCenterConfirm = transform.Find("BtnCenterConfirm").gameObject;
        btnCancel = transform.Find("BtnCancel").gameObject;
        lbMessage = transform.Find("Label").GetComponent<UILabel>();
        lbConfirm = Utility.FindChild(btnConfirm, "Label").GetComponent<UILabel>();
        lbCancel = Utility.FindChild(btnCancel, "Label").GetComponent<UILabel>();
        UIEventListener.Get(btnConfirm).onClick = OnClickQuery;
        UIEventListener.Get(btnCenterConfirm).onClick = OnClickQuery;
        UIEventListener.Get(btnCancel).onClick = OnClickCancel;
        self = gameObject;
        SetActive(false);
    }

    static void SetActive(bool b)
    {
        self.SetActive(b);
    }

    public static void ShowMsgBox(string showTip, Action CancelFun, Action QueryFun)
    {
        // str1 feeds the cancel label and str2 the confirm label, with the Chinese cancel and
        // confirm words as defaults.
        ShowMsgBox(showTip, CancelFun, QueryFun, "取消", "确定");
    }

    public static void ShowMsgBox(string showTip, Action CancelFun, Action QueryFun, string str1, string str2)
    {
        // Only this overload hides a running UITip first.
        UITip.Self.Hide();
        // Text is wrapped in a fixed NGUI colour tag unless it already ends with [-], in which
        // case it is kept as styled.
        if (!showTip.EndsWith("[-]"))
        {
            showTip = "[7e5023FF]" + showTip + "[-]";
        }
        Debug.Log("MsgBox :" + showTip);
        SetActive(true);
        lbMessage.text = showTip;
        lbConfirm.text = str2;
        lbCancel.text = str1;
        btnConfirm.gameObject.SetActive(true);
        btnCenterConfirm.gameObject.SetActive(false);
        btnCancel.gameObject.SetActive(true);
        actConfirm = QueryFun;
        actCancel = CancelFun;
    }

    public static void ShowMsgBox(string showTip, Action QueryFun)
    {
        if (!showTip.EndsWith("[-]"))
        {
            showTip = "[7e5023FF]" + showTip + "[-]";
        }
        Debug.Log("MsgBox :" + showTip);
        SetActive(true);
        lbMessage.text = showTip;
        btnConfirm.gameObject.SetActive(false);
        btnCancel.gameObject.SetActive(false);
        btnCenterConfirm.gameObject.SetActive(true);
        // actCancel keeps its old value, but the cancel button is hidden, so it cannot fire.
        actConfirm = QueryFun;
    }

    public static void ShowMsgBox(string showTip)
    {
        if (!showTip.EndsWith("[-]"))
        {
            showTip = "[7e5023FF]" + showTip + "[-]";
        }
        Debug.Log("MsgBox :" + showTip);
        SetActive(true);
        lbMessage.text = showTip;
        btnConfirm.gameObject.SetActive(false);
        btnCancel.gameObject.SetActive(false);
        btnCenterConfirm.gameObject.SetActive(true);
        // Clearing the callback makes the centred button only close the box.
        actConfirm = null;
    }

    void OnClickQuery(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        if (actConfirm != null)
        {
            // The callback runs before the box hides, so a callback that opens a new message box
            // sees it closed right after by this SetActive(false).
            actConfirm();
        }
        SetActive(false);
    }

    void OnClickCancel(GameObject obj)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        if (actCancel != null)
        {
            actCancel();
        }
        SetActive(false);
    }

    public static void Hide()
    {
        SetActive(false);
    }
}
