/// <summary>
/// 提示类型: each is the TipOpt that UIGameTips.ShowCenterTip shows for it.
/// </summary>
public enum NoticeType
{
    ReadyGame = TipOpt.S_PREPARE_C,
    ReadyGame2 = TipOpt.S_READY_NEXT_GAME_C,
    ReadyGame3 = TipOpt.S_WAITNEXTTURN_C,
    /// <summary>
    /// ReadyGame3 and ReadyGame4 share one underlying value, so they compare equal and cannot be
    /// told apart at run time; the same holds for RobBanker and WaitRobBanker2, and for ReadyGame2
    /// and WaitReady.
    /// </summary>
    ReadyGame4 = TipOpt.S_WAITNEXTTURN_C,
    RobBanker = TipOpt.S_QIANGZHUANG2_C,
    WaitRobBanker2 = TipOpt.S_QIANGZHUANG2_C,
    NotRobAnyBanker = TipOpt.S_OWNERBANKER_C,
    RandomRobBanker = TipOpt.S_RANDOMBANKER_S,
    WaitXiaZhu = TipOpt.S_XIAZHU_C,
    WaitXiaZhu2 = TipOpt.S_WAITXZ_S,
    WaitXiaZhu3 = TipOpt.S_WAITXZ2_C,
    WaitShowPoker = TipOpt.S_SHOWPOKER_C,
    WaitOtherShowPoker = TipOpt.S_SHUNIU_S,
    WaitNext = TipOpt.S_BEGINBIPAI_S,
    WaitReady = TipOpt.S_READY_NEXT_GAME_C
}
