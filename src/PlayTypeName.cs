/// <summary>
/// 玩法名称
/// </summary>
public static class PlayTypeName
{
    public static string GetPlayTypeName(PlayType type)
    {
        switch (type)
        {
            case PlayType.SanGong:
                return "三公";
            case PlayType.JinHua:
                return "三公金花";
            default:
                // Any PlayType other than SanGong and JinHua gives an empty string, not an
                // exception.
                return string.Empty;
        }
    }
}
