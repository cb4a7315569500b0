using UnityEngine;

/// <summary>
/// 房间规则提示: the rules of the room, shown on the table once they are set.
/// </summary>
public class UIPatternTip2 : MonoBehaviour
{
    public static UIPatternTip2 Self;

    /// <summary>
    /// 特殊牌型开关, from the special-pattern bits (the first option in the highest bit)
    /// </summary>
    public bool[] bPattern = new bool[3];

    UILabel lbBrankerType;
    UILabel lbDifen;
    UILabel lbPayType;
    UILabel lbRateRule;
    UILabel lbSpecial;

    UIPatternTip2()
    {
        Self = this;
    }

    void Awake()
    {
        lbBrankerType = transform.Find("BrankerType").GetComponent<UILabel>();
        lbDifen = transform.Find("Difen").GetComponent<UILabel>();
        lbPayType = transform.Find("PayType").GetComponent<UILabel>();
        lbRateRule = transform.Find("RateRule").GetComponent<UILabel>();
        lbSpecial = transform.Find("Special").GetComponent<UILabel>();
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetBrankerType(BrankerType type)
    {
        gameObject.SetActive(true);
        lbBrankerType.text = BrankerTypeName.GetTypeName(type);
    }

    /// <summary>
    /// 底分: "x/2x", or only x when there is no banker
    /// </summary>
    public void SetDifen(int difen, BrankerType type)
    {
        lbDifen.text = "底分：" + (type == BrankerType.DaHunZhan ? difen.ToString() : difen + "/" + (difen * 2));
    }

    public void SetOtherOption(byte payType, byte otherOptions)
    {
        lbPayType.text = (payType == 1 ? "房主开" : "AA开") + (otherOptions != 0 ? "，其他：" + otherOptions : string.Empty);
    }

    public void SetRateRule(byte rateRule)
    {
        lbRateRule.text = "倍率规则：" + rateRule;
    }

    public void SetSpecial(byte specialPattern, byte laizi)
    {
        for (int i = 0; i < bPattern.Length; i++)
        {
            bPattern[i] = (specialPattern & (1 << (bPattern.Length - 1 - i))) != 0;
        }
        lbSpecial.text = (specialPattern != 0 ? "特殊牌型：" + specialPattern : string.Empty) + (laizi != 0 ? " 癞子：" + laizi : string.Empty);
    }
}
