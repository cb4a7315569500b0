/// <summary>
/// 货币类型 (0-金币 3-奖金卡 5-钻石场 6-点券场 7-现金币场 11-5000金币场)
/// </summary>
public enum CoinType
{
}
