/*
 * Panel that lets the user pick exactly three of 52 generated cards and send them with
 * GameMsg.Self.SendMsg_4_29. Start looks up the child buttons and grid and builds the cards.
 * Clicks toggle values in selectedValue, and each card object is found again by its name. Confirm
 * sends at once while the desk waits to start or is over; otherwise the send waits until
 * OnReadyState is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerTool : MonoBehaviour
{

    public static PokerTool Self;
    private PokerTool() { Self = this; }

    private GameObject btnPokerTool;
    private GameObject btnConfirm;
    private GameObject btnClear;
    public GameObject objBg;

    public GameObject poker;

	void Start ()
	{
	    Destroy(gameObject);
	    btnPokerTool = transform.Find("Btn").gameObject;
        btnConfirm = transform.Find("Bg/BtnConfirm").gameObject;
        btnClear = transform.Find("Bg/BtnClear").gameObject;
        objBg = transform.Find("Bg").gameObject;
	    gd = transform.Find("Bg/Grid").GetComponent<UIGrid>();
        UIEventListener.Get(btnPokerTool).onClick = OnClick;
        UIEventListener.Get(btnConfirm).onClick = OnClick;
        UIEventListener.Get(btnClear).onClick = OnClick;
        objBg.SetActive(false);
        Init();
	}

    /// <summary>
    /// 初始化牌桌
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < 52; i++)
        {
            GameObject pok = Instantiate(poker, gd.transform);
            pok.transform.localScale = Vector2.one;
            pok.transform.localPosition = Vector2.zero;
            Pk pk = pok.GetComponent<Pk>();
            // Each group of 13 shares a power-of-two base (32, 64, 128 or 256) plus a rank from 1
            // to 13. The lowest rank is then raised by 13, so i = 0 gives 33, which becomes 46,
            // and each group's offsets run 2 to 14.
            pk.RealVal = (int) Mathf.Pow(2, 5 + i/13) + i%13 + 1;
            if (pk.RealVal == 33 || pk.RealVal == 65 || pk.RealVal == 129 || pk.RealVal == 257)
                pk.RealVal += 13;
            pk.TurnRound = false;
            // The name carries the value so that OnClickPoker and Clear can read it back and find
            // the card.
            pok.name = pk.RealVal.ToString();
            UIEventListener.Get(pok).onClick = OnClickPoker;
        }
        gd.Reposition();
    }
    private UIGrid gd;

    /// <summary>
    /// 清除所选牌
    /// </summary>
    private void Clear()
    {
        // Each selected card gets MoveAlpha from 100 back to 255 before the list is emptied.
        foreach (int val in selectedValue)
        {
            Pk pk = gd.transform.Find(val.ToString()).GetComponent<Pk>();
            pk.MoveAlpha(100, 255, 0.01f);
        }
        selectedValue.Clear();
    }

    private void OnClick(GameObject go)
    {
        if (go == btnPokerTool)
        {
            objBg.SetActive(!objBg.activeSelf);
        }
        else if (go == btnConfirm)
        {
            // With three cards chosen, the request goes out immediately only in the game-over or
            // wait-start states; in any other state isConfirm holds it for OnReadyState. The panel
            // closes in every Confirm case.
            if (selectedValue.Count == 3)
            {
                if (Desk.DeskState == DeskState.D_STATE_GAMEOVER ||
                Desk.DeskState == DeskState.D_STATE_WAIT_START)
                {
                    GameMsg.Self.SendMsg_4_29(selectedValue);
                }
                else
                {
                    UITip.Self.ShowTip("配牌下局生效", 3f, false);
                    isConfirm = true;
                }
            }
            else
                UITip.Self.ShowTip("所选牌少于3张,配牌失败", 3f, false);
            objBg.SetActive(false);
        }
        else if (go == btnClear)
        {
            Clear();
        }
    }

    List<int> selectedValue = new List<int>();

    private void OnClickPoker(GameObject go)
    {
        int val = int.Parse(go.name);
        if (IsSelected(val))
        {
            selectedValue.Remove(val);
            go.GetComponent<Pk>().MoveAlpha(100, 255, 0.1f);
        }
        else
        {
            // A fourth card is ignored, so the selection never exceeds three.
            if (selectedValue.Count == 3)
                return;
            selectedValue.Add(val);
            go.GetComponent<Pk>().MoveAlpha(255, 100, 0.1f);
        }
    }

    private bool IsSelected(int value)
    {
        return selectedValue.Contains(value);
    }

    private bool IsSelected(string _value)
    {
        int value = int.Parse(_value);
        return selectedValue.Contains(value);
    }

    private bool isConfirm = false;

    public void OnReadyState()
    {
        Debug.Log("OnReadyState");
        // Sends the held selection once and clears the flag, but selectedValue is kept.
        if (isConfirm && selectedValue.Count == 3)
        {
            GameMsg.Self.SendMsg_4_29(selectedValue);
            isConfirm = false;
        }
    }
}
