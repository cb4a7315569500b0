/**
 * @brief 定义游戏用户的数据信息，棋牌游戏使用
 * 类型超出范围的对应  SP 中的成员 
 */
public class MyGameInfo
{
    // 基本信息
    public int gameid; //!< 游戏ID
    /// <summary>
    /// Clear sets userid to an empty string, not null.
    /// </summary>
    public string userid; //!< 用户帐号
    public string pwd = string.Empty; //!< 密码
    public string nick = string.Empty; //!< 用户昵称
    public int token; //!< token
    public int uid; //!< /用户ID
    public int sp; //!< 用户线号
    /// <summary>
    /// Both gameid and pid are reset by Clear.
    /// </summary>
    public int pid;     // 游戏ID
    public long agentId;   // 代理ID

    public int ChatLevel; //!< 聊天等级
    public string GameIP; //!< 游戏IP
    public int GamePort; //!< 游戏端口

    public bool IsLogin;//是否已经登录完成  
    public string PhoneNum = string.Empty;//手机号码  
    public bool flgBindIdentity;//是否绑定身份

    public MyGameInfo()
    {
    }
    /// <summary>
    /// Resets every field to empty or zero, including the password, so logging out wipes the stored
    /// login.
    /// </summary>
    public void Clear()
    {
        gameid = 0;
        userid = string.Empty;
        pwd = string.Empty;
        nick = string.Empty;
        token = 0;
        uid = 0;
        sp = 0;
        pid = 0;
        agentId = 0;
        ChatLevel = 0;
        GameIP = string.Empty;
        GamePort = 0;
        IsLogin = false;
        PhoneNum = string.Empty;
        flgBindIdentity = false;      
    }
}
