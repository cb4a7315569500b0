/*
 * Test behaviour that builds parts of a room description from the desk settings when it starts and
 * prints the list of enabled special hand patterns. Each frame it stores the screen position of a
 * left mouse click in label.
 */
using UnityEngine;

public class GetMousePos : MonoBehaviour
{
    //获取点击坐标位置  
    public Camera camera;
    public int a0, a1, a2;

    string label = "00000012345";
    // Use this for initialization
    void Start()
    {
        string baseText = "底分：{0}，{1}局，{2}，{3}，{4}，{5}。让我们斗起来！";
        string textPayType = Desk.PayType == 1 ? "房主开" : "AA开";
        string textBrankerType = UIGlobal.GetWordByBrankerType(Desk.brankerType);
        if (GameRun.Self.bankerBaseScore != 0)
        {
            textBrankerType += ",上庄分数:" + GameRun.Self.bankerBaseScore;
        }
        // The base score is shown as a pair, so BaseRate 5 gives "5/10", except for DaHunZhan,
        // where only the single rate is shown.
        string textBaseScores = Desk.BaseRate + "/" + (Desk.BaseRate * 2);
        if (Desk.brankerType == BrankerType.DaHunZhan)
        {
            textBaseScores = Desk.BaseRate.ToString();
        }
        string textCoinTimes = Desk.CoinRate == 0 ? "牛牛4倍" : "牛牛3倍";

        string pattern = (UIPatternTip2.Self.bPattern[0] == true ? "五花牛、" : string.Empty) +
                              (UIPatternTip2.Self.bPattern[1] == true ? "炸弹牛、" : string.Empty) +
                              (UIPatternTip2.Self.bPattern[2] == true ? "五小牛、" : string.Empty);
        // This drops the trailing separator: with the first and third patterns enabled, "五花牛、五小牛、"
        // becomes "五花牛、五小牛".
        if (pattern.Length > 0) pattern = pattern.Remove(pattern.Length - 1);
        print(pattern);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            label = Input.mousePosition.ToString();
        }
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 100), "GetiMage"))
        {

        }
    }
}
