using UnityEngine;

/// <summary>
/// 座位上的牌型显示: the sangong pattern, with the jinhua pattern and the win per pattern in the
/// jinhua play type (as the round detail shows it).
/// </summary>
public class UIPatternType : MonoBehaviour
{
    /// <summary>
    /// 三公牌型 (Paitype)
    /// </summary>
    public byte patternIndex;

    /// <summary>
    /// 金花牌型, 255 when there is none
    /// </summary>
    public byte patternIndex_jinHua = 255;

    int playerIndex;
    UISprite spSanGong;
    UISprite spJinHua;
    UISprite spPoint;
    GameObject objCoin;
    UILabel lbCoinSanGong;
    UILabel lbCoinJinHua;

    void Awake()
    {
        spSanGong = transform.Find("pattern/pattern_sanGong").GetComponent<UISprite>();
        spJinHua = transform.Find("pattern/pattern_jinHua").GetComponent<UISprite>();
        spPoint = transform.Find("pattern/point").GetComponent<UISprite>();
        objCoin = transform.Find("Coin").gameObject;
        lbCoinSanGong = transform.Find("Coin/sanGong").GetComponent<UILabel>();
        lbCoinJinHua = transform.Find("Coin/jinHua").GetComponent<UILabel>();
        objCoin.SetActive(false);
    }

    /// <summary>
    /// 座位索引
    /// </summary>
    public void UpdateIndex(int index)
    {
        playerIndex = index;
    }

    public void SetPokerPattern(byte pattern, byte pattern_jinHua)
    {
        patternIndex = pattern;
        patternIndex_jinHua = pattern_jinHua;
        objCoin.SetActive(false);
    }

    public void ShowPokerPattern()
    {
        spSanGong.spriteName = "word_tx_point" + patternIndex;
        bool isJinHua = Desk.playType == PlayType.JinHua && patternIndex_jinHua != byte.MaxValue;
        spJinHua.gameObject.SetActive(isJinHua);
        spPoint.gameObject.SetActive(isJinHua);
        if (isJinHua)
        {
            spJinHua.spriteName = "word_tx_jh" + (patternIndex_jinHua + 1);
        }
    }

    /// <summary>
    /// 三公和金花的输赢
    /// </summary>
    public void SetCoin(int sanGong, int jinHua)
    {
        objCoin.SetActive(true);
        UIGlobal.SetLabel(lbCoinSanGong, sanGong);
        UIGlobal.SetLabel(lbCoinJinHua, jinHua);
    }
}
