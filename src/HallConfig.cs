#region 模块信息
/**************************************************************************
 * 模块说明：大厅配置信息
 * 
 * 创建时间：2015.11.2
 * 
 * 版本号：V1.0.0
 *************************************************************************/
#endregion
using UnityEngine;

public class HallConfig
{
    public static bool      UIFrmTimePrize_Enable 
#if UNITY_EDITOR_
        = true;
#else
        = false;
#endif

    public static bool      UIFrmChat_Enable = true;
    public static bool      UIFrmChatBtns_Enable = true;

    public const int        DESK_MINNUM = 2;
    public const int        DESK_MAXNUM = 6;
}
