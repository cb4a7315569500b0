/// <summary>
/// 玩家进出桌子, equal to the UserState values that GameRun switches on.
/// </summary>
public static class PlayerMsgType
{
    public const int JoinDesk = (int)UserState.U_STATE_ENTERED;
    public const int LeaveDesk = (int)UserState.U_STATE_EXITDESK;
}
