/// <summary>
/// 选庄方式名称
/// </summary>
public static class BrankerTypeName
{
    public static string GetTypeName(BrankerType type)
    {
        switch (type)
        {
            case BrankerType.GuDing:
                return "固定庄家";
            case BrankerType.JiuDian:
                return "九点坐庄";
            case BrankerType.Free:
                return "自由抢庄";
            case BrankerType.KanPai:
                return "看牌抢庄";
            case BrankerType.DaHunZhan:
                return "大混战";
            default:
                // Any other BrankerType, including a number cast to the enum, gives an empty name
                // rather than an exception.
                return string.Empty;
        }
    }
}
