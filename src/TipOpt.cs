/// <summary>
/// 中间提示的编号, 0 to 17 (UIGameTips.ShowCenterTip). _C tips are for the player, _S tips for
/// the others.
/// </summary>
public enum TipOpt
{
    S_WAITXZ_C = 0,
    S_QIANGZHUANG2_C = 1,
    S_PREPARE_S = 2,
    S_OWNERSTART_S = 3,
    S_OWNERBANKER_C = 4,
    S_RANDOMBANKER_S = 5,
    S_WAITXZ2_C = 6,
    S_XIAZHU_C = 7,
    S_SHOWPOKER_C = 8,
    S_SHUNIU_S = 9,
    S_BEGINBIPAI_S = 10,
    S_OBERSERVE_S = 11,
    S_PLAYEXIT_S = 12,
    S_WAITNEXTTURN_C = 13,
    S_READY_NEXT_GAME_C = 14,
    S_PREPARE_C = 15,
    S_BUQIANG = 16,
    S_WAITXZ_S = 17
}
