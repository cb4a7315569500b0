/// <summary>
/// 三公牌型. DianN is N points, SANGONG three face cards; the special hands are above 10.
/// </summary>
public enum Paitype
{
    NONE = 0,
    Dian1 = 1,
    Dian2 = 2,
    Dian3 = 3,
    Dian4 = 4,
    Dian5 = 5,
    Dian6 = 6,
    Dian7 = 7,
    Dian8 = 8,
    Dian9 = 9,
    SANGONG = 10,
    SANTIAO = 11,
    BAOSAN = 12
}
