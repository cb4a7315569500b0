/// <summary>
/// 玩家状态, sent by the server as a byte. Spectators are at most 5, seated players above 5, and
/// players taking part in the current round 30 or more.
/// </summary>
public enum UserState
{
    U_STATE_INIT = 0,
    U_STATE_SIDE = 2,
    U_STATE_ENTERED = 3,
    U_STATE_EXITDESK = 4,
    U_STATE_IN_DESK = 10,
    U_STATE_READY = 20,
    U_STATE_OVER = 21,
    U_STATE_READINESS = 22,
    U_STATE_PLAY_GAME = 30,
    U_GETBANKER_MIN = 30,
    U_STATE_BET = 30,
    U_STATE_IN_GAME = 31,
    U_STATE_QIANGZHUANG = 32,
    U_STATE_WAIT_ZHUANGJIA_OK = 33,
    U_STATE_XIAZHU = 34,
    U_STATE_WAIT_FAPAI_OK = 35,
    U_STATE_LIANGPAI = 36,
    U_STATE_BIPAI = 37
}
