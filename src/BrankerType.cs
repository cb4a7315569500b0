/// <summary>
/// 选庄方式. 0 is the fixed banker, where the owner sits and banks.
/// </summary>
public enum BrankerType
{
    GuDing = 0,     //固定庄家
    JiuDian = 1,    //九点坐庄
    Free = 2,       //自由抢庄
    KanPai = 3,     //看牌抢庄
    DaHunZhan = 4   //大混战, 无庄
}
