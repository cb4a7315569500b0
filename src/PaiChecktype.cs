/// <summary>
/// 牌的检查方式
/// </summary>
public enum PaiChecktype
{
    NONE = 0,
    TIMCHECK = 1
}
