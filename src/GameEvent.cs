/// <summary>
/// 游戏事件; READ and SHOW_POKER are the seat tips of UIGameTips.ShowPlayerTips.
/// </summary>
public static class GameEvent
{
    public const byte GAME_EVENT_READ = 5;
    public const byte GAME_EVENT_SHOW_POKER = 7;
    public const byte GAME_EVENT_SHOW_CARE_CARD = 8;
}
