/*
 * Handles a drag-to-reveal screen for three large cards stacked over each other. Each is revealed
 * by dragging the cards above it until its corner collider is clear of the faces of lower-indexed
 * cards. Update follows a single touch while a drag is active and moves the dragged card by half
 * the finger's motion. CheckIfRubOut keeps a sticky per-card revealed flag. When all three are
 * out, EndRub fans the cards, slides them away and calls Hide, which writes the table cards
 * face-up. For the KanPai banker type with isUseRub1 set, which Start turns on, every public entry
 * point hands off to UIRubPoker instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 搓牌一次性多张搓，搓完再确认 纯手搓没有横竖，正玩有横竖
/// </summary>
public class UIRubPoker2 : MonoBehaviour {
    private const byte pokerNum = 3;//一次性搓三张

    public static UIRubPoker2 Self;

    Transform tfBeginPos;

    /// <summary>
    /// Card roots that get moved; pkPoker, colliderCorner and colliderFace hold the card image and
    /// colliders under the root with the same index.
    /// </summary>
    Transform[] tfPoker = new Transform[pokerNum];
    Transform[] tfWaitPos = new Transform[pokerNum];
    Transform[] tfEndPos = new Transform[pokerNum];

    PkBig[] pkPoker = new PkBig[pokerNum];

    Collider2D[] colliderCorner = new Collider2D[pokerNum];
    Collider2D[] colliderFace = new Collider2D[pokerNum];

    GameObject objDragingPoker;
    Vector2 vDragStartPos;

    GameObject btnClose;

    Vector3 vRotateOffset = new Vector3(0, 0, -6f);
    Vector3 vBottomPos = new Vector3(-208f, -1300f);

    /// <summary>
    /// Highest card index counted as revealed; drives how many cards SetEndPos fans into end
    /// positions.
    /// </summary>
    int indexRub;
    bool clickable;
    bool isDragStart;
    /// <summary>
    /// Sticky per-card revealed flags: once true, a card is not rechecked until Clear.
    /// </summary>
    bool[] bRubOut = new bool[pokerNum];

    public bool isUseRub1;//使用牌值不在服务器的来处理 比如扎金花牌值让客户端显示之类的

    /// <summary>
    /// Next card SetValue fills; it moves forward across calls and Clear resets it.
    /// </summary>
    byte indexSetValue;

    private UIRubPoker2() {
        Self = this;
    }

    // Use this for initialization
    void Start() {
        isUseRub1 = true;
        btnClose = transform.Find("BtnClose/BtnClose").gameObject;

        UIEventListener.Get(btnClose).onClick = OnClose;

        for(int i = 0;i < pokerNum;i++) {
            tfPoker[i] = transform.Find("Pokers/PokerBig" + i);
            pkPoker[i] = tfPoker[i].Find("PokerBig").GetComponent<PkBig>();
            colliderCorner[i] = tfPoker[i].Find("ColliderBox").GetComponent<BoxCollider2D>();
            colliderFace[i] = tfPoker[i].Find("PokerBig/face").GetComponent<BoxCollider2D>();
            tfWaitPos[i] = transform.Find("Pokers/WaitPos/PokerBig" + i);
            tfEndPos[i] = transform.Find("Pokers/EndPos/PokerBig" + i);

            UIEventListener.Get(pkPoker[i].gameObject).onDragStart = OnDragStart;
            UIEventListener.Get(pkPoker[i].gameObject).onDragEnd = OnDragEnd;
        }
        tfBeginPos = transform.Find("Pokers/BeginPos");
        // Snaps the cards to the begin position with no tween time, so they start off-screen at
        // vBottomPos before Hide runs.
        SetBottomPos(0);
        Hide();
    }

    public void Show() {
        if(Desk.brankerType == BrankerType.KanPai && isUseRub1) {
            UIRubPoker.Self.Show();
            return;
        }
        gameObject.SetActive(true);
        btnClose.SetActive(true);
        // Passing index 5 starts in the fanned layout for KanPai; this is reached only when
        // isUseRub1 is off, because the check above hands off otherwise.
        var pokerIndex = (byte)(Desk.brankerType == BrankerType.KanPai ? 5 : 0);
        StartCoroutine(StartRub(pokerIndex));
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide() {
        if(Desk.brankerType == BrankerType.KanPai && isUseRub1) {
            UIRubPoker.Self.Hide();
            return;
        }
        //赋值牌值
        if(!UIPoker.Self) {
            gameObject.SetActive(false);
            return;
        }
        var list = UIPoker.Self.GetAllPoker(0);
        for (int i = 0; i < list.Count; i++) {
            // A table card with no value means the values never arrived, so the socket is closed
            // to force a reconnect and the cards are left hidden.
            if(list[i].RealVal <= 0) {
                for (int j = 0; j < list.Count; j++)
                {
                    Debug.LogError("j:" + j + "牌值:" + list[j]);
                }
                Debug.LogError("牌值为:" + list[i].RealVal + ", 发生异常,强制重连");
                MessageLogic.CloseSocket();
                return;
            }
            list[i].Visible = true;
            list[i].TurnRound = false;
        }
        UIPoker.Self.RubPokerAnimation(false, false);
        // Deactivating triggers OnDisable, which already runs Clear; the explicit call after it
        // only repeats the reset.
        gameObject.SetActive(false);
        Clear();
    }

    //隐藏但不做赋值牌值操作
    public void Hide2() {
        if(Desk.brankerType == BrankerType.KanPai && isUseRub1) {
            UIRubPoker.Self.Hide2();
            return;
        }
        gameObject.SetActive(false);
        Clear();
    }

    private void OnDisable() {
        Clear();
    }

    /// <summary>
    /// 清理搓牌状态
    /// </summary>
    public void Clear() {
        if(Desk.brankerType == BrankerType.KanPai && isUseRub1) {
            UIRubPoker.Self.Clear();
            return;
        }
        // Stops running tweens' coroutines such as StartRub or EndRub so a reset overlay cannot
        // continue an old sequence.
        StopAllCoroutines();
        indexRub = 0;
        indexSetValue = 0;
        isDragStart = false;
        vDragStartPos = Vector2.zero;
        for(int i = 0; i < bRubOut.Length; i++) {
            bRubOut[i] = false;
        }
    }

    public void OnTimeout() {
        if(Desk.brankerType == BrankerType.KanPai && isUseRub1) {
            UIRubPoker.Self.OnTimeout();
            return;
        }
        gameObject.SetActive(false);
        Clear();
    }

    void OnDragStart(GameObject go) {
        isDragStart = true;
        vDragStartPos = Input.mousePosition.ToV2();

        objDragingPoker = go;
    }

    void Update() {
        if(!isDragStart) {
            return;
        }
        // Only single-touch movement drags; each moved frame measures from the last sampled
        // position, then resamples it, so v is the per-frame delta.
        if(Input.touchCount == 1) {
            if(Input.GetTouch(0).phase == TouchPhase.Moved) {
                Vector2 v = Input.GetTouch(0).position - vDragStartPos;
                vDragStartPos = (Vector2)Input.mousePosition;
                OnDrag(objDragingPoker, v);
            }
        }
        // Revealed flags are updated every frame while dragging, not just at drag end.
        CheckIfRubOut();
    }

    void OnDrag(GameObject go, Vector2 v) {
        if(go == null) {
            // Moves the card's root (the PkBig's parent) by half the finger delta, e.g. a delta of
            // (40, -20) moves it (20, -10); with no dragged object the current rub card moves.
            tfPoker[indexRub].localPosition += new Vector3(v.x / 2, v.y / 2);
        } else {
            go.transform.parent.localPosition += new Vector3(v.x / 2, v.y / 2);
        }
    }

    void OnDragEnd(GameObject go) {
        objDragingPoker = null;
        isDragStart = false;
        // The count of revealed cards becomes the new rub index; with all three out the index is
        // held at the last card and the end sequence starts.
        indexRub = CheckIfRubOut();
        if(indexRub >= pokerNum) {
            indexRub = pokerNum - 1;
            StartCoroutine(EndRub());
        }
    }

    /// <summary>
    /// 0xff acts as "all cards"; any other value tweens just that card back to its wait slot.
    /// </summary>
    void SetWaitPos(float time, byte pokerIndex = 0xff) {
        if(pokerIndex == 0xff) {
            for(int i = 0; i < pokerNum; i++) {
                iTween.moveTo(tfPoker[i].gameObject, time, 0, tfWaitPos[i].localPosition);
                iTween.rotateTo(tfPoker[i].gameObject, time, 0, tfWaitPos[i].localEulerAngles);
            }
        } else {
            iTween.moveTo(tfPoker[pokerIndex].gameObject, time, 0, tfWaitPos[pokerIndex].localPosition);
            iTween.rotateTo(tfPoker[pokerIndex].gameObject, time, 0, tfWaitPos[pokerIndex].localEulerAngles);
        }
    }

    /// <summary>
    /// 0x7fffffff means "keep the current indexRub"; other values replace it first.
    /// </summary>
    void SetEndPos(float time, int pokerIndex = 0x7fffffff) {
        if(pokerIndex != 0x7fffffff) {
            if(pokerIndex > 4) {
                pokerIndex = 4;
            }
            indexRub = pokerIndex;
        }
        int i = 0;
        for(i = 0; i < indexRub + 1; i++) {
            iTween.moveTo(tfPoker[i].gameObject, time, 0, tfEndPos[i].localPosition);
            // Cards up to indexRub fan out by -6 degrees of z per step from the top card, e.g.
            // indexRub 2 gives card 0 an extra -12, card 1 -6 and card 2 none.
            var rotate = tfWaitPos[i].localEulerAngles + vRotateOffset * (indexRub - i);
            iTween.rotateTo(tfPoker[i].gameObject, time, 0, rotate);
        }
        for(; i < pokerNum; i++) {
            iTween.moveTo(tfPoker[i].gameObject, time, 0, tfWaitPos[i].localPosition);
            var rotate = tfWaitPos[i].localEulerAngles;
            iTween.rotateTo(tfPoker[i].gameObject, time, 0, rotate);
        }
    }

    void SetBeginPos(float time, bool isBegin) {
        for(int i = 0; i < pokerNum; i++) {
            if(isBegin) {
                // When starting, cards first snap to the off-screen bottom and face straight, then
                // rise to the begin position.
                tfPoker[i].localPosition = vBottomPos;
                tfPoker[i].localEulerAngles = Vector3.zero;
            }
            iTween.moveTo(tfPoker[i].gameObject, time, 0, tfBeginPos.localPosition);
            iTween.rotateTo(tfPoker[i].gameObject, time, 0, tfBeginPos.localEulerAngles);
        }
    }

    void SetBottomPos(float time) {
        for(int i = 0; i < pokerNum; i++) {
            // Snaps every card to the begin position, then tweens it down to vBottomPos; with time
            // 0 this just parks them off-screen.
            tfPoker[i].localPosition = tfBeginPos.localPosition;
            tfPoker[i].localEulerAngles = tfBeginPos.localEulerAngles;
            iTween.moveTo(tfPoker[i].gameObject, time, 0, vBottomPos);
        }
    }

    IEnumerator StartRub(byte pokerIndex = 0) {
        clickable = false;
        float aniTime = 0.5f;
        SetBeginPos(aniTime, true);
        yield return new WaitForSeconds(aniTime);
        if(pokerIndex == 0) {
            SetWaitPos(aniTime / 2, 0xff);
        } else {
            // Opens in the fanned layout with the cards already dealt open counted as revealed.
            SetEndPos(aniTime / 2, UIGlobal.openNumWhileSendPoker - 1);
        }
        clickable = true;
    }

    IEnumerator EndRub() {
        float aniTime = 0.5f;
        clickable = false;
        // Fans all cards into end positions, then returns them to the begin point, drops them
        // off-screen and hides, waiting one tween each step.
        SetEndPos(aniTime, 0x7fffffff);
        yield return new WaitForSeconds(aniTime);
        SetBeginPos(aniTime, false);
        yield return new WaitForSeconds(aniTime);
        SetBottomPos(aniTime);
        yield return new WaitForSeconds(aniTime);
        Hide();
    }

    IEnumerator CancelRub() {
        float aniTime = 0.5f;
        clickable = false;
        SetBeginPos(aniTime, false);
        yield return new WaitForSeconds(aniTime);
        SetBottomPos(aniTime);
        yield return new WaitForSeconds(aniTime);
        // The second argument differs from Hide's call; unlike Hide, the table cards' values and
        // faces are not written here.
        UIPoker.Self.RubPokerAnimation(false, true);
        gameObject.SetActive(false);
        Clear();
    }

    /// <summary>
    /// 设置牌值
    /// </summary>
    /// <param name="values"></param>
    public void SetValue(List<int> values) {
        if(Desk.brankerType == BrankerType.KanPai && isUseRub1) {
            UIRubPoker.Self.SetValue(values);
            return;
        }
        Debug.Log("搓牌的赋值牌值 values.Count:" + values.Count);
        for(int i = 0;i < values.Count;i++) {
            // Each server value maps to a tuple whose third and fourth items are passed to
            // SetPoker, filling cards in order from indexSetValue.
            var item = Utility.GetPokerValueSpriteNameByValue(values[i]);
            pkPoker[indexSetValue].SetPoker((byte)item.Item3, (byte)item.Item4);
            indexSetValue++;
        }
    }

    void OnClose(GameObject go) {
        btnClose.SetActive(false);
        StartCoroutine(CancelRub());
    }

    int CheckIfRubOut() {
        for(int i = 0; i < pokerNum; i++) {
            if (bRubOut[i]) {
                continue;
            }
            var isOut = true;
            // Only lower-indexed cards (j < i) can cover card i, so card 0 always counts as
            // revealed on its first check.
            for(int j = 0; j < colliderFace.Length; j++) {
                if(j >= i) {
                    continue;
                }
                if (colliderCorner[i].IsTouching(colliderFace[j])) {
                    isOut = false;
                }
            }
            bRubOut[i] = isOut;
        }

        var count = 0;
        for(int i = 0;i < pokerNum;i++) {
            if(bRubOut[i]) {
                count++;
            }
        }
        return count;
    }
}
