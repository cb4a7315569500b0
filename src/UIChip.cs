/*
 * Animates chips and gold coins across a card table UI and rolls each seat's chip label to a final
 * amount. Start makes the first instance the static Self, caches per-seat transforms and labels,
 * and fills pools from the two clone templates. getFlyChip and getFlyGold draw from those pools,
 * and the recycle coroutines return objects when a flight ends. A bet runs FromFaceToBet,
 * StartFlyAnimation, FlyChipsAnimation and GetNumOnCoin in that order. Settlement relies on
 * SetFinalChip having stored each seat's result; DaHunZhanFlyChip or QiangZhuangFlyChip then rolls
 * labels toward finalChip and hands it to players through UseFinalChip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIChip : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance whose Start runs. A later instance leaves it unchanged and skips
    /// all setup, so that instance's pools and caches stay unfilled.
    /// </summary>
    public static UIChip Self;
    public GameObject chipForClone;
    public GameObject goldForClone;
    /// <summary>
    /// Per-seat caches, each indexed by player index and sized Desk.playerNumber. Start fills the
    /// transform and label arrays by finding children named "Player" plus the index.
    /// </summary>
    Transform[] tfPlayerPosition = new Transform[Desk.playerNumber];
    Transform[] tfBetPosition = new Transform[Desk.playerNumber];
    Transform[] tfGoldPosition = new Transform[Desk.playerNumber];
    UILabel[] lbWinLose = new UILabel[Desk.playerNumber];
    UILabel[] lbBet = new UILabel[Desk.playerNumber];
    /// <summary>
    /// allBet holds the last bet amount per seat. allBetCoin holds how many chips that bet is drawn
    /// as, set through GetCoinNum's ref argument. finalChip is the chip total each seat's label
    /// rolls to at settlement, and SetFinalChip sets it.
    /// </summary>
    long[] allBet = new long[Desk.playerNumber];
    byte[] allBetCoin = new byte[Desk.playerNumber];
    long[] finalChip = new long[Desk.playerNumber];
    /// <summary>
    /// Flight time in seconds for one chip or gold leg; several waits in the settlement routines
    /// are multiples of it.
    /// </summary>
    static float COIN_FLY_TIME = 0.5f;
    /// <summary>
    /// Number of coin rounds each winner receives in StartFlyCoin, and the base from which the
    /// loser rounds there are scaled.
    /// </summary>
    static int COIN_FLY_NUM = 16;
    //飞筹码每个半径
    static int COIN_FLY_OFFSET = 15;
    //飞筹码目标半径
    static int COIN_FLY_OFFSET_CENTER = 30;

    /// <summary>
    /// Chip pool pair: an idle chip is popped from chipsForFly and added to chipsFlying while it
    /// moves. IeRecycleFlyCoins or RecycleAllFlyCoins moves it back. chipsForPile is the idle pool
    /// that RecycleCoins refills from the per-seat objCoinPiles lists.
    /// </summary>
    BetterList<GameObject> chipsForFly = new BetterList<GameObject>();
    BetterList<GameObject> chipsFlying = new BetterList<GameObject>();
    BetterList<GameObject> chipsForPile = new BetterList<GameObject>();
    /// <summary>
    /// Gold sprites follow the same idle/in-flight pairing, and LineMove, OnFinish and
    /// RecycleAllFlyGolds return them to goldsForFly.
    /// </summary>
    BetterList<UISprite> goldsForFly = new BetterList<UISprite>();
    BetterList<UISprite> goldsFlying = new BetterList<UISprite>();
    BetterList<GameObject>[] objCoinPiles = new BetterList<GameObject>[Desk.playerNumber];

    Transform tfCloneParent;
    byte offsetX = 30;
    byte offsetY = 5;

    private Color32 redWin = new Color32(124, 0, 0, 204);
    private Color32 greenLose = new Color32(8, 119, 6, 204);

    byte flyGoldNum;
    float eachBubbleIntervalTime, bubbleTime;
    byte bubbleGoldNum;
    /// <summary>
    /// Length in seconds of one settlement phase. QiangZhuangFlyChip waits this or twice this
    /// before its end callback, and flyWinChips waits it before paying winners.
    /// </summary>
    float totalTime = 2;

    float rollTime;
    float eachFlyGoldIntervalTime = 0.0375f;

    bool isBubbling;


    void Start()
    {
        if (Self == null)
        {
            Self = this;
            // Worked example with the field values: (2 - 0.5 * 2) / 0.0375 + 1 = 27.67, which the
            // byte cast truncates to 27.
            flyGoldNum = (byte)((totalTime - COIN_FLY_TIME * 2) / eachFlyGoldIntervalTime + 1);
            bubbleGoldNum = (byte)((totalTime - bubbleTime) / eachBubbleIntervalTime);
            bubbleGoldNum -= 2;

            // Each seat needs a "PlayerN" child under each of these four containers, plus a
            // "Bg/Label" under its bet spot, or the loop below hits a null.
            Transform tfBet = transform.Find("BetPosition");
            Transform tfPlayer = transform.Find("PlayerPosition");
            Transform tfWinLose = transform.Find("WinLose");
            Transform tfGold = transform.Find("GoldPosition");
            for (int i = 0; i < Desk.playerNumber; ++i)
            {

                tfBetPosition[i] = tfBet.Find("Player" + i);
                lbBet[i] = tfBetPosition[i].Find("Bg/Label").GetComponent<UILabel>();
                lbWinLose[i] = tfWinLose.Find("Player" + i).GetComponent<UILabel>();
                tfPlayerPosition[i] = tfPlayer.Find("Player" + i);
                tfGoldPosition[i] = tfGold.Find("Player" + i);

                // Bet spots and win/lose labels start hidden and are shown only when a bet or a
                // result arrives.
                tfBetPosition[i].gameObject.SetActive(false);
                lbWinLose[i].gameObject.SetActive(false);
            }
            tfCloneParent = transform.Find("CloneObj");
            // Pre-fills the pools with 10 flying chips, 20 pile chips and 100 gold sprites, the
            // same sizes CheckCloneNum trims back to.
            for (int i = 0; i < 10; i++)
            {
                GameObject go = GameObject.Instantiate(chipForClone);
                go.transform.parent = tfCloneParent;
                go.transform.localScale = Vector2.one;
                chipsForFly.Add(go);
            }
            for (int i = 0; i < 20; i++)
            {
                GameObject go = GameObject.Instantiate(chipForClone);
                go.transform.parent = tfCloneParent;
                go.transform.localScale = Vector2.one;

                chipsForPile.Add(go);
            }
            for (int i = 0; i < 100; i++)
            {
                GameObject go = GameObject.Instantiate(goldForClone);
                go.transform.parent = tfCloneParent;
                go.transform.localScale = Vector2.one;
                goldsForFly.Add(go.GetComponent<UISprite>());
            }

            StartCoroutine(InitCloneChipPos());

            // Runs CheckCloneNum at once and then every 600 seconds. It trims pools that grew
            // while getFlyChip or getFlyGold instantiated extras.
            InvokeRepeating("CheckCloneNum", 0, 600);

            // The pile lists must exist before Init or FromBetToFace calls RecycleCoins.
            for (int i = 0; i < objCoinPiles.Length; i++)
            {
                objCoinPiles[i] = new BetterList<GameObject>();
            }

            // 预加载下声音
            tfBetPosition[0].gameObject.SetActive(true);
            MessageLogic.ActionLater(0.1f, () =>
            {
                tfBetPosition[0].gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Waits one frame, then moves every idle pooled object to x = 1001 in the clone parent's
    /// space. This is next to the x = 1000 parking spot that the recycle routines use.
    /// </summary>
    IEnumerator InitCloneChipPos()
    {
        yield return null;
        for (int i = 0; i < chipsForFly.size; i++)
        {
            chipsForFly[i].transform.localPosition = new Vector3(1001, 0);
        }
        for (int i = 0; i < chipsForPile.size; i++)
        {
            chipsForPile[i].transform.localPosition = new Vector3(1001, 0);
        }
        for (int i = 0; i < goldsForFly.size; i++)
        {
            goldsForFly[i].transform.localPosition = new Vector3(1001, 0);
        }
    }

    /// <summary>
    /// Resets a round. StopAllCoroutines halts every animation, label roll and timed recycle on
    /// this component. The loop and the two recycle calls then return all pile, flying-chip and
    /// gold objects directly, and clear each seat's bet and final total.
    /// </summary>
    public void Init()
    {
        StopAllCoroutines();
        for (byte i = 0; i < Desk.playerNumber; ++i)
        {
            tfBetPosition[i].gameObject.SetActive(false);
            lbWinLose[i].gameObject.SetActive(false);
            allBet[i] = 0;
            finalChip[i] = 0;
            RecycleCoins(i);
        }
        RecycleAllFlyCoins();
        RecycleAllFlyGolds();
    }

    /// <summary>
    /// 从玩家脸飞向下注位置
    /// </summary>
    /// <param name="playerIndex">玩家编号</param>
    public void FromFaceToBet(byte playerIndex, long chipsToFly)
    {
        // Stores the bet and splits it into chip counts per decimal place. For example, 12345
        // gives 5 ones, 4 tens, 3 hundreds, 2 thousands and 1 ten-thousand, 15 chips in all. That
        // many chips then fly from the seat to a point 38.6 units left of its bet spot.
        Debug.Log("从脸飞向下注池 playerIndex:" + playerIndex + " chipsToFly:" + chipsToFly);

        allBet[playerIndex] = chipsToFly;
        byte[] values = GetCoinNum(chipsToFly, ref allBetCoin[playerIndex]);
        byte blackCoin = GetBlackCoinNum(chipsToFly);

        SoundHelper.Self.PlayOneShot("bet", SoundType.deskSound);

        // This callback runs after the last chip lands. It writes the amount, widens the label
        // background to 77 plus the text width, shows the bet spot and reports the seat's site id
        // through GameMsg.
        StartFlyAnimation(tfPlayerPosition[playerIndex].localPosition, tfBetPosition[playerIndex].localPosition - new Vector3(38.6f, 0, 0), chipsToFly, () =>
        {
            lbBet[playerIndex].text = Utility.ToDecimal(chipsToFly);
            lbBet[playerIndex].transform.parent.GetComponent<UISprite>().width = 77 + lbBet[playerIndex].width;

            tfBetPosition[playerIndex].gameObject.SetActive(true);

            byte siteId = Desk.GetSiteIdByPlayerIndex(playerIndex);
            GameMsg.Self.SendMsg_4_18(siteId);
        }, blackCoin, values, allBetCoin[playerIndex]);


    }

    /// <summary>
    /// 从下注位置飞向玩家脸
    /// </summary>
    /// <param name="playerIndex">玩家编号</param>
    /// <param name="chipIndex">下注位置编号</param>
    public void FromBetToFace(byte playerIndex, byte chipIndex, long chipsToFly, Action callback)
    {
        // Clears the bet spot at chipIndex and returns its pile chips without starting any chip
        // animation. The callback runs synchronously before this method returns, and playerIndex's
        // win/lose label is shown right after it.
        Debug.Log("从下注池飞向脸playerIndex:" + playerIndex + " chipIndex:" + chipIndex + " chipsToFly:" + chipsToFly);

        if (chipIndex != playerIndex)//如果是 点自己，则不显示
            lbWinLose[chipIndex].gameObject.SetActive(true);

        Action callBack1 =
        delegate ()
        {
            if (callback != null)
                callback();

        lbWinLose[playerIndex].gameObject.SetActive(true);
    };

        lbBet[chipIndex].text = String.Empty;
        tfBetPosition[chipIndex].gameObject.SetActive(false);
        RecycleCoins(chipIndex);


        if (chipIndex == playerIndex)//仅仅点击自己的对象， 用此代码测试分数
        {
            Debug.Log(allBet[chipIndex]);
        }
        callBack1();
    }


    /// <summary>
    /// 从玩家脸飞向玩家脸
    /// </summary>
    /// <param name="playerIndex">玩家编号</param>
    void FromFaceToFace(byte fromPlayerIndex, byte toPlayerIndex, long chipsToFly, Action callback)
    {
        // When both indices are equal, the callback runs at once and the method returns.
        Debug.Log("从脸飞向脸 fromPlayerIndex:" + fromPlayerIndex + " toPlayerIndex:" + toPlayerIndex + " chipsToFly:" + chipsToFly);

        if (fromPlayerIndex == toPlayerIndex)
        {
            if (callback != null)
                callback();
            return;
        }
        Debug.Log("起飞处先显示输赢 fromPlayerIndex:" + fromPlayerIndex);
        lbWinLose[fromPlayerIndex].gameObject.SetActive(true);
        Action callBack = () =>
        {
            if (callback != null)
                callback();
            lbWinLose[toPlayerIndex].gameObject.SetActive(true);
        };
    }

    /// <summary>
    /// Settlement without a banker. Labels first get each seat's signed result. Losers' coins then
    /// gather near the clone parent's origin, and after one second the same coin objects fly out to
    /// the winners. Label rolls toward finalChip start in each phase with rollTime as the duration.
    /// The callback, UseFinalChip and the final label display come only after both phases and two
    /// more COIN_FLY_TIME waits.
    /// </summary>
    IEnumerator StartFlyCoin(List<byte> winnersIndex, List<byte> losersIndex, List<CountData> datas, Action callback = null)
    {
        int i = 0;

        for (i = 0; i < datas.Count; i++)
        {
            long winLose = datas[i].wincoin;
            Debug.Log("i:" + i + " datas[i].playerindex:" + datas[i].playerindex + " lbWinLose.count:" + lbWinLose.Length);
            var bg = lbWinLose[datas[i].playerindex].transform.Find("BgWin").GetComponent<UISprite>();
            // The result is cast to int for the label, and its sign picks the background: zero or
            // more uses the plus sprite, below zero the minus one.
            UIGlobal.SetLabel(lbWinLose[datas[i].playerindex], (int)winLose);

            if (winLose >= 0)
            {
                bg.spriteName = "bg_num_+"; //titlered
            }
            else if (winLose < 0)
            {
                bg.spriteName = "bg_num_-"; //titlegreen
            }
        }
        // 总人数不是6 就自己算个飞筹码数量
        int loseFlyNum = COIN_FLY_NUM;
        // Loser rounds are scaled so that coins sent match coins received. With 3 winners and 2
        // losers, 3 * 16 / 2 = 24 rounds per loser gives 48 coins, matching 16 rounds for 3
        // winners. With 5 losers, integer division gives 9 rounds and 45 coins, and the winner
        // loop's break stops when they run out. With no losers the count stays 16, but the inner
        // loop adds nothing.
        if (losersIndex.Count > 0)
            loseFlyNum = winnersIndex.Count * COIN_FLY_NUM / losersIndex.Count;

        print("飞输的金币:" + losersIndex.Count);
        SoundHelper.Self.PlayOneShot("coin_income", SoundType.uiSound);
        for (int j = 0; j < losersIndex.Count; j++)
        {
            UILabel lb = UIUserInfo.Self.lbChips[losersIndex[j]];
            // The start value comes from the label's current text, so that text must parse as a
            // number; the roll ends on that seat's finalChip.
            long originMoney = (long)(float.Parse(lb.text));
            StartCoroutine(NumberRolling(lb, originMoney, finalChip[losersIndex[j]], null, rollTime));
        }
        for (i = 0; i < loseFlyNum; i++)
        {
            for (int j = 0; j < losersIndex.Count; j++)
            {

                Vector3 offset = new Vector3(UnityEngine.Random.Range(-COIN_FLY_OFFSET_CENTER, COIN_FLY_OFFSET_CENTER), UnityEngine.Random.Range(-COIN_FLY_OFFSET_CENTER, COIN_FLY_OFFSET_CENTER));
                GameObject coin = getFlyChip();
                chipsFlying.Add(coin);
                UISprite sp = coin.GetComponent<UISprite>();
                // Later rounds get a higher depth, so newer coins draw above earlier ones, and the
                // random offset of up to ±30 spreads the heap.
                sp.depth = 10 + 2 * i;
                coin.transform.parent = tfCloneParent;
                coin.transform.localScale = Vector3.one;
                coin.SetActive(true);
                coin.transform.localPosition = tfGoldPosition[losersIndex[j]].localPosition + offset;
                iTween.moveTo(coin, COIN_FLY_TIME, 0, Vector3.one + offset);
            }

            // Yielding a plain value waits one frame, so each round releases one coin per loser
            // per frame.
            yield return 1;
        }

        yield return new WaitForSeconds(1f);
        SoundHelper.Self.PlayOneShot("flyGold", SoundType.uiSound);
        print("飞赢的金币" + winnersIndex.Count);
        for (int j = 0; j < winnersIndex.Count; j++)
        {
            UILabel lb = UIUserInfo.Self.lbChips[winnersIndex[j]];
            long originMoney = (long)(float.Parse(lb.text));
            StartCoroutine(NumberRolling(lb, originMoney, finalChip[winnersIndex[j]], null, rollTime));
        }
        // Winners reuse the landed coins, taken from chipsFlying in order. Each coin flies to a
        // winner's gold spot within ±15 and is scheduled back into the idle pool after
        // COIN_FLY_TIME.
        int flyingCoinIndex = 0;
        for (i = 0; i < COIN_FLY_NUM; i++)
        {
            for (int j = 0; j < winnersIndex.Count; j++)
            {
                if (flyingCoinIndex >= chipsFlying.size)
                    break;
                Vector3 offset = new Vector3(UnityEngine.Random.Range(-COIN_FLY_OFFSET, COIN_FLY_OFFSET), UnityEngine.Random.Range(-COIN_FLY_OFFSET, COIN_FLY_OFFSET));
                GameObject coin = chipsFlying[flyingCoinIndex];
                iTween.moveTo(coin, COIN_FLY_TIME, 0, tfGoldPosition[winnersIndex[j]].localPosition + offset);
                RecycleFlyCoins(coin, COIN_FLY_TIME);
                flyingCoinIndex++;

            }
            yield return 1;
        }

        // After the last coin's flight time, anything still in flight is pooled at once. One more
        // COIN_FLY_TIME then passes before completion.
        yield return new WaitForSeconds(COIN_FLY_TIME);
        RecycleAllFlyCoins();
        yield return new WaitForSeconds(COIN_FLY_TIME);

        if (callback != null)
            callback();

        UseFinalChip(losersIndex);
        UseFinalChip(winnersIndex);

        for (i = 0; i < datas.Count; i++)
        {
            lbWinLose[datas[i].playerindex].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 大魂斩飞筹码
    /// </summary>
    /// <param name="winnersIndex"></param>
    /// <param name="losersIndex"></param>
    /// <param name="datas"></param>
    /// <param name="callback"></param>
    public void DaHunZhanFlyChip(List<byte> winnersIndex, List<byte> losersIndex, List<CountData> datas, Action callback = null)
    {
        // Runs as a coroutine, so this returns before any coin moves; completion is signalled only
        // through callback.
        StartCoroutine(StartFlyCoin(winnersIndex, losersIndex, datas, callback));
    }

    /// <summary>
    /// Settlement with a banker. Each non-banker loser sends 16 gold sprites to the banker at once.
    /// After totalTime, the banker sends 16 to each non-banker winner; the wait is skipped when the
    /// banker is the only loser. Labels roll to finalChip along the way. The end callback fires
    /// after totalTime when the banker is the only loser or the only winner, and after twice that
    /// otherwise.
    /// </summary>
    public void QiangZhuangFlyChip(List<byte> winnersIndex, List<byte> losersIndex, byte bankerIndex, List<CountData> datas, Action callback = null)
    {
        Debug.Log("抢庄牛牛飞筹码 winnersNum:" + winnersIndex.Count + " losersNum:" + losersIndex.Count+" banker:"+bankerIndex);
        bool isBroke = false;
        var bankerSiteId = Desk.GetSiteIdByPlayerIndex(bankerIndex);
        Debug.Log("datas[bankerSiteId].currcoin:"+datas[bankerSiteId].currcoin);
        // datas is indexed here by the banker's site id, not its player index. A nonzero base
        // score with zero coins left marks the banker broke.
        if (GameRun.Self.bankerBaseScore != 0 && datas[bankerSiteId].currcoin == 0)
        {
            isBroke = true;
        }
        for (int i = 0; i < datas.Count; i++)
        {
            long winLose = datas[i].wincoin;
            Debug.Log("i:" + i + " datas[i].playerindex:" + datas[i].playerindex + " lbWinLose.count:" + lbWinLose.Length);
            var bg = lbWinLose[datas[i].playerindex].transform.Find("BgWin").GetComponent<UISprite>();
            UIGlobal.SetLabel(lbWinLose[datas[i].playerindex], (int)winLose);

            if (winLose >= 0)
            {
                bg.spriteName = "bg_num_+"; //titlered
            }
            else if (winLose < 0)
            {
                bg.spriteName = "bg_num_-"; //titlegreen
            }
            if (datas[bankerSiteId].currcoin == 0 &&GameRun.Self.bankerBaseScore != 0)
            {
                UIUserInfo.Self.SetBrokeMark(true);
            }
        }

        Action callBack = () =>
        {
            if (callback != null)
                callback();

            UseFinalChip(losersIndex);
            UseFinalChip(winnersIndex);
            for (int i = 0; i < datas.Count; i++)
            {
                if (isBroke)
                {
                    // When the banker is broke, seats with a zero result keep their label hidden.
                    lbWinLose[datas[i].playerindex].gameObject.SetActive(datas[i].wincoin!=0);
                }
                else
                {
                    lbWinLose[datas[i].playerindex].gameObject.SetActive(true);
                }
                
            }
        };

        // rollTime is a field that StartFlyCoin also reads, so it holds whatever this method last
        // stored.
        rollTime = COIN_FLY_TIME;
        // Delay before the banker's and the winners' labels start rolling.
        float flyChipTime = bubbleTime + COIN_FLY_TIME;
        bool isOnlyBankerLose = false;
        bool isSetBankerCrol = true;

        //判断是否需要为庄家分数滚动
        if(losersIndex.Contains(bankerIndex))
        {
            if(losersIndex.Count<=1)
            {
                isSetBankerCrol = false;
            }
        }
        else if(winnersIndex.Contains(bankerIndex))
        {
            if (winnersIndex.Count <= 1)
            {
                isSetBankerCrol = false;
            }
        }

        // Non-banker losers roll their label at once and send gold to the banker. isOnlyBankerLose
        // is set only when the banker is the sole loser. It skips the banker's seat animation,
        // removes the wait in flyWinChips and starts the banker's roll without delay.
        for (int i = 0; i < losersIndex.Count; i++)
        {
            if (bankerIndex == losersIndex[i])
            {
                if (losersIndex.Count == 1)
                {
                    isOnlyBankerLose = true;
                }
            }
            else
            {
                //玩家先于庄家完成滚动操作
                if (losersIndex[i] < Desk.playerNumber)
                {
                    UILabel lb = UIUserInfo.Self.lbChips[losersIndex[i]];
                    long originMoney = (long)(float.Parse(lb.text));
                    StartCoroutine(NumberRolling(lb, originMoney, finalChip[losersIndex[i]], null, rollTime));
                }
                StartCoroutine(FlyGoldByLine(losersIndex[i], bankerIndex));
            }
        }
        if (!isOnlyBankerLose)
        {
            StartCoroutine(UIUserInfo.Self.ShowUserAni(bankerIndex));
        }
        // The block after continue runs for each non-banker winner, and flyWinChips starts that
        // winner's payout and delayed roll.
        for (int i = 0; i < winnersIndex.Count; i++)
        {
            //飞筹码
            if (bankerIndex == winnersIndex[i]) continue;{
                UILabel lb = UIUserInfo.Self.lbChips[winnersIndex[i]];
                long originMoney = (long)(float.Parse(lb.text));
                float _rollTime = rollTime;
                if (winnersIndex[i] == bankerIndex)
                {
                    //庄家分数先于玩家刷新，从而解决庄家被扣分后，玩家加分能够拿到庄家扣分后的分数的问题
                    _rollTime *= 2;
                }
                var winnerIndex = winnersIndex[i];
                StartCoroutine(flyWinChips(lb,winnerIndex,bankerIndex,isOnlyBankerLose,flyChipTime,_rollTime));
            }
            
           
        }

        // The bound check guards the lbChips and finalChip lookups. Example with rollTime 0.5: if
        // the banker and one other player lose, the banker rolls for 1 s after flyChipTime. If the
        // banker is the sole loser, the roll is 0.5 s and starts at once.
        if (bankerIndex < Desk.playerNumber)
        {
            UILabel lb = UIUserInfo.Self.lbChips[bankerIndex];
            long originMoney = (long)(float.Parse(lb.text));
            Debug.Log("bankerIndex:" + bankerIndex);
            StartCoroutine(NumberRolling(lb, originMoney, finalChip[bankerIndex], null, isSetBankerCrol?rollTime*2:rollTime,isOnlyBankerLose?0:flyChipTime));
        }
        if ((losersIndex.Count == 1 && losersIndex[0] == bankerIndex) || (winnersIndex.Count == 1 && winnersIndex[0] == bankerIndex))
        {
            //庄家只跟一个玩家PK分数时，时长缩短一倍
            StartCoroutine(flyEndChips(totalTime, callBack));
        }
        else
        {
            StartCoroutine(flyEndChips(totalTime * 2, callBack));
        }
    }

    /// <summary>
    /// Plain timer that waits, then runs the action if one was given.
    /// </summary>
    IEnumerator flyEndChips(float time,Action action)
    {
        yield return new WaitForSeconds(time);
        if (action != null)
            action();
    }

    /// <summary>
    /// Waits totalTime so that losers' gold reaches the banker first, unless the banker is the only
    /// loser. It then sends gold from the banker to this winner and plays the seat animation.
    /// Finally it rolls the label after delayTime, counted from this point.
    /// </summary>
    IEnumerator flyWinChips(UILabel lb, byte winnerIndex, byte bankerIndex, bool isOnlyBankerLose, float delayTime, float rollTime)
    {
        if(!isOnlyBankerLose)
        {
            yield return new WaitForSeconds(totalTime);
            SoundHelper.Self.PlaySound("flyGold", SoundType.deskSound);
        }
        long originMoney = (long)(float.Parse(lb.text));
        StartCoroutine(FlyGoldByLine(bankerIndex, winnerIndex));
        StartCoroutine(UIUserInfo.Self.ShowUserAni(winnerIndex));
        StartCoroutine(NumberRolling(lb, originMoney, finalChip[winnerIndex], null, rollTime, delayTime));
    }
    /// <summary>
    /// 从某处飞筹码到某处
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="chipsToFly"></param>
    /// <param name="callback"></param>
    public void StartFlyAnimation(Vector2 from, Vector2 to, long chipsToFly, Action callback, byte blackCoinNum, byte[] coinNumArray, byte allCoinNum = 1, int fromWhere = -1)
    {
        StartCoroutine(FlyChipsAnimation(from, to, callback, blackCoinNum, coinNumArray, allCoinNum));
    }
    /// <summary>
    /// Launches allCoinNum chips one after another from the same point to the same target. It waits
    /// 0.1 s first and then delay between chips, and runs the callback dur after the last launch.
    /// Example: 15 chips take about 0.1 + 14 * 0.02 + 0.8 = 1.18 s, plus one frame per chip.
    /// </summary>
    IEnumerator FlyChipsAnimation(Vector2 from, Vector2 to, Action callback, byte blackCoinNum, byte[] coinNumArray, byte allCoinNum = 1)
    {
        // At least one chip flies, even for a zero bet.
        if (allCoinNum < 1) allCoinNum = 1;

        float dur = 0.8f;
        float delay = 0.02f;
        // More than 30 chips halve the gap between launches.
        if (allCoinNum > 30)
        {
            delay = 0.01f;
        }

        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < allCoinNum; i++)
        {
            if (i != 0)
            {
                yield return new WaitForSeconds(delay);
            }
            GameObject chip = getFlyChip();
            chipsFlying.Add(chip);
            UISprite sp = chip.GetComponent<UISprite>();
            UILabel lb = Utility.FindChild(chip, "Label").GetComponent<UILabel>();

            if (i < blackCoinNum)
            {
                sp.spriteName = "icon_gold";
            }
            else
            {
                sp.spriteName = "icon_gold";
            }

            // Each label sits one depth above its own chip and one below the next chip, so each
            // face value draws over its chip.
            sp.depth = 10 + 2 * i;
            lb.depth = 11 + 2 * i;

            // Face value follows launch order through the per-digit counts, so the ones go first,
            // then tens, and so on.
            int faceValue = GetNumOnCoin(i, coinNumArray);
            lb.text = Utility.ToDecimal(faceValue);

            chip.transform.parent = tfCloneParent;
            chip.transform.localScale = Vector3.one;
            chip.SetActive(true);

            // The position is set one frame after activation and reparenting, just before the
            // tween starts.
            yield return null;

            chip.transform.localPosition = from;

            iTween.moveTo(chip, dur, 0, to);

            // Timed to return the chip to the idle pool when its tween ends.
            RecycleFlyCoins(chip, dur);
        }
        yield return new WaitForSeconds(dur);

        if (callback != null)
            callback();


    }
    /// <summary>
    /// Maps a chip's launch order to a face value using the per-digit counts from GetCoinNum. index
    /// is reduced by each nonzero count it passes, and the digit where it falls short gives
    /// 10^digit. For counts {5,4,3,2,1,0}: indices 0–4 give 1, 5–8 give 10, 9–11 give 100, 12–13
    /// give 1000, and 14 gives 10000. An index past all counts gives 1.
    /// </summary>
    int GetNumOnCoin(int index, byte[] coinNumArray)
    {
        for (int i = 0; i < coinNumArray.Length; i++)
        {
            if (coinNumArray[i] == 0) continue;

            if (index >= coinNumArray[i])
            {
                index -= coinNumArray[i];
            }
            else
            {
                return (int)(Mathf.Pow(10, i));
            }
        }
        return 1;
    }




    void RecycleFlyCoins(GameObject obj, float time)
    {
        StartCoroutine(IeRecycleFlyCoins(obj, time));
    }
    /// <summary>
    /// After time seconds, parks the chip at x = 1000, clears its label, hides it and moves it from
    /// chipsFlying back to chipsForFly. When Init stops these waits first, RecycleAllFlyCoins does
    /// the same work for every in-flight chip.
    /// </summary>
    IEnumerator IeRecycleFlyCoins(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        obj.transform.localPosition = new Vector3(1000, 0, 0);
        Utility.FindChild(obj, "Label").GetComponent<UILabel>().text = String.Empty;
        obj.SetActive(false);
        chipsForFly.Add(obj);
        chipsFlying.Remove(obj);
    }
    /// <summary>
    /// Null entries, such as destroyed objects, are skipped and then dropped by the Clear.
    /// </summary>
    void RecycleAllFlyCoins()
    {
        for (int i = 0, imax = chipsFlying.size; i < imax; i++)
        {
            GameObject go = chipsFlying[i];
            if (go == null) continue;
            go.transform.localPosition = new Vector3(1000, 0, 0);
            Utility.FindChild(go, "Label").GetComponent<UILabel>().text = String.Empty;
            go.SetActive(false);
            chipsForFly.Add(go);
        }
        chipsFlying.Clear();
    }
    /// <summary>
    /// Same return as for chips, applied to gold sprites: each is parked at x = 1000, hidden,
    /// pushed back to goldsForFly, and the in-flight list is cleared.
    /// </summary>
    void RecycleAllFlyGolds()
    {
        for (int i = 0, imax = goldsFlying.size; i < imax; i++)
        {
            UISprite sprite = goldsFlying[i].GetComponent<UISprite>();
            if (sprite == null) continue;

            sprite.transform.localPosition = new Vector3(1000, 0, 0);
            sprite.gameObject.SetActive(false);
            goldsForFly.Add(sprite);
        }
        goldsFlying.Clear();
    }


    /// <summary>
    /// 不可以停止
    /// </summary>
    /// <param name="label"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="callback"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator NumberRolling(UILabel label, long from, long to, Action callback, float time = 0.32f, float delay = 0)
    {
        // Counts the label from "from" to "to" in 0.05 s steps after the delay. Example: 1000 to
        // 2000 over 0.5 s adds 100 per step for about ten steps. The last write sets the exact
        // target, which absorbs float drift in the step count.
        yield return new WaitForSeconds(delay);

        // Used only to name the seat object in the log, so the label must sit three levels below
        // that object.
        GameObject obj = label.transform.parent.parent.parent.gameObject;

        Debug.Log("数字滚动 " + obj.name + " from:" + from + " to:" + to);

        // Equal values skip the animation and just run the callback.
        if (from == to)
        {
            if (callback != null)
                callback();
            yield break;
        }
        float _from = from;
        float delta = to - from;
        float rollTime = 0.05f;
        float _delta = delta / (time / rollTime);
        float _time = 0;
        while (_time < time)
        {
            yield return new WaitForSeconds(rollTime);
            label.text = Utility.ToDecimal((long)(_from += _delta));
            _time += rollTime;
        }
        label.text = Utility.ToDecimal(to);
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Must be called for each settling seat before the fly methods, since they roll labels to
    /// finalChip and UseFinalChip copies it into the player.
    /// </summary>
    public void SetFinalChip(byte playerIndex, long chip)
    {
        finalChip[playerIndex] = chip;
    }

    /// <summary>
    /// Returns each chip in the seat's pile to chipsForPile, parked at x = 1000 with its label
    /// cleared, then empties the pile list.
    /// </summary>
    void RecycleCoins(byte playerIndex)
    {
        for (int i = 0; i < objCoinPiles[playerIndex].size; i++)
        {
            Utility.FindChild(objCoinPiles[playerIndex][i], "Label").GetComponent<UILabel>().text = String.Empty;
            objCoinPiles[playerIndex][i].transform.localPosition = new Vector2(1000, 0);
            objCoinPiles[playerIndex][i].SetActive(false);
            chipsForPile.Add(objCoinPiles[playerIndex][i]);
        }
        objCoinPiles[playerIndex].Clear();
    }


    /// <summary>
    /// Splits the absolute amount into decimal digits: values[i] is the digit for 10^i, and index 5
    /// takes everything from 100000 up. The digit sum goes to total. Example: 12345 gives
    /// {5,4,3,2,1,0} and a total of 15, and 2300000 gives values[5] = 23.
    /// </summary>
    byte[] GetCoinNum(long chip, ref byte total)
    {
        if (chip < 0) chip = -chip;

        byte totalCoins = 0;
        byte[] values = new byte[6];
        for (int i = 0; i < 6; i++)
        {
            byte value = 0;
            if (i == 5)
            {
                value = (byte)(chip / (1 * Mathf.Pow(10, i)));
            }
            else
            {
                value = (byte)((chip % (10 * Mathf.Pow(10, i))) / (1 * Mathf.Pow(10, i)));
            }
            values[i] = value;
            totalCoins += value;
        }
        total = totalCoins;

        return values;
    }

    /// <summary>
    /// The loop visits i = -2, 0 and 2 and adds the digits at the ones, hundreds and ten-thousands
    /// places of the absolute amount. Example: 12345 gives 5 + 3 + 1 = 9.
    /// </summary>
    byte GetBlackCoinNum(long chip)
    {
        if (chip < 0) chip = -chip;

        byte _blackCoin = 0;
        for (int i = -2; i < 4; i += 2)
        {
            if (i == 3)
            {
                _blackCoin += (byte)(chip / (100 * Mathf.Pow(10, i)));


            }
            else
            {
                _blackCoin += (byte)((chip % (1000 * Mathf.Pow(10, i))) / (100 * Mathf.Pow(10, i)));

            }
        }
        return _blackCoin;
    }

    /// <summary>
    /// Copies each listed seat's finalChip into its player's m_Coin0, skipping seats with no
    /// player.
    /// </summary>
    public void UseFinalChip(List<byte> playerIndexs)
    {
        for (int i = 0; i < playerIndexs.Count; i++)
        {
            Player winner = Desk.GetPlayerByPlayerIndex(playerIndexs[i]);
            if (winner != null)
                winner.m_Coin0 = finalChip[playerIndexs[i]];
        }
    }


    /// <summary>
    /// Sends 16 gold sprites from one seat's gold spot to another, one per frame, each on a
    /// straight path. A single random offset within ±15 is added to both ends, so each sprite's
    /// path is parallel to the line between the two spots. Depth falls from 70, so earlier sprites
    /// stay on top. The callback runs COIN_FLY_TIME * 2 after the last launch.
    /// </summary>
    IEnumerator FlyGoldByLine(byte fromIndex, byte toIndex, Action callback = null, float delay = 0)
    {

        for (int i = 0; i < 16;)
        {
            UISprite sp = getFlyGold();
            sp.gameObject.SetActive(true);

            goldsFlying.Add(sp);

            sp.depth = 70 - (i++);


            sp.transform.parent = transform.Find("PlayerPosition");
            sp.transform.localPosition = tfGoldPosition[fromIndex].localPosition;
            sp.transform.localScale = Vector2.one;

            int randomOffset = 15;
            float randomX = UnityEngine.Random.Range(-randomOffset, randomOffset);
            float randomY = UnityEngine.Random.Range(-randomOffset, randomOffset);
            Vector2 vFrom = tfGoldPosition[fromIndex].localPosition + new Vector3(randomX, randomY);
            Vector2 vTo = tfGoldPosition[toIndex].localPosition + new Vector3(randomX, randomY);
            StartCoroutine(LineMove(sp.gameObject, vFrom, vTo, COIN_FLY_TIME));
            yield return 2;
        }

        yield return new WaitForSeconds(COIN_FLY_TIME * 2);
        if (callback != null)
            callback();
    }

    /// <summary>
    /// After the delay, launches a gold sprite every eachFlyGoldIntervalTime for as long as
    /// isBubbling stays true. Each sprite arcs around vCenter, then drops and fades through
    /// OnArrive.
    /// </summary>
    IEnumerator FlyGoldAnimation(byte fromIndex, byte toIndex, Action callback, float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        int limit = 0;

        while (isBubbling)
        {
            UISprite sp = getFlyGold();
            sp.gameObject.SetActive(true);

            goldsFlying.Add(sp);

            sp.depth = 70 - (limit++);


            sp.transform.parent = transform.Find("PlayerPosition");
            sp.transform.localPosition = tfGoldPosition[fromIndex].localPosition;
            sp.transform.localScale = Vector2.one;

            // The default pivot sits far below and bends the arc. When both seats are 1 or 2 the
            // pivot moves to x = 540, and when both are 3 or 4 it moves to x = -620, so those
            // paths curve sideways.
            Vector2 vCenter = new Vector2(0, -1500);

            if (fromIndex == 1 || fromIndex == 2)
            {
                if (toIndex == 1 || toIndex == 2)
                {
                    vCenter = new Vector2(540, 0);
                }
            }
            if (fromIndex == 3 || fromIndex == 4)
            {
                if (toIndex == 3 || toIndex == 4)
                {
                    vCenter = new Vector2(-620, 0);
                }
            }

            int randomOffset = 15;
            float randomX = UnityEngine.Random.Range(-randomOffset, randomOffset);
            float randomY = UnityEngine.Random.Range(-randomOffset, randomOffset);
            Vector2 vFrom = tfGoldPosition[fromIndex].localPosition + new Vector3(randomX, randomY);
            Vector2 vTo = tfGoldPosition[toIndex].localPosition + new Vector3(randomX, randomY);
            StartCoroutine(SlerpMove(sp.gameObject, vFrom, vTo, vCenter, COIN_FLY_TIME));
            StartCoroutine(OnArrive(sp));

            yield return new WaitForSeconds(eachFlyGoldIntervalTime);
        }

        yield return new WaitForSeconds(COIN_FLY_TIME * 2);
        if (callback != null)
            callback();
    }



    /// <summary>
    /// Interpolates the start and end offsets from center with Vector3.Slerp, which rotates
    /// direction and blends length, then adds center back to give an arc around it. Slerp clamps t
    /// to 1, so an overshoot on the last frame lands exactly on "to".
    /// </summary>
    IEnumerator SlerpMove(GameObject sp, Vector2 from, Vector2 to, Vector2 center, float _flyTime)
    {
        float tm = 0;
        float totalTime = _flyTime;
        while (tm < totalTime)
        {
            tm += Time.deltaTime;
            sp.transform.localPosition = Vector3.Slerp(from - center, to - center, tm / totalTime) + (Vector3)center;
            yield return null;
        }
    }

    /// <summary>
    /// Moves the sprite in a straight line with iTween. After the flight time it returns the sprite
    /// to the gold pool and hides it.
    /// </summary>
    IEnumerator LineMove(GameObject sp, Vector2 from, Vector2 to, float _flyTime)
    {
        sp.transform.localPosition = from;
        iTween.moveTo(sp, _flyTime, 0, to);
        yield return new WaitForSeconds(_flyTime);
        goldsForFly.Add(sp.GetComponent<UISprite>());
        goldsFlying.Remove(sp.GetComponent<UISprite>());
        sp.gameObject.SetActive(false);

    }


    /// <summary>
    /// Once the flight ends, moves the sprite 80 units down while scaling it from 1 to 0.5 over
    /// COIN_FLY_TIME. At 70 percent of that it plays the alpha tween in reverse for the remaining
    /// 30 percent. OnFinish pools the sprite when the drop ends.
    /// </summary>
    IEnumerator OnArrive(UISprite sp)
    {
        yield return new WaitForSeconds(COIN_FLY_TIME);
        TweenPosition tp = sp.GetComponent<TweenPosition>();
        tp.from = sp.transform.localPosition;
        tp.to = sp.transform.localPosition - new Vector3(0, 80, 0);
        tp.duration = COIN_FLY_TIME;
        tp.ResetToBeginning();
        tp.PlayForward();

        TweenScale ts = sp.GetComponent<TweenScale>();
        ts.from = Vector2.one;
        ts.to = new Vector2(0.5f, 0.5f);
        ts.duration = COIN_FLY_TIME;
        ts.PlayForward();

        StartCoroutine(OnFinish(sp, COIN_FLY_TIME));

        yield return new WaitForSeconds(COIN_FLY_TIME * 0.7f);
        TweenAlpha ta = sp.GetComponent<TweenAlpha>();
        ta.duration = COIN_FLY_TIME * 0.3f;
        ta.ResetToBeginning();
        ta.PlayReverse();

    }

    /// <summary>
    /// Resets the scale and alpha tweens so a reused sprite starts fresh, then pools and hides it.
    /// </summary>
    IEnumerator OnFinish(UISprite sp, float time)
    {
        yield return new WaitForSeconds(time);
        sp.GetComponent<TweenScale>().ResetToBeginning();
        sp.GetComponent<TweenAlpha>().ResetToBeginning();
        goldsForFly.Add(sp);
        goldsFlying.Remove(sp);
        sp.gameObject.SetActive(false);

    }
    /// <summary>
    /// 筹码池不能没有。删除超过的
    ///</summary>
    void CheckCloneNum()
    {
        // Sizes are read once, so each loop pops and destroys exactly the excess over 100 golds,
        // 10 flying chips and 20 pile chips. A pool at or below its size is untouched, and objects
        // in flight are not counted.
        int goldSum = goldsForFly.size;
        int chipSum = chipsForFly.size;
        int chipPileSum = chipsForPile.size;

        for (int i = 0; i < goldSum - 100; i++)
        {
            UISprite go = goldsForFly.Pop();
            GameObject.Destroy(go.gameObject);
        }

        for (int i = 0; i < chipSum - 10; i++)
        {
            GameObject go = chipsForFly.Pop();
            GameObject.Destroy(go);
        }

        for (int i = 0; i < chipPileSum - 20; i++)
        {
            GameObject go = chipsForPile.Pop();
            GameObject.Destroy(go);
        }
    }

    /// <summary>
    /// Restores a bet spot without animation, using the same width rule as the bet callback: 77
    /// plus the text width.
    /// </summary>
    public void ReconnectShowBet(byte playerIndex, long bet)
    {
        lbBet[playerIndex].text = Utility.ToDecimal(bet);
        lbBet[playerIndex].transform.parent.GetComponent<UISprite>().width = 77 + lbBet[playerIndex].width;

        tfBetPosition[playerIndex].gameObject.SetActive(true);
    }

    /// <summary>
    /// A zero result shows nothing, not even the bet. Otherwise it sets the label and its sign
    /// background, and restores the bet spot only when the bet is nonzero.
    /// </summary>
    public void ReconnectShowRealWin(byte playerIndex, long realWin, long bet = 0)
    {
        if (realWin == 0)
            return;

        Debug.Log("重连用显示输赢 playerIndex:" + playerIndex + " realwin:" + realWin + " bet:" + bet);
        UIGlobal.SetLabel(lbWinLose[playerIndex], (int)realWin);
        UISprite bg = lbWinLose[playerIndex].transform.Find("BgWin").GetComponent<UISprite>();
        bg.spriteName = (realWin >= 0) ? "bg_num_+" : "bg_num_-"; //titlered titlegreen

        lbWinLose[playerIndex].gameObject.SetActive(true);

        if (bet == 0) return;
        lbBet[playerIndex].text = Utility.ToDecimal(bet);
        lbBet[playerIndex].transform.parent.GetComponent<UISprite>().width = 77 + lbBet[playerIndex].width;
        tfBetPosition[playerIndex].gameObject.SetActive(true);
    }

    /// <summary>
    /// Playback runs each entry through the reconnect path, so zero results stay hidden there too.
    /// </summary>
    public void PlaybackShowWinLose(List<PlaybackChipInfo> lsInfo)
    {
        Debug.Log("回放用设置输赢");
        for (int i = 0; i < lsInfo.Count; i++)
        {
            ReconnectShowRealWin(lsInfo[i].playerIndex, lsInfo[i].winlose, lsInfo[i].bet);
        }
    }

    /// <summary>
    /// Pops an idle chip, or instantiates a new one when the pool is empty or hands back null.
    /// Callers set parent, scale and active state themselves.
    /// </summary>
    GameObject getFlyChip()
    {
        GameObject go = null;
        if (chipsForFly.size > 0)
        {
            go = chipsForFly.Pop();
        }
        if (go == null)
        {
            go = GameObject.Instantiate(chipForClone);
        }

        return go;
    }

    /// <summary>
    /// Same as getFlyChip for gold sprites. A fresh clone is unparented until the caller reparents
    /// it.
    /// </summary>
    UISprite getFlyGold()
    {
        UISprite sp = null;
        if (goldsForFly.size > 0)
        {
            sp = goldsForFly.Pop();
        }

        if (sp == null)
        {
            sp = GameObject.Instantiate(goldForClone).GetComponent<UISprite>();
        }

        return sp;
    }
}
