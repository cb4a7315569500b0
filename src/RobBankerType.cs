/// <summary>
/// 定庄方式, the second byte of 4_16.
/// </summary>
public static class RobBankerType
{
    public const byte CANCEL_ROB_BANKER = 1;    //无人抢庄
    public const byte BEI_SHU = 2;              //倍数相同随机
}
