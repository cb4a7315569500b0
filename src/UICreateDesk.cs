/*
 * Drives the room-creation panel. On the first Show it posts the game id to a config endpoint,
 * splits the returned '#'-separated option lists and preselects defaults in five single-choice
 * toggle groups. A toggle click updates its group's selection and label colours, and a round-count
 * click also refreshes the two payment labels with the matching coin amounts. The create button
 * runs a coroutine that reads each group's selected index, joins the chosen values into one
 * '#'-separated arguments string and posts it. A success code passes the returned record to
 * MessageLogic; other codes show a message box. Both requests share the waiting overlay, with a
 * timeout argument of 15.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class UICreateDesk : MonoBehaviour
{
    /// <summary>
    /// Set in Start so other code can reach the panel; it stays null until Start has run once.
    /// </summary>
    public static UICreateDesk Self;

    public static GameObject InitItem;
    public LoadWaitMsg _UILoadWait;
    GameObject btnClose;
    GameObject btnCreate;

    /// <summary>
    /// Each toggle list is index-aligned with the string list of the same option, so a selected
    /// toggle at index i means the value at index i of that list.
    /// </summary>
    private List<UIToggle> playTypeItems = new List<UIToggle>();
    private List<UIToggle> diFenItems = new List<UIToggle>();
    private List<UIToggle> juShuItems = new List<UIToggle>();
    private List<UIToggle> payTypeItems = new List<UIToggle>();
    private List<UIToggle> BankerTypeItems = new List<UIToggle>();
    private List<UIToggle> payValueItems = new List<UIToggle>();

    /// <summary>
    /// These are filled only by LoadDeskConfigResult, so any code that indexes them needs the
    /// config to have loaded first.
    /// </summary>
    List<string> playTypes;
    List<string> diFens;
    List<string> juShus;
    List<string> payTypes;
    List<string> payValues;
    List<string> payValues_AA;
    List<string> bankerTypes;
    List<string> defaultValues;
    /// <summary>
    /// Applied to every label under a toggle: selectedColor for the chosen item and normalColor for
    /// the rest.
    /// </summary>
    Color32 selectedColor = new Color32(255, 109, 21, 255);
    Color32 normalColor = new Color32(125, 47, 0, 255);

    /// <summary>
    /// Set by initConfig once defaults are applied, so later Show calls skip reloading the config.
    /// </summary>
    bool isConfigInit = false;
    bool isInit = false;
    int juShuTime = 1;
    static System.Action ji;

    public void Start()
    {
        // The isInit guard builds and wires the UI only once, then hides the panel until Show is
        // called.
        if (!isInit)
        {
            Self = this;
            isInit = true;
            InitUI();
            Hide();
        }
    }
    protected void InitUI()
    {
        _UILoadWait = transform.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
        _UILoadWait.Init();
        btnClose = transform.FindChild("BtnClose").gameObject;
        btnCreate = transform.FindChild("BtnCreat").gameObject;
        playTypeItems = new List<UIToggle>();
        // Play type, round count and pay type each have exactly two toggles, found by the names
        // type0/type1 or Item0/Item1 under their parent paths.
        for (int i = 0; i < 2; i++)
        {
            playTypeItems.Add(transform.FindChild("Left/PlayTypes/type" + i).GetComponent<UIToggle>());
            juShuItems.Add(transform.FindChild("Center/Jushu/Item" + i).GetComponent<UIToggle>());
            payTypeItems.Add(transform.FindChild("Center/PayType/Item" + i).GetComponent<UIToggle>());

            UIEventListener.Get(playTypeItems[i].gameObject).onClick = onToggleClick;
            UIEventListener.Get(juShuItems[i].gameObject).onClick = onToggleClick;
            UIEventListener.Get(payTypeItems[i].gameObject).onClick = onToggleClick;
        }
        // Base score and banker type each have three toggles, Item0 to Item2.
        for (int i = 0; i < 3; i++)
        {
            diFenItems.Add(transform.FindChild("Center/Difen/Item" + i).GetComponent<UIToggle>());
            BankerTypeItems.Add(transform.FindChild("Center/BankerType/Item" + i).GetComponent<UIToggle>());

            UIEventListener.Get(diFenItems[i].gameObject).onClick = onToggleClick;
            UIEventListener.Get(BankerTypeItems[i].gameObject).onClick = onToggleClick;
        }
        UIEventListener.Get(btnCreate).onClick = onBtnClick;
        UIEventListener.Get(btnClose).onClick = onBtnClick;
    }
    void onBtnClick(GameObject go)
    {
        if (go == btnClose)
        {
            Hide();
        }
        else if (go == btnCreate)
        {
            // Started by name rather than by IEnumerator so that the timeout callback in
            // CreateDesk can stop it with StopCoroutine("CreateDesk").
            StartCoroutine("CreateDesk");
        }
    }
    void onToggleClick(GameObject go)
    {
        // The clicked object is passed to every group, and only the group that contains it changes
        // its selection; the other groups find no match and are left as they are.
        ClickUIToggle(playTypeItems, go);
        ClickUIToggle(diFenItems, go);
        ClickUIToggle(juShuItems, go);
        ClickUIToggle(payTypeItems, go);
        ClickUIToggle(BankerTypeItems, go);

        // Payment labels depend on the round count: choosing round item i shows payValues[i] on
        // the owner-pays item and payValues_AA[i] on the AA item, each followed by a closing
        // bracket.
        for (int i = 0; i < juShuItems.Count; i++)
        {
            if (juShuItems[i].gameObject == go)
            {
                Utility.FindChild(payTypeItems[0],"Label/value").GetComponent<UILabel>().text = payValues[i] + ")";
                Utility.FindChild(payTypeItems[1], "Label/value").GetComponent<UILabel>().text = payValues_AA[i] + ")";
            }

        }
    }
    //单选
    void ClickUIToggle(List<UIToggle> list, GameObject go)
    {
        // The inner loop runs only once go is found in this list, so clicking an item from another
        // group never clears this group's selection.
        for (int i = 0; i < list.Count; i++)
        {
            if (go == list[i].gameObject)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    UILabel[] labels = list[j].GetComponentsInChildren<UILabel>();
                    Color32 color;
                    if (go == list[j].gameObject)
                    {
                        list[j].value = true;
                        color = selectedColor;
                    }
                    else
                    {
                        list[j].value = false;
                        color = normalColor;
                    }
                    if (labels != null && labels.Length > 0)
                    {
                        for (int k = 0; k < labels.Length; k++)
                        {
                            labels[k].color = color;
                        }
                    }
                }
                // Stops the outer search once the clicked item has been handled, because the whole
                // group has already been updated.
                break;
            }
        }
    }
    /// <summary>
    /// 展示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        //配置未加载完成时，在展示时加载
        if (!isConfigInit)
        {
            // The config is requested lazily on first display; until it arrives the option value
            // lists are empty.
            StartCoroutine(LoadDeskConfig());
        }
    }
    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        _UILoadWait.HideUI();
    }
    /// <summary>
    /// 加载牌局玩法配置
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadDeskConfig()
    {
        // If the wait times out before a reply arrives, the callback runs the same error path as a
        // failed request: log, hide the panel and show the load-failure message.
        _UILoadWait.ShowWaitingMsg(string.Empty, 15, () => {
            LoadDeskConfigError();
        });

        WWWForm form = new WWWForm();
        form.AddField("gameid", GameConfig.GameId);
        // Because a form is supplied, WWW sends a POST carrying only the game id.
        WWW www = new WWW(GameConfig.URL_InitDeskConfig, form);
        yield return www;
        if (www.error == null)
        {
            print("房间配置信息：" + www.text);
            LoadDeskConfigResult(www.text);
        }
        else
        {
            LoadDeskConfigError(www.error);
        }
    }
    private void LoadDeskConfigError(string error = "")
    {
        Debug.LogError("请求创建配置出错 :" + error);
        Hide();
        UIMsgBox.ShowMsgBox("[7e5023FF]读取房间配置失败[-]");   
    }
    /// <summary>
    /// Expects JSON with a "result" code and a "record" array. Only result "200" is parsed; any
    /// other code goes to LoadDeskConfigError.
    /// </summary>
    private void LoadDeskConfigResult(string resultStr)
    {
        _UILoadWait.HideUI();
        JsonData json = JsonMapper.ToObject(resultStr);
        var result = json["result"].ToString();
        if (result.Equals( "200"))
        {
            JsonData record = json["record"];
            // An empty or non-array record with result "200" leaves the panel open with nothing
            // applied and isConfigInit still false.
            if (record != null && record.IsArray && record.Count > 0)
            {
                for (int i = 0; i < record.Count; i++)
                {
                    JsonData jd = record[i];
                    string type = jd["type"].ToString();
                    // GameSDK.playType is set from each record even if its type is rejected below.
                    GameSDK.playType = type;
                    // Only type 0 is accepted. Its args1 to args8 map, in order, to play type,
                    // base score, round count, coin amount, pay type, banker type, defaults and AA
                    // coin amount.
                    if (int.Parse(type) == 0)
                    {
                        //前提条件：服务端和客户端要按照这个顺序下发或接收：玩法，底分，局数，元宝数，支付方式，庄家权限，默认，AA需要的元宝数
                        GameSDK.IsPlayType = jd["args1"].ToString();
                        GameSDK.lsDifen = jd["args2"].ToString();
                        GameSDK.lsJushu = jd["args3"].ToString();
                        GameSDK.lsYuanbao = jd["args4"].ToString();
                        GameSDK.lsPayType = jd["args5"].ToString();
                        GameSDK.lsBankerType = jd["args6"].ToString();
                        GameSDK.lsDefault = jd["args7"].ToString();
                        GameSDK.lsAAYuanbao = jd["args8"].ToString();

                        //将得到的配置数据分割
                        playTypes = GameSDK.IsPlayType.Split(new char[] { '#' }).ToList();
                        diFens = GameSDK.lsDifen.Split(new char[] { '#' }).ToList();
                        juShus = GameSDK.lsJushu.ToString().Split(new char[] { '#' }).ToList();
                        payTypes = GameSDK.lsPayType.ToString().Split(new char[] { '#' }).ToList();
                        payValues = GameSDK.lsYuanbao.ToString().Split(new char[] { '#' }).ToList();
                        bankerTypes = GameSDK.lsBankerType.ToString().Split(new char[] { '#' }).ToList();
                        defaultValues = GameSDK.lsDefault.ToString().Split(new char[] { '#' }).ToList();
                        payValues_AA = GameSDK.lsAAYuanbao.ToString().Split(new char[] { '#' }).ToList();
                        // Called only after all eight lists are built, because it fires
                        // onToggleClick, and the round-count click reads payValues and
                        // payValues_AA.
                        initConfig();
                    }
                    else
                    {
                        LoadDeskConfigError(" type: " + type);
                    }
                }
            }
        }
        else
        {
            LoadDeskConfigError();
        }
    }

    private void initConfig()
    {
        // Set before the default clicks, so the panel counts as configured from this point on.
        isConfigInit = true;
        // Each default must match an entry exactly, because IndexOf returns -1 when nothing
        // matches and that index is then used to pick a toggle.
        int index = playTypes.IndexOf(defaultValues[0]);
        onToggleClick(playTypeItems[index].gameObject);
        index = diFens.IndexOf(defaultValues[1]);
        onToggleClick(diFenItems[index].gameObject);
        index = juShus.IndexOf(defaultValues[2]);
        onToggleClick(juShuItems[index].gameObject);
        index = payTypes.IndexOf(defaultValues[4]);
        onToggleClick(payTypeItems[index].gameObject);
        // Default slot 3 is skipped because the default list follows the server order, where slot
        // 3 is the coin amount and has no toggle.
        index = bankerTypes.IndexOf(defaultValues[5]);
        onToggleClick(BankerTypeItems[index].gameObject);
    }

    /// <summary>
    /// 发送创建牌局请求
    /// </summary>
    /// <returns></returns>
    IEnumerator CreateDesk()
    {
        // A timeout reports the same network message as a request error and drops the request.
        _UILoadWait.ShowWaitingMsg(string.Empty, 15, () => {
            StopCoroutine("CreateDesk");
            CreateDeskError();
        });

        // Besides the game id and user name, groupid, tableName and bnear are always sent as "0".
        WWWForm form = new WWWForm();
        form.AddField("gameid", GameConfig.GameId);
        form.AddField("username", GameSDK.GetUid(MessageLogic.MyGameInfo.userid));
        form.AddField("groupid", "0");
        form.AddField("tableName", "0");
        form.AddField("bnear", "0");

        string argument = string.Empty;
        // Unselected groups fall back to index 0 in GetSelectItemIndex, so the arguments string
        // always has six fields: play type, base score, rounds, coins, pay type and banker type.
        int juShuIndex = GetSelectItemIndex(juShuItems);
        int payTypeIndex = GetSelectItemIndex(payTypeItems);
        argument += playTypes[GetSelectItemIndex(playTypeItems)] + "#";
        argument += diFens[GetSelectItemIndex(diFenItems)] + "#";
        argument += juShus[juShuIndex] + "#";

        // Pay type index 0 takes the owner coin list, any other index takes the AA list. Both
        // lists are indexed by the round-count choice, so round item 1 sends entry 1 of the chosen
        // list.
        if (payTypeIndex == 0)
        {
            //房主付款，取前部分元宝数
            argument += (int.Parse(payValues[juShuIndex])) + "#";
        }
        else
        {
            //AA付款，去后部分元宝数
            argument += (int.Parse(payValues_AA[juShuIndex]) )+ "#";
        }
        argument += payTypes[payTypeIndex] + "#";
        argument += bankerTypes[GetSelectItemIndex(BankerTypeItems)];
        print("发送创建房间数据:" + argument);
        form.AddField("arguments", argument);
        WWW www = new WWW(GameConfig.URL_CreatDesk, form);
        yield return www;
        print("创建房间结果：" + www.text);
        // The response text is printed before the error check, so it is logged even for failed
        // requests.
        if (www.error == null)
        {
            CreateDeskResult(www.text);
        }
        else
        {
            CreateDeskError(www.error);
        }

    }
    /// <summary>
    /// Returns the first toggle whose value is true, or 0 when none is set.
    /// </summary>
    int GetSelectItemIndex(List<UIToggle> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].value) return i;
        }
        return 0;
    }
    private void CreateDeskResult(string resultStr)
    {
        JsonData json = JsonMapper.ToObject(resultStr);
        var result = json["result"].ToString();
        if (result.Equals("200"))
        {
            JsonData record = json["record"];
            // On success the record is turned back into a string and passed to
            // MessageLogic.SendMsg_2_106. This branch does not hide the waiting overlay.
            string bnearStr = record.ToString();
            MessageLogic.SendMsg_2_106(bnearStr);
        }
        else
        {
            _UILoadWait.HideUI();
            // Codes 90003, 90004 and 90001 show their message and close the panel. Code 90005 and
            // unknown codes show a message but leave the panel open so the player can retry.
            if (result.Equals("90003"))
            {
                UIMsgBox.ShowMsgBox("[7e5023FF]您创建的牌桌数量已达上限。[-]");
                Hide();
            }
            else if (result.Equals("90004"))
            {
                UIMsgBox.ShowMsgBox("[7e5023FF]服务器即将进行升级，请您稍事休息。[-]");
                Hide();
            }
            else if(result.Equals("90001"))
            {
                // The callback opens the shop once the player dismisses the message box.
                UIMsgBox.ShowMsgBox("[7e5023FF]您当前钻石不足，无法创建房间。[-]", () => {
                    UIShop.Self.Show();
                });
              
                Hide();
            }
            else if (result.Equals("90005"))
            {
                UIMsgBox.ShowMsgBox("[7e5023FF]网络连接异常，无法创建房间。请检查网络连接[-]");
            }
            else
            {               
                 UIMsgBox.ShowMsgBox("[7e5023FF]创建牌桌失败。[-]");
            }
        }
    }
    private void CreateDeskError(string error = "")
    {
        // Shares the 90005 message text, so the timeout, a transport error and that server code
        // all look the same to the player.
        _UILoadWait.HideUI();
        UIMsgBox.ShowMsgBox("[7e5023FF]网络连接异常，无法创建房间。请检查网络连接[-]");
    }
}
