/*
 * Runs the card-rubbing overlay for three cards by swapping in its own copies of seat 0's table
 * cards. Show hides the table cards and raises the local cards to their top slots. Rub then
 * carries a large card image to the rub position and hands its suit and rank to the RubPoker
 * component `rp`. When rubbing finishes, RubOneFinish shows the big card face-up and, one second
 * later, OnClickNext. That starts BackFromRub and RubEnd, which return the cards to the bottom
 * slots and hand over to UICommitPoker, and it also schedules RubNextPoker. curRubIndex and
 * setValueIndex are shared between these steps, and Clear resets them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRubPoker : MonoBehaviour {
    /// <summary>
    /// Holds the most recently constructed instance so other screens can reach it through
    /// UIRubPoker.Self.
    /// </summary>
    public static UIRubPoker Self;
    public Transform tfRubPosition;
    Transform tfRubedPosition;
    GameObject btnTurnOne;
    GameObject btnNextOne;
    GameObject btnClose;

    UILabel lbNextOne;
    PkBig pkbig;

    Pk[] pokers = new Pk[3];

    Transform[] tfPokerTopPosition = new Transform[3];
    Transform[] tfPokerBottomPosition = new Transform[3];

    List<int> myPokerValue = new List<int>();

    /// <summary>
    /// Duration used for every tween and scheduled delay here; the shown code never assigns it.
    /// </summary>
    float fAnimateTime;

    /// <summary>
    /// Scale given to the big card at a top slot before it tweens up to the rub position's scale,
    /// so it starts the size of a small card.
    /// </summary>
    Vector3 vTopBigPokerScale = new Vector3(0.4325924f, 0.3840352f, 0.3531365f);

    /// <summary>
    /// Next card slot that SetValue fills; it moves forward across calls and Clear sets it back to
    /// 0.
    /// </summary>
    int setValueIndex;

    /// <summary>
    /// Card currently being rubbed; 0xff means no rub has begun, which BackFromRub and OnClickClose
    /// depend on.
    /// </summary>
    byte curRubIndex = 0xff;

    private UIRubPoker(){
        Self = this;
    }

    // Use this for initialization
    void Start () {
        // SetValue may already have run Start; the engine's own call then does nothing.
        if(pokers[0] != null) {
            return;
        }
        btnTurnOne = transform.Find("BtnTurnOne").gameObject;
        btnNextOne = transform.Find("BtnNextOne").gameObject;
        lbNextOne = btnNextOne.FindChild("Label").GetComponent<UILabel>();
        btnClose = transform.Find("BtnClose/BtnClose").gameObject;

        //poker
        for(int i = 0; i < tfPokerTopPosition.Length; i++) {
            // Each card, top slot and bottom slot is found by the suffix 0, 1 or 2 under its
            // parent, so the scene must contain these three children.
            pokers[i] = transform.Find("Pokers/Poker" + i).GetComponent<Pk>();
            tfPokerTopPosition[i] = transform.Find("TopPosition/Pos" + i);
            tfPokerBottomPosition[i] = transform.Find("BottomPosition/Pos" + i);
        }
        tfRubPosition = transform.Find("RubPosition");
        // Scales the rub position to the current screen ratio, e.g. standardRatio 1.0 and curRatio
        // 1.25 give 0.8, so a y of 100 becomes 80; the two-argument Vector3 also sets z to 0.
        float ratio = UIBg.Self.standardRatio / UIBg.Self.curRatio;
        tfRubPosition.localScale *= ratio;
        tfRubPosition.localPosition = new Vector3(tfRubPosition.localPosition.x, tfRubPosition.localPosition.y * ratio);
        tfRubedPosition = transform.Find("RubedPosition");
        pkbig = transform.Find("PokerBig").GetComponent<PkBig>();

        UIEventListener.Get(btnTurnOne).onClick = OnClickTurn;
        UIEventListener.Get(btnNextOne).onClick = OnClickNext;
        UIEventListener.Get(btnClose).onClick = OnClickClose;
        
        btnNextOne.SetActive(false);
        pkbig.gameObject.SetActive(false);

        // Deactivates the overlay shortly after setup, so it stays hidden until Show.
        Invoke("Hide3", 0.1f);
    }

    public void Show() {
        // Seat 0's table cards are hidden while the overlay's own copies are shown in their place.
        var list = UIPoker.Self.GetAllPoker(0);
        for(int i = 0; i < list.Count; i++) {
            list[i].Visible = false;
        }
        gameObject.SetActive(true);
        btnClose.SetActive(true);
        StartRub();
    }

    public void Hide() {
        if(!UIPoker.Self) {
            gameObject.SetActive(false);
            return;
        }
        // Reveals the table cards again face-down; OnClickClose turns some of them face-up after
        // calling Clear instead.
        var list = UIPoker.Self.GetAllPoker(0);
        for(int i = 0; i < list.Count; i++) {
            list[i].Visible = true;
            list[i].TurnRound = false;
        }
        Clear();
        gameObject.SetActive(false);
    }

    public void Hide2() {
        Clear();
        gameObject.SetActive(false);
    }

    void Hide3() {
        gameObject.SetActive(false);
    }

    public void Clear() {
        // Start has not run yet, so there is nothing to reset.
        if(pokers[0] == null) {
            return;
        }

        setValueIndex = 0;
        for(int i = 0; i < pokers.Length; i++) {
            pokers[i].Visible = true;
            // Cards dealt open (index below openNumWhileSendPoker) stay face-up, and the rest go
            // back face-down.
            pokers[i].TurnRound = i >= UIGlobal.openNumWhileSendPoker;
            pokers[i].transform.localPosition = tfPokerBottomPosition[i].localPosition;
            pokers[i].transform.localRotation = tfPokerBottomPosition[i].localRotation;
            pokers[i].transform.localScale = tfPokerBottomPosition[i].localScale;
        }
        pkbig.transform.localPosition = Vector2.zero;
        pkbig.transform.localEulerAngles = Vector2.zero;
        pkbig.transform.localScale = Vector2.one;
        pkbig.TurnRound = true;
        pkbig.gameObject.SetActive(false);
        btnNextOne.SetActive(false);
        // Cancels any pending ActionLater callback, such as the delayed RubOneFinish or
        // RubNextPoker, so it cannot fire on a cleared overlay.
        MessageLogic.CancelActionLater();
        rp.Hide();
    }

    public void OnTimeout() {
        Hide2();
    }

    public void SetValue(List<int> values) {
        if(pokers[0] == null) {
            // Start may not have run yet if values arrive before the overlay was first enabled;
            // calling it here finds the cards first.
            Start();
        }

        // Values are appended from setValueIndex onward, e.g. with openNumWhileSendPoker 2,
        // SetValue([a,b]) fills cards 0 and 1 face-up, then SetValue([c]) fills card 2 and leaves
        // its face as Clear set it.
        for(int i = 0; i < values.Count; i++) {
            Debug.Log("setValueIndex:" + setValueIndex + " i:" + i);
            pokers[setValueIndex].RealVal = values[i];
            if(setValueIndex < UIGlobal.openNumWhileSendPoker) {
                pokers[setValueIndex].TurnRound = false;

            }
            setValueIndex++;
        }
    }

    void OnClickTurn(GameObject go) {
        RubOneFinish();
    }

    void StartRub() {
        for(int i = 0; i < pokers.Length; i++) {
            pokers[i].transform.localPosition = tfPokerTopPosition[i].localPosition;
            print(tfPokerTopPosition[i].localPosition);
        }

        //翻牌
        MessageLogic.ActionLater(fAnimateTime, delegate {
            // Rubbing starts at the first card not dealt open, so open cards are never rubbed.
            StartCoroutine(Rub((byte)UIGlobal.openNumWhileSendPoker));
        });
        
    }

    void OnClickNext(GameObject go) {
        btnNextOne.SetActive(false);
        StartCoroutine(BackFromRub());
        MessageLogic.ActionLater(fAnimateTime, RubNextPoker);
    }

    void OnClickClose(GameObject go) {
        //cancel Rub
        Clear();
        gameObject.SetActive(false);
        var list = UIPoker.Self.GetAllPoker(0);
        for (int i = 0; i < list.Count; i++) {
            list[i].Visible = true;
            // Cards before the one being rubbed were already revealed and stay face-up; if no rub
            // began, curRubIndex is 0xff and every card turns face-up.
            if (i < curRubIndex)
            {
                list[i].TurnRound = false;
            }
        }
        curRubIndex = 0;
        BtnRubPoker.Self.Show();
    }

    IEnumerator Rub(byte index) {
        Debug.Log("Rub index:" + index);
        // Stops past the last card.
        if(index >= pokers.Length) {
            yield break;
        }
        curRubIndex = index;

        pkbig.gameObject.SetActive(true);
        // The big card starts exactly over the small card's top slot so the tween looks like the
        // small card lifting into place.
        pkbig.transform.localPosition = tfPokerTopPosition[index].localPosition;
        pkbig.transform.localRotation = tfPokerTopPosition[index].localRotation;
        pkbig.transform.localScale = vTopBigPokerScale;
        iTween.moveTo(pkbig.gameObject, fAnimateTime, 0, tfRubPosition.localPosition);
        iTween.rotateTo(pkbig.gameObject, fAnimateTime, 0, tfRubPosition.localEulerAngles);
        iTween.scaleTo(pkbig.gameObject, fAnimateTime, 0, tfRubPosition.localScale);

        pkbig.SetPoker(pokers[index].Paival, pokers[index].Huase);
        // The small card is hidden while its big version is on screen; BackFromRub shows it again.
        pokers[index].gameObject.SetActive(false);
        
        // After one short frame-length wait, the big card is replaced by the RubPoker view, which
        // calls RubOneFinish when its rub completes.
        yield return new WaitForSeconds(0.01f);
        pkbig.gameObject.SetActive(false);
        rp.transform.parent.gameObject.SetActive(true);
        rp.ReadyToRub(pokers[index].Huase, pokers[index].Paival, delegate {
            RubOneFinish();
        });
    }

    //从搓牌状态回来
    IEnumerator BackFromRub() {
        Debug.Log("BackFromRub curRubIndex:" + curRubIndex);
        // OnClickNext can run before any Rub has set an index, and then there is no card to bring
        // back.
        if(curRubIndex == 0xff) {
            yield break;
        }

        if(curRubIndex == 4) {
            btnClose.SetActive(false);
        }
        pokers[curRubIndex].gameObject.SetActive(true);
        // The revealed card reappears 400 units above its top slot, face-up, before RubEnd tweens
        // every card down.
        pokers[curRubIndex].transform.localPosition = tfPokerTopPosition[curRubIndex].localPosition + new Vector3(0, 400f);
        pokers[curRubIndex].TurnRound = false;
        
        StartCoroutine(RubEnd());
    }

    /// <summary>
    /// 搓牌结束对牌的处理
    /// </summary>
    /// <returns></returns>
    IEnumerator RubEnd() {
        // curRubIndex is reset to 0 here, so OnClickClose and RubNextPoker read 0 from this point.
        curRubIndex = 0;
        for(int i = 0; i < pokers.Length; i++) {
            iTween.moveTo(pokers[i].gameObject, fAnimateTime, 0, tfPokerBottomPosition[i].localPosition);
        }
        yield return new WaitForSeconds(fAnimateTime);
        Hide();
        UICommitPoker.Self.Show();
    }

    IEnumerator CancelRub() {
        //先复位
        print(curRubIndex);
        // Reverses Rub's tween by flying the big card back to the current card's top slot and
        // small-card scale before the small cards drop to the bottom.
        iTween.moveTo(pkbig.gameObject, fAnimateTime, 0, tfPokerTopPosition[curRubIndex].localPosition);
        iTween.rotateTo(pkbig.gameObject, fAnimateTime, 0, tfPokerTopPosition[curRubIndex].localEulerAngles);
        iTween.scaleTo(pkbig.gameObject, fAnimateTime, 0, vTopBigPokerScale);
        yield return new WaitForSeconds(fAnimateTime);
        pokers[curRubIndex].gameObject.SetActive(true);
        for(int i = 0; i < pokers.Length; i++) {
            iTween.moveTo(pokers[i].gameObject, fAnimateTime, 0, tfPokerBottomPosition[i].localPosition);
        }
        yield return new WaitForSeconds(fAnimateTime);
        Clear();
        gameObject.SetActive(false);
        var realPokers = UIPoker.Self.GetAllPoker(0);
        for(int i = 0; i < realPokers.Count; i++) {
            realPokers[i].Visible = true;
        }
    }

    public void RubOneFinish() {
        // Shows the finished card face-up on the big card, hides the rub view, then advances as if
        // Next were pressed one second later; the Turn button uses this to skip rubbing.
        pkbig.gameObject.SetActive(true);
        rp.transform.parent.gameObject.SetActive(false);
        pkbig.TurnRound = false;
        pkbig.SetCornerAlpha(true);
        MessageLogic.ActionLater(1, delegate {
            OnClickNext(btnNextOne);
        });
    }
    void RubNextPoker()
    {
        // Pre-increments, so the next Rub gets the index after the current one, and Rub stops once
        // it passes the last card.
        StartCoroutine(Rub(++curRubIndex));
    }

    public RubPoker rp;
    public Material material;
}
