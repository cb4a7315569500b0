/// <summary>
/// 桌子事件. DESK_EVENT_READ_ENTER_DESK is the byte the client sends with 4_1 and the server
/// echoes.
/// </summary>
public static class DeskEvent
{
    public const byte DESK_EVENT_OK = 0;
    public const byte DESK_EVENT_START = 1;
    public const byte DESK_EVENT_NO_LEFT_ROUNT = 2;
    public const byte DESK_EVENT_ROUND_OVER = 3;
    public const byte DESK_EVENT_ROUND = 4;
    public const byte DESK_EVENT_READ_ENTER_DESK = 20;
}
