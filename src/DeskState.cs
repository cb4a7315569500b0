/// <summary>
/// 桌子状态, sent by the server as a byte. Values above 10 mean a round is running.
/// </summary>
public enum DeskState
{
    D_STATE_WAIT_START = 0,
    D_STATE_GAMEIN = 11,
    D_STATE_WAIT_GAME_OK = 12,
    D_STATE_WAIT_QIANGZHUANG = 19,
    D_STATE_WAIT_QIANGZHUANG_OK = 20,
    D_STATE_WAIT_ZHUANGJIA_OK = 21,
    D_STATE_WAIT_XIAZHU = 30,
    D_STATE_WAIT_XIAZHU_OK = 31,
    D_STATE_WAIT_FAPAI = 40,
    D_STATE_WAIT_FAPAI_OK = 41,
    D_STATE_WAIT_LIANGPAI = 43,
    D_STATE_WAIT_LIANGPAI_OK = 44,
    D_STATE_WAIT_BIPAI = 50,
    D_STATE_GAMEOVER = 60
}
