/*
 * Runs a Unity dialog, built on NGUI widgets, for choosing table options and asking a server to
 * create a table. Start looks up the child widgets by path, routes almost every toggle click to
 * ToggleOnClick, and then hides the dialog. While its lists are empty, Show posts for the option
 * config; LoadDeskConfigIE stores the record strings in GameSDK, and SetDefaultDeskConfig splits
 * them on '#' into the local lists and applies the defaults. The index fields are the shared
 * state: ToggleOnClick and SetDefaultDeskConfig write them, and CreatVIPDesk reads them to build
 * the '#'-joined arguments string it posts. On a "200" result the returned table id goes to
 * MessageLogic; other results show a message box.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;

public class UICreateDesk2 : MonoBehaviour
{
    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed instance.
    /// </summary>
    public static UICreateDesk2 Self;
    private GameObject btnOk;
    private GameObject btnClose;
    private GameObject objTipsContent1;
    private GameObject objTipsContent2;
    private GameObject objBaseScore;
    private GameObject objRateRule;
    /// <summary>
    /// These hold the selected position within each option group. Most index the matching list
    /// below, but bankerIndex is a toggle index and paytypeIndex is zero-based while the sent pay
    /// type is one-based.
    /// </summary>
    private int difenIndex;
    private int jushuIndex;
    private int paytypeIndex;
    private int rateIndex;
    private int getBankerLimitIndex;
    private int bankerIndex;
    private int baseScoreIndex;

    public LoadWaitMsg _UILoadWait;
    private UIToggle[] togDifen = new UIToggle[3];
    private UIToggle[] togJushu = new UIToggle[3];
    private UIToggle[] togPayType = new UIToggle[2];
    private UIToggle[] togBankerBaseScore = new UIToggle[4];
    private UIToggle[] togBankerRule = new UIToggle[5];
    private UILabel[] lbJushu = new UILabel[3];
    private UILabel[] lbYuanbao = new UILabel[2];
    private UILabel[] lbBankerBaseScore = new UILabel[4];

    /// <summary>
    /// Filled once by SetDefaultDeskConfig from the '#'-separated GameSDK strings. Entry i is shown
    /// on toggle or label i, so list order is display order.
    /// </summary>
    private List<string> lsDifen = new List<string>();
    private List<string> lsJushu = new List<string>();
    private List<string> lsYuanbao = new List<string>();
    private List<string> lsAAYuanbao = new List<string>();
    private List<string> lsBankerBaseScore = new List<string>();
    /// <summary>
    /// Raw rate values from the config. CreatVIPDesk sends lsRateTypeArray[rateIndex], and each
    /// value is also used as an index into sRate to get its display text.
    /// </summary>
    private List<string> lsRateTypeArray = new List<string>();
    private List<string> lsIpLimit = new List<string>();
    private List<string> lsBankerArray = new List<string>();
    private List<string> lsPayType = new List<string>();

    private PopupList popRateType = new PopupList();

    private UIToggle[] togGetBankerRateLimit = new UIToggle[4];
    public UIToggle[] togSpecialPatternType = new UIToggle[3];
    public UIToggle[] togLaizi = new UIToggle[2];
    public UIToggle[] togOther = new UIToggle[3];

    /// <summary>
    /// Display texts for the rate popup, looked up by the numeric rate values from the config.
    /// </summary>
    public string[] sRate = new string[] { "牛牛x4 牛九x3 牛八x2 牛七x2", "牛牛x3 牛九x2 牛八x2" };

    private UILabel lbIp;
    private UIGrid gdBankerRule;
    private UIGrid gdCenter;
    private UIScrollView svCenter;

    /// <summary>
    /// Label colours for the selected and unselected entries in each option group.
    /// </summary>
    Color32 selectedColor = new Color32(255, 66, 34, 255);
    Color32 normalColor = new Color32(183, 99, 59, 255);

    /// <summary>
    /// Sets the static Self when the component instance is constructed.
    /// </summary>
    private UICreateDesk2()
    {
        Self = this;
    }

    /// <summary>
    /// Keeps Start's lookups and listener wiring from running a second time.
    /// </summary>
    bool isInit=false;

    /// <summary>
    /// Every lookup is by child path, so renaming or moving a child in the hierarchy makes the Find
    /// return null and the chained call throw.
    /// </summary>
    public void Start()
    {
        if (!this.isInit)
        {

                isInit = true;
            gdCenter = transform.FindChild("Center/Grid").GetComponent<UIGrid>();
            gdBankerRule = transform.FindChild("Left/BankerRule").GetComponent<UIGrid>();
            svCenter = transform.Find("Center").GetComponent<UIScrollView>();
            btnOk = transform.FindChild("BtnCreat").gameObject;
            btnClose = transform.FindChild("BtnClose").gameObject;
            // The two tip panels start hidden. Their buttons toggle them, and Update closes them
            // on any click outside objects tagged "CreatDeskTips".
            GameObject objTips1 = transform.FindChild("Center/Grid/PayType/paytype1/BtnTips").gameObject;
            objTipsContent1 = objTips1.transform.FindChild("AAPay").gameObject;
            objTipsContent1.SetActive(false);
            GameObject objTips2 = transform.FindChild("Center/Grid/Other/type1/Tip").gameObject;
            objTipsContent2 = objTips2.transform.FindChild("Bg").gameObject;
            objTipsContent2.SetActive(false);
            objBaseScore = transform.FindChild("Center/Grid/BankerOriginScore").gameObject;
            objRateRule = transform.FindChild("Center/Grid/RateRule").gameObject;

            _UILoadWait = transform.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
            _UILoadWait.Init();

            GameObject bg = transform.FindChild("Bg").gameObject;

            popRateType = gdCenter.transform.Find("RateRule/PopupList").GetComponent<PopupList>();

            // The loop bounds (2, 3, 4) match the array sizes declared above. Each toggle's
            // onClick is replaced with ToggleOnClick, which works out the group from the clicked
            // object.
            for (int i = 0; i < 2; i++)
            {
                togPayType[i] = transform.FindChild("Center/Grid/PayType/paytype" + i).GetComponent<UIToggle>();
                togLaizi[i] = transform.FindChild("Center/Grid/Laizi/type" + i).GetComponent<UIToggle>();
                lbYuanbao[i] = transform.FindChild("Center/Grid/PayType/paytype" + i + "/yuanbao").GetComponent<UILabel>();
                UIEventListener.Get(togPayType[i].gameObject).onClick = ToggleOnClick;
                UIEventListener.Get(togLaizi[i].gameObject).onClick = ToggleOnClick;
            }
            for (int i = 0; i < 3; i++)
            {
                togDifen[i] = transform.Find("Center/Grid/Difen/difen" + i).GetComponent<UIToggle>();
                togSpecialPatternType[i] = transform.FindChild("Center/Grid/SpecialPatternType/type" + i).GetComponent<UIToggle>();
                togJushu[i] = transform.FindChild("Center/Grid/Jushu/jushu" + i).GetComponent<UIToggle>();
                lbJushu[i] = transform.FindChild("Center/Grid/Jushu/jushu" + i + "/Label").GetComponent<UILabel>();
                togOther[i] = transform.Find("Center/Grid/Other/type" + i).GetComponent<UIToggle>();
                UIEventListener.Get(togJushu[i].gameObject).onClick = ToggleOnClick;
                UIEventListener.Get(togDifen[i].gameObject).onClick = ToggleOnClick;
                UIEventListener.Get(togOther[i].gameObject).onClick = ToggleOnClick;
                UIEventListener.Get(togSpecialPatternType[i].gameObject).onClick = ToggleOnClick;
            }
            for (int i = 0; i < 4; i++)
            {
                togGetBankerRateLimit[i] = transform.FindChild("Center/Grid/GetBankerRateLimit/rate" + i).GetComponent<UIToggle>();
                togBankerBaseScore[i] = transform.FindChild("Center/Grid/BankerOriginScore/difen" + i).GetComponent<UIToggle>();
                lbBankerBaseScore[i] = togBankerBaseScore[i].transform.FindChild("Label").GetComponent<UILabel>();
                UIEventListener.Get(togBankerBaseScore[i].gameObject).onClick = ToggleOnClick;
                UIEventListener.Get(togGetBankerRateLimit[i].gameObject).onClick = ToggleOnClick;
            }
            // Banker rule toggles are found under gdBankerRule, so that grid must already be
            // resolved above.
            for (int i = 0; i < togBankerRule.Length; i++)
            {
                togBankerRule[i] = gdBankerRule.transform.FindChild("rule" + i).GetComponent<UIToggle>();
                UIEventListener.Get(togBankerRule[i].gameObject).onClick = ToggleOnClick;
            }

            UIEventListener.Get(btnOk).onClick = CreatDeskOnClick;
            UIEventListener.Get(btnClose).onClick = CloseOnClick;
            UIEventListener.Get(objTips1).onClick = TipsOnClick;
            UIEventListener.Get(objTips2).onClick = Tips2OnClick;


            // The dialog ends its setup hidden and stays that way until Show activates it.
            Hide();
        }
    }

    /// <summary>
    /// Closes both tip panels on a left click, unless the object under the pointer or, failing
    /// that, the selected object carries the tips tag.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {

            GameObject go = UICamera.hoveredObject;
            if (go == null)
            {
                go = UICamera.selectedObject;
            }
            // A click on nothing (null) also closes the tips.
            if (go == null || go.tag != "CreatDeskTips")
            {
                objTipsContent1.SetActive(false);
                objTipsContent2.SetActive(false);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The config is fetched until this dialog's lists are filled, so it loads once per
        // instance; a later Show reuses the widgets already filled.
        if (lsDifen.Count == 0)
        {
            LoadDeskConfig();
        }

    }
    /// <summary>
    /// Stopping the coroutines keeps a pending config or create request from acting on the dialog
    /// after it is hidden.
    /// </summary>
    public void Hide()
    {
        StopAllCoroutines();
        if (_UILoadWait) _UILoadWait.HideUI();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the wait UI with a 20-second callback that stops the request, hides the wait UI and
    /// shows a failure box whose callback hides the dialog; then it starts the config request.
    /// </summary>
    private void LoadDeskConfig()
    {
        try
        {
            _UILoadWait.ShowWaitingMsg(string.Empty, 20f, () => {
                StopAllCoroutines();
                _UILoadWait.HideUI();
                UIMsgBox.ShowMsgBox("[7e5023FF]读取配置失败[-]", () => { Hide(); });
            });
            StartCoroutine(LoadDeskConfigIE());
        }
        catch (Exception e)
        {
            // If showing the wait UI or starting the coroutine throws, the LoadWait component is
            // looked up and initialised again before the failure box is shown.
            Debug.LogError(e.Data + " " + e.InnerException);
            _UILoadWait = transform.FindChild("LoadWait").GetComponent<LoadWaitMsg>();
            _UILoadWait.Init();
            UIMsgBox.ShowMsgBox("[7e5023FF]读取配置失败[-]", () => { Hide(); });
        }
    }
    /// <summary>
    /// Posts the game id to the config URL and fills the GameSDK config strings from the reply.
    /// </summary>
    private IEnumerator LoadDeskConfigIE()
    {

        WWWForm form = new WWWForm();
        Debug.Log("GameId:" + GameConfig.GameId);
        form.AddField("gameid", GameConfig.GameId);
        WWW www = new WWW(GameConfig.URL_InitDeskConfig, form);
        Debug.Log(GameConfig.URL_InitDeskConfig);
        yield return www;
        // The wait UI is hidden once the request returns, whatever its outcome.
        _UILoadWait.HideUI();
        Debug.Log("LoadDeskConfig:" + www.text);
        // A non-empty reply is parsed as JSON with a "result" and a "record" array. Only an empty
        // reply counts as a failure here.
        if (!string.IsNullOrEmpty(www.text))
        {
            JsonData jsdArray = JsonMapper.ToObject(www.text);
            string result = jsdArray["result"].ToString();
            // A result other than "200", or an empty record array, leaves the local lists empty,
            // so the next Show sends the request again.
            if (result.Equals("200"))
            {
                JsonData jsdList = jsdArray["record"];
                if (jsdList != null && jsdList.IsArray && jsdList.Count > 0)
                {
                    for (int i = 0; i < jsdList.Count; i++)
                    {
                        JsonData jsd = jsdList[i];
                        // Each record overwrites GameSDK.playType, so after the loop it holds the
                        // last record's type. The args fields are copied only from records whose
                        // type parses to 6.
                        string playType = jsd["type"].ToString();
                        GameSDK.playType = playType;
                        if (int.Parse(playType) == 6)
                        {
                            GameSDK.lsDifen = jsd["args1"].ToString();
                            GameSDK.lsJushu = jsd["args2"].ToString();
                            GameSDK.lsYuanbao = jsd["args3"].ToString();
                            GameSDK.lsBankerType = jsd["args4"].ToString();
                            GameSDK.lsRateType = jsd["args5"].ToString();
                            GameSDK.lsDefault = jsd["args6"].ToString();
                            GameSDK.lsPayType = jsd["args7"].ToString();
                            GameSDK.lsAAYuanbao = jsd["args8"].ToString();
                            // With args9 null the base score string becomes empty.
                            // SetDefaultDeskConfig then stops at the first, empty field and adds
                            // no banker base scores.
                            if (jsd["args9"] != null)
                            {
                                GameSDK.lsBaseScore = jsd["args9"].ToString();
                            }
                            else
                            {
                                GameSDK.lsBaseScore = string.Empty;
                            }
                        }
                        else
                        {
                            Debug.LogError("请求创建配置出错 type:" + playType);
                        }
                    }
                    // Runs once after the loop, using whatever the GameSDK strings hold at that
                    // point.
                    SetDefaultDeskConfig();
                }
            }
        }
        else
        {
            // Hiding before the message box also stops any other coroutine this component is
            // running.
            Debug.LogError("请求创建配置出错 :" + www.error);
            Hide();
            UIMsgBox.ShowMsgBox("[7e5023FF]读取房间配置失败[-]");
        }
    }
    /// <summary>
    /// Turns the '#'-separated GameSDK strings into the local lists, shows the toggles they name,
    /// and applies the defaults string by simulating clicks through ToggleOnClick.
    /// </summary>
    void SetDefaultDeskConfig()
    {
        // Entry i enables togDifen[i]. For example, "5#10#20" adds three entries and shows all
        // three toggles.
        string[] lsDifenCount = GameSDK.lsDifen.Split('#');
        for (int i = 0; i < lsDifenCount.Length; i++)
        {
            lsDifen.Add(lsDifenCount[i]);
            togDifen[i].gameObject.SetActive(true);
        }
        string[] lsJushuCount = GameSDK.lsJushu.Split('#');
        for (int i = 0; i < lsJushuCount.Length; i++)
        {
            lsJushu.Add(lsJushuCount[i]);
            togJushu[i].gameObject.SetActive(true);
        }
        string[] lsYuanbaoCount = GameSDK.lsYuanbao.Split('#');
        for (int i = 0; i < lsYuanbaoCount.Length; i++)
        {
            lsYuanbao.Add(lsYuanbaoCount[i]);
        }
        // Pay type values are one-based, so "1#2" enables togPayType[0] and togPayType[1].
        string[] lsPayTypeCount = GameSDK.lsPayType.Split('#');
        for (int i = 0; i < lsPayTypeCount.Length; i++)
        {
            lsPayType.Add(lsPayTypeCount[i]);
            int index = int.Parse(lsPayTypeCount[i]);
            togPayType[index - 1].gameObject.SetActive(true);
        }
        string[] lsAAYuanbaoCount = GameSDK.lsAAYuanbao.Split('#');
        for (int i = 0; i < lsAAYuanbaoCount.Length; i++)
        {
            lsAAYuanbao.Add(lsAAYuanbaoCount[i]);
        }
        string[] lsBankerBaseScoreCount = GameSDK.lsBaseScore.Split('#');

        for (int i = 0; i < lsBankerBaseScoreCount.Length; i++)
        {
            // Collection stops at the first empty field or once there is one entry for each of the
            // four labels. For example, "0#1#2#3#4" keeps only "0#1#2#3".
            if (lsBankerBaseScoreCount[i] == string.Empty)
            {
                break;
            }
            else
            {
                lsBankerBaseScore.Add(lsBankerBaseScoreCount[i]);
            }
            if (lsBankerBaseScore.Count >= lbBankerBaseScore.Length)
            {
                break;
            }
        }
        string[] lsRateTypeCount = GameSDK.lsRateType.Split('#');
        List<string> rateNames = new List<string>();
        for (int i = 0; i < lsRateTypeCount.Length; i++)
        {
            lsRateTypeArray.Add(lsRateTypeCount[i]);
            // Each rate value is parsed to index sRate. With "0#1" the popup receives both texts
            // in that order.
            rateNames.Add(sRate[int.Parse(lsRateTypeCount[i])]);
        }
        popRateType.SetRate(rateNames);

        string[] lsBankerCount = GameSDK.lsBankerType.Split('#');
        for (int i = 0; i < togBankerRule.Length; i++)
        {
            togBankerRule[i].gameObject.SetActive(false);
        }
        // All banker rule toggles are hidden first, and then only those named are shown. Values
        // are zero-based toggle indices, so "0#2" shows rule0 and rule2 before the grid is
        // repositioned.
        for (int i = 0; i < lsBankerCount.Length; i++)
        {
            lsBankerArray.Add(lsBankerCount[i]);
            togBankerRule[int.Parse(lsBankerCount[i])].gameObject.SetActive(true);
        }
        gdBankerRule.Reposition();

        for (int i = 0; i < togLaizi.Length; i++)
        {
            togLaizi[i].gameObject.SetActive(true);
        }

        string[] defaultSetting = GameSDK.lsDefault.Split('#');
        // Defaults are applied only when the default string has at least seven fields. Index 0 is
        // not read. Fields 1 to 6 are difen, jushu, yuanbao, banker, rate and pay type. Field 7,
        // the banker base score index, is optional.
        if (defaultSetting.Length > 6)
        {
            string difen = defaultSetting[1];
            // A default that is not in the list falls back to position 0.
            difenIndex = GetIndexByList(difen, lsDifen);
            ToggleOnClick(togDifen[difenIndex].gameObject);
            string jushu = defaultSetting[2];
            string yuanbao = defaultSetting[3];
            jushuIndex = GetIndexByList(jushu, lsJushu);
            for (int i = 0; i < lsDifen.Count; i++)
            {
                // Each difen label reads "value/double". For example, "5" shows "5/10". The banker
                // click further down may rewrite these labels.
                togDifen[i].FindChild("Label").GetComponent<UILabel>().text = lsDifen[i] + "/" + (int.Parse(lsDifen[i]) * 2);
            }
            for (int i = 0; i < lbJushu.Length; i++)
            {
                togJushu[i].value = false;
                if (i < lsJushu.Count)
                {
                    lbJushu[i].text = string.Format("{0}局", lsJushu[i]);
                    if (jushuIndex == i)
                    {
                        ToggleOnClick(togJushu[i].gameObject);
                    }
                }
            }
            // The first yuanbao label shows lsYuanbao and the second shows lsAAYuanbao, both at
            // the default jushu position, so both lists need at least jushuIndex + 1 entries.
            for (int i = 0; i < lbYuanbao.Length; i++)
            {
                lbYuanbao[i].text = string.Format(i == 0 ? "(      {0})" : "(每人      {0})", i == 0 ? lsYuanbao[jushuIndex] : lsAAYuanbao[jushuIndex]);
            }
            for (int i = 0; i < lsBankerBaseScore.Count; i++)
            {
                if (lsBankerBaseScore[i] == "0")
                {
                    lbBankerBaseScore[i].text = "无";
                }
                else
                {
                    // The banker base label is multiplier times the selected difen. For example,
                    // "2" with difen "5" shows "10", and "0" shows "无". CreatVIPDesk later sends
                    // this label text.
                    lbBankerBaseScore[i].text = (int.Parse(lsBankerBaseScore[i]) * int.Parse(lsDifen[difenIndex])).ToString();
                }
                togBankerBaseScore[i].gameObject.SetActive(true);
            }

            // The banker default is a raw toggle index. It is clicked after the difen labels are
            // set, so its label format is the one left showing.
            string banker = defaultSetting[4];
            bankerIndex = int.Parse(banker);
            ToggleOnClick(togBankerRule[bankerIndex].gameObject);

            // The rate default is an index into lsRateTypeArray and into the popup's items, not a
            // raw rate value.
            string rate = defaultSetting[5];
            rateIndex = int.Parse(rate);
            popRateType.SetDefaultItem(rateIndex);

            string paytype = defaultSetting[6];
            // The pay type default is one-based. For example, "2" selects togPayType[1].
            paytypeIndex = int.Parse(paytype) - 1;
            ToggleOnClick(togPayType[paytypeIndex].gameObject);
            // Without this optional field, baseScoreIndex keeps its value and no base score toggle
            // is clicked.
            if (defaultSetting.Length > 7)
            {
                string baseScore = defaultSetting[7];
                baseScoreIndex = int.Parse(baseScore);
                ToggleOnClick(togBankerBaseScore[baseScoreIndex].gameObject);
            }

            // The limit default is always the last of the four limit toggles, whatever the config
            // says.
            getBankerLimitIndex = 3;
            ToggleOnClick(togGetBankerRateLimit[getBankerLimitIndex].gameObject);

            // Only togOther[1] is clicked here. Since the other-option group is multi-select, this
            // only recolours its label from its current value.
            ToggleOnClick(togOther[1].gameObject);
        }
    }

    /// <summary>
    /// Linear search for an exact string match. Returns the first match, or 0 when nothing matches
    /// or the list is empty.
    /// </summary>
    int GetIndexByList(string str, List<string> strList)
    {
        for (int i = 0; i < strList.Count; i++)
        {
            if (str.Equals(strList[i]))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// A single handler for every toggle. The clicked object is compared against each group in
    /// turn. Single-choice groups clear all their entries before marking one, while multi-select
    /// groups only recolour the clicked label.
    /// </summary>
    void ToggleOnClick(GameObject go)
    {
        // Selecting a jushu entry also refreshes both yuanbao labels, since the cost shown depends
        // on jushuIndex.
        for (int i = 0; i < togJushu.Length; i++)
        {
            if (go == togJushu[i].gameObject)
            {
                for (int j = 0; j < togJushu.Length; j++)
                {
                    togJushu[j].value = false;
                    togJushu[j].FindChild("Label").GetComponent<UILabel>().color = normalColor;
                }
                togJushu[i].value = true;
                togJushu[i].FindChild("Label").GetComponent<UILabel>().color = selectedColor;
                jushuIndex = i;
                for (int j = 0; j < lbYuanbao.Length; j++)
                {
                    lbYuanbao[j].text = string.Format(j == 0 ? "(      {0})" : "(每人      {0})", j == 0 ? lsYuanbao[jushuIndex] : lsAAYuanbao[jushuIndex]);
                }
            }
        }
        // Pay type selection also colours the matching yuanbao label, so togPayType and lbYuanbao
        // must stay the same length.
        for (int i = 0; i < togPayType.Length; i++)
        {
            if (go == togPayType[i].gameObject)
            {
                for (int j = 0; j < togPayType.Length; j++)
                {
                    togPayType[j].value = false;
                    togPayType[j].FindChild("Label").GetComponent<UILabel>().color = normalColor;
                    lbYuanbao[j].color = normalColor;
                }
                togPayType[i].value = true;
                togPayType[i].FindChild("Label").GetComponent<UILabel>().color = selectedColor;
                lbYuanbao[i].color = selectedColor;
                paytypeIndex = i;
            }
        }
        // Changing difen recomputes every banker base label as multiplier times the new difen. For
        // example, multiplier "3" with difen "10" gives "30", and a product of 0 shows "无".
        for (int i = 0; i < togDifen.Length; i++)
        {
            if (go == togDifen[i].gameObject)
            {
                for (int j = 0; j < togDifen.Length; j++)
                {
                    togDifen[j].value = false;
                    togDifen[j].FindChild("Label").GetComponent<UILabel>().color = normalColor;
                }
                togDifen[i].value = true;
                togDifen[i].FindChild("Label").GetComponent<UILabel>().color = selectedColor;
                for (int j = 0; j < lsBankerBaseScore.Count; j++)
                {
                    int baseScore = int.Parse(lsBankerBaseScore[j]) * int.Parse(lsDifen[i]);
                    togBankerBaseScore[j].FindChild("Label").GetComponent<UILabel>().text = baseScore == 0 ? "无" : baseScore.ToString();
                }
                difenIndex = i;
            }
        }
        // Records the selected banker base toggle. CreatVIPDesk reads that toggle's label text,
        // not this index's list value.
        for (int i = 0; i < togBankerBaseScore.Length; i++)
        {
            if (go == togBankerBaseScore[i].gameObject)
            {
                for (int j = 0; j < togBankerBaseScore.Length; j++)
                {
                    togBankerBaseScore[j].value = false;
                    togBankerBaseScore[j].FindChild("Label").GetComponent<UILabel>().color = normalColor;
                }
                togBankerBaseScore[i].value = true;
                togBankerBaseScore[i].FindChild("Label").GetComponent<UILabel>().color = selectedColor;
                baseScoreIndex = i;
            }
        }
        // The limit index is sent as getBankerLimitIndex + 1, and only when the banker type is
        // KanPai.
        for (int i = 0; i < togGetBankerRateLimit.Length; i++)
        {
            if (go == togGetBankerRateLimit[i].gameObject)
            {
                for (int j = 0; j < togGetBankerRateLimit.Length; j++)
                {
                    togGetBankerRateLimit[j].value = false;
                    togGetBankerRateLimit[j].FindChild("Label").GetComponent<UILabel>().color = normalColor;
                }
                togGetBankerRateLimit[i].value = true;
                togGetBankerRateLimit[i].FindChild("Label").GetComponent<UILabel>().color = selectedColor;
                getBankerLimitIndex = i;
            }
        }
        // The other banker rule toggles are not cleared here. The grid is repositioned and the
        // scroll view reset after the selection changes.
        for (int i = 0; i < togBankerRule.Length; i++)
        {
            if (go == togBankerRule[i].gameObject)
            {
                bankerIndex = i;
                togBankerRule[i].value = true;
                gdCenter.Reposition();
                svCenter.ResetPosition();
                // Under DaHunZhan the difen labels show the plain value. Under any other rule they
                // show "value/double".
                for (int j = 0; j < togDifen.Length; j++)
                {
                    togDifen[j].FindChild("Label").GetComponent<UILabel>().text = (i == (int)BrankerType.DaHunZhan) ? lsDifen[j] : lsDifen[j] + "/" + (int.Parse(lsDifen[j]) * 2);
                }
                // togOther[0] is moved to a different x position depending on whether the rule is
                // Free.
                if (i == (int)BrankerType.Free)
                {
                    togOther[0].gameObject.transform.localPosition = new Vector3(117, 0);
                }
                else
                {
                    togOther[0].gameObject.transform.localPosition = new Vector3(350, 0);
                }
            }
        }

        // The multi-select groups below colour the clicked label from the toggle's current value.
        for (int i = 0; i < togLaizi.Length; i++)
        {
            if (go == togLaizi[i].gameObject)
            {
                togLaizi[i].FindChild("Label").GetComponent<UILabel>().color = (togLaizi[i].value) ? selectedColor : normalColor;
            }
        }

        for (int i = 0; i < togSpecialPatternType.Length; i++)
        {
            if (go == togSpecialPatternType[i].gameObject)
            {
                togSpecialPatternType[i].FindChild("Label").GetComponent<UILabel>().color = (togSpecialPatternType[i].value) ? selectedColor : normalColor;
            }
        }

        for (int i = 0; i < togOther.Length; i++)
        {
            if (go == togOther[i].gameObject)
            {
                togOther[i].FindChild("Label").GetComponent<UILabel>().color = (togOther[i].value) ? selectedColor : normalColor;
            }
        }
    }
    /// <summary>
    /// Shows the wait UI with a 15-second callback that shows a network failure box, then starts
    /// the create request.
    /// </summary>
    void CreatDeskOnClick(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        _UILoadWait.ShowWaitingMsg(string.Empty, 15, () => {
            UIMsgBox.ShowMsgBox("[7e5023FF]网络连接异常，无法创建房间。请检查网络连接[-]");
            _UILoadWait.HideUI();
        });
        StartCoroutine(CreatVIPDesk());
    }
    /// <summary>
    /// Posts the create request with the chosen options. The arguments string has thirteen
    /// '#'-separated fields, in the order printed by the log line below.
    /// </summary>
    private IEnumerator CreatVIPDesk()
    {
        WWWForm form = new WWWForm();
        form.AddField("gameid", GameConfig.GameId);
        form.AddField("username", GameSDK.GetUid(MessageLogic.MyGameInfo.userid));
        form.AddField("groupid", "0");
        form.AddField("tableName", "0");
        form.AddField("bnear", "0");
        Debug.Log("牛牛类型#选庄类型#倍率类型#底分#局数#钻石#支付类型#ip限制#定庄底分#明牌抢庄最高倍数#高级选项#特殊牌型#癞子");
        // For example, with difen "5", jushu "10" and paytypeIndex 0, fields 4 to 7 read
        // "5#10#<lsYuanbao[jushuIndex]>#1". Field 8 is always 0, and field 9 is the selected base
        // label with '无' replaced by '0'.
        string args = GameSDK.playType + "#" + bankerIndex + "#" + lsRateTypeArray[rateIndex] + "#" + lsDifen[difenIndex] + "#" + lsJushu[jushuIndex] + "#" + (paytypeIndex == 0 ? lsYuanbao[jushuIndex] : lsAAYuanbao[jushuIndex]) + "#" + (paytypeIndex + 1) + "#" + 0 + "#" + ((Utility.FindChild(togBankerBaseScore[baseScoreIndex], "Label").GetComponent<UILabel>().text).Replace('无', '0')) + "#" + (bankerIndex == (int)BrankerType.KanPai ? getBankerLimitIndex + 1 : 1) + "#" + GetOtherSetting() + "#" + GetSpecialPatternSetting() + "#" + GetLaiziSetting();
        Debug.Log("发送创建房间数据:" + args);
        form.AddField("arguments", args);
        WWW www = new WWW(GameConfig.URL_CreatDesk, form);
        yield return www;
        // A transport error hides the wait UI and shows a box while keeping the dialog open, so
        // the user can retry.
        if (!string.IsNullOrEmpty(www.error))
        {
            _UILoadWait.HideUI();
            Debug.LogError("CreatVIPDesk Error :" + www.text);
            UIMsgBox.ShowMsgBox("[7e5023FF]网络连接异常，无法创建房间。请检查网络连接[-]");
        }
        else
        {
            Debug.Log("CreatVIPDesk result=" + www.text);
            JsonData jsdArray = JsonMapper.ToObject(www.text);
            string result = jsdArray["result"].ToString();
            // On "200" the record is the table id, which is handed to MessageLogic. The wait UI is
            // not hidden on this path.
            if (result.Equals("200"))
            {
                JsonData jsdList = jsdArray["record"];
                string tableID = jsdList.ToString();
                MessageLogic.SendMsg_2_106(tableID);
            }
            else
            {
                // For each of the four listed codes the message box is followed by hiding the
                // dialog. Any other code keeps the dialog open.
                _UILoadWait.HideUI();
                if (result.Equals("90003"))
                {
                    UIMsgBox.ShowMsgBox("[7e5023FF]您创建的牌桌数量已达上限。[-]");
                    this.Hide();
                }
                else if (result.Equals("90004"))
                {
                    UIMsgBox.ShowMsgBox("[7e5023FF]服务器即将进行维护，请您稍事休息。[-]");
                    this.Hide();
                }
                else if (result.Equals("90001"))
                {
                    // The callback of this message box opens the shop.
                    UIMsgBox.ShowMsgBox("[7e5023FF]您当前钻石不足，无法创建房间。[-]", () => { UIShop.Self.Show(); });
                    this.Hide();
                }
                else if (result.Equals("90005"))
                {
                    UIMsgBox.ShowMsgBox("[7e5023FF]网络连接异常，无法创建房间。请检查网络连接[-]");
                    this.Hide();
                }
                else
                {
                    UIMsgBox.ShowMsgBox("[7e5023FF]创建牌桌失败。[-]");
                }
            }
        }
    }

    void CloseOnClick(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        Hide();
    }
    void TipsOnClick(GameObject go)
    {
        objTipsContent1.SetActive(!objTipsContent1.activeSelf);
    }
    void Tips2OnClick(GameObject go)
    {
        objTipsContent2.SetActive(!objTipsContent2.activeSelf);
    }
    void OnChangeRateType()
    {
    }

    /// <summary>
    /// Packs togOther into bits, with toggle i at bit i. Bit 1 is forced to 0 under the Free rule.
    /// For example, all three on gives 7, or 5 under Free.
    /// </summary>
    int GetOtherSetting()
    {
        int value = 0;
        for (int i = togOther.Length - 1; i >= 0; i--)
        {
            value += ((i == 1 && bankerIndex == (int)BrankerType.Free) ? 0 : (togOther[i].value ? 1 : 0));
            if (i > 0)
            {
                value = value << 1;
            }
        }
        return value;
    }

    /// <summary>
    /// Packs togSpecialPatternType with the first toggle in the highest bit, the reverse of
    /// GetOtherSetting. For example, only [0] on gives 4, and only [2] on gives 1.
    /// </summary>
    int GetSpecialPatternSetting()
    {
        int value = 0;
        for (int i = 0; i < togSpecialPatternType.Length; i++)
        {
            value += togSpecialPatternType[i].value ? 1 : 0;
            if (i < togSpecialPatternType.Length - 1)
            {
                value = value << 1;
            }
        }
        return value;
    }

    /// <summary>
    /// Packs togLaizi with [0] in bit 1 and [1] in bit 0. For example, both on gives 3, and only
    /// [0] on gives 2.
    /// </summary>
    int GetLaiziSetting()
    {
        int value = 0;
        for (int i = 0; i < togLaizi.Length; i++)
        {
            value += togLaizi[i].value ? 1 : 0;
            if (i < togLaizi.Length - 1)
            {
                value = value << 1;
            }
        }
        return value;
    }
    /// <summary>
    /// Shows or hides the banker base score row.
    /// </summary>
    void SetBaseScore(bool isShow)
    {
        if (isShow)
        {
            objBaseScore.SetActive(true);
        }
        else
        {
            objBaseScore.SetActive(false);
        }

    }
    /// <summary>
    /// Returns the position of cur in sRate, or 0 when it is not found.
    /// </summary>
    int GetPopupListIndex(string cur)
    {
        for (int i = 0; i < sRate.Length; i++)
        {
            if (cur.Equals(sRate[i]))
            {
                return i;
            }

        }
        return 0;
    }

    /// <summary>
    /// Sets the rate position that CreatVIPDesk uses to index lsRateTypeArray. It is not
    /// range-checked here.
    /// </summary>
    public void SetRateIndex(int index)
    {
        rateIndex = index;
    }

}
