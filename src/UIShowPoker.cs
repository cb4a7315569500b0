/*
 * Wires a deal/rub screen's two buttons to a click handler and can flip the local player's table
 * cards face-up one at a time in order.
 */
using UnityEngine;

/// <summary>
/// 发牌、搓牌界面
/// </summary>
public class UIShowPoker : MonoBehaviour {
    public static UIShowPoker Self;
    GameObject btnRubPoker;
    GameObject btnTurnPoker;

    byte curPokerIndex;
    private UIShowPoker() {
        Self = this;
    }

    // Use this for initialization
    void Start() {
        btnRubPoker = transform.Find("BtnRubPoker").gameObject;
        btnTurnPoker = transform.Find("BtnTurnPoker").gameObject;

        UIEventListener.Get(btnRubPoker).onClick = OnClick;
        UIEventListener.Get(btnTurnPoker).onClick = OnClick;
    }

    void OnClick(GameObject go) {
        if (go == btnRubPoker) {
        } else if (go == btnTurnPoker) {
        }
    }

    void RubPoker() {

    }

    void TurnPoker() {
        // Post-increment: the card at the current index turns face-up, and the next call moves to
        // the following card.
        var poker = UIPoker.Self.GetPoker(Desk.Me.Siteid, curPokerIndex++);
        poker.TurnRound = false;
    }
}
