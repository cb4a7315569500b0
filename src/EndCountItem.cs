/*
 * Fills one row of the end-of-match summary: name through Utility.CutString with a limit of 8, id,
 * signed score, head image and owner mark. A badge and background are chosen from the winner/loser
 * code and from whether the row belongs to the local player. Non-positive scores pass through
 * OffsetWinLoseNum, which shifts each character after a minus sign by 17.
 */
using System;
using UnityEngine;

public class EndCountItem : MonoBehaviour
{
    UISprite spNick;
    UISprite spBg;
    UITexture texHead;
    UILabel lbName;
    UILabel lbId;
    UILabel lbScore;
    GameObject objOwner;

    Color cWin = new Color32(166, 10, 7, 255);
    Color cLose = new Color32(24, 153, 24, 230);

    void Awake()
    {
        spNick = transform.Find("Nick").GetComponent<UISprite>();
        spBg = transform.Find("Bg").GetComponent<UISprite>();
        texHead = transform.Find("Head").GetComponent<UITexture>();
        lbName = transform.Find("Name/Label").GetComponent<UILabel>();
        lbId = transform.Find("ID/Label").GetComponent<UILabel>();
        lbScore = transform.Find("Score/Label").GetComponent<UILabel>();
        objOwner = transform.Find("Owner").gameObject;
    }

    public void SetItem(string name, string id, long score, byte isBiggestWinnerOrLoser, bool isOwner = false)
    {
        lbName.text = Utility.CutString(name, 8, "...");
        lbId.text = id;
        lbScore.text = score > 0 ? "+" + Utility.ToDecimal(score) : OffsetWinLoseNum(Utility.ToDecimal(score));

        // The local player is recognised by comparing the id text with the player's uid rendered
        // as a string.
        bool isMine = id.Equals(Desk.Me.Uid.ToString());

        // Code 0 hides the badge, and codes 1 and 2 show different badges; any other code leaves
        // the badge and background as they were.
        switch (isBiggestWinnerOrLoser)
        {
            case 0:
                spNick.gameObject.SetActive(false);
                spBg.spriteName = isMine ? "bg_bjjs_per_mine" : "bg_bjjs_per";
                break;
            case 1:
                spNick.gameObject.SetActive(true);
                spNick.spriteName = "tips_dayingjia";
                spBg.spriteName = isMine ? "bg_bjjs_per_mine" : "bg_bjjs_per";
                break;
            case 2:
                spNick.gameObject.SetActive(true);
                spNick.spriteName = "tips_tuhao";
                spBg.spriteName = isMine ? "bg_bjjs_per_mine" : "bg_bjjs_per";
                break;
        }

        // int.Parse throws FormatException when id is not a whole number, so ids passed here must
        // be numeric.
        texHead.mainTexture = ImageFactory.Self.GetCacheImage(int.Parse(id));
        objOwner.SetActive(isOwner);
    }

    /// <summary>
    /// 输赢位数偏移17
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public string OffsetWinLoseNum(string num)
    {
        if (!num.Contains("-"))
        {
            return num;
        }
        // The first character is treated as the sign. For example, "-12" turns '1' (49) into 66,
        // 'B', and '2' into 'C', giving "-BC".
        char[] val = num.ToCharArray();
        string offsetStr = "-";
        for (int i = 1; i < val.Length; i++)
        {
            val[i] = Convert.ToChar(Convert.ToByte(val[i]) + 17);
            offsetStr += val[i];
        }
        return offsetStr;
    }
}
