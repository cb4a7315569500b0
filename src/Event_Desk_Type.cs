/// <summary>
/// Desk.event_Desk 的类型, apart from the DeskEvent values on the same channel.
/// </summary>
public static class Event_Desk_Type
{
    public const int DeskFull = 100;
    public const int PlayerLeft = 101;
}
