/*
 * Client-side record of one player: identifiers, server and client seat numbers, eight coin slots,
 * nickname, sex-dependent head and sound, and a state value. Setting coin slot 0, coin slot 1 or
 * Nick raises the static event_PlayerChange; the other setters only store the value. Clear resets
 * the player through those property setters, so listeners are also told about the coin and
 * nickname resets.
 */
using System;
using System.Collections.Generic;

/**
 *  玩家状态
 *  对应sp类中的成员变量 P_STATE
 */
public enum MeState
{
    P_STATE_NORMAL = 0, //正常状态
    P_STATE_GAINTIME = 1, //等待定时抢地主状态 
    P_STATE_PLAYINGTIME = 2, //等待玩牌状态
    P_STATE_MAXPOKER = 3, //最大牌状态（单出的情况下）
    P_STATE_DZ = 4, //该地主状态
    PU_STATE_ONGAIN = 5, //PU在抢地主状态 
    PU_STATE_ONPLAY = 6,  //PU在玩牌状态
    P_STATE_GAME = 7, //参与本局游戏
    P_STATE_LOOK_ON = 8 //旁观
};

//玩家的状态类
public class PlayState
{
    private UserState _playState;
    public const UserState playing = UserState.U_STATE_PLAY_GAME;
    public UserState playState
    {
        get { return _playState; }
        // Every assignment is logged, even when the value does not change.
        set { UnityEngine.Debug.Log("设置状态:" + value); _playState = value; }
    }
}
public class Player
{
    /// <summary>
    /// Sets the size of m_Coin and the upper bound that GetCoin checks.
    /// </summary>
    private const int CoinTypeNum = 8;

    /// <summary>
    /// Raised with the player, a code (0 or 1 for a coin slot, 10 for the nickname), two numbers
    /// and a text; coin changes pass the new value twice, and nickname changes pass 0, 0 and the
    /// new nickname.
    /// </summary>
    public static event Event_PlayerChange event_PlayerChange;

    public int Gameid;
    public int Deskid;
    public int Token;
    public int sp;
    public int LoginState;
    private MeState m_State;
    public int Ip; //玩家IP
    public int GameIP;
    public int GamePort;
    public string LoginCity;

    public int chatLevel;
    public int playerType;
    public long WinNum;
    public long LoseNum;
    public long DiBao;
    public long FangCard;
    public bool isOwner;
    public int PlatformType;
    //另外添加的变量
    public bool Enable; //是否可用
    public bool IsReConnect; //玩家是否重连中
    public bool IsFull;//人数已达到满员
    /// <summary>
    /// Starts at -1, but Clear sets it to 0, so a new player and a cleared one can be told apart;
    /// Uid only reads it.
    /// </summary>
    public int m_Uid = -1;//Uid
    public string shortNick;//名字过长后显示的名字
    public int HeadId
    {
        get { return m_HeadId; }
        set { m_HeadId = value; }
    }

    public string HeadImgName
    {
        // Sex values 0 and 1 give an "m" prefix and any other value gives "f"; for example, sex 2
        // with HeadId 7 gives "f7".
        get
        {
            if (m_sex < 2)
            {
                return "m" + HeadId.ToString();
            }
            else
            {
                return "f"+HeadId.ToString();
            }
        }
    }

    public int  Uid
    {
        get
        {
            return m_Uid;
        }
    }

    public Player()
    {
    }

    private string m_Nick = string.Empty; //玩家昵称
    /// <summary>
    /// 255 marks an unset seat, and Clear sets it back to 255.
    /// </summary>
    private byte m_Siteid = 255; //玩家的服务端座位(sp=>siteid)
    private byte m_sex = 0;
    public long[] m_Coin = new long[CoinTypeNum]; //玩家的金币
    private long m_GameWinNum = 0; //玩家那个房间这局的胜利局数
    private long m_GameLoseNum = 0; //玩家那个房间这局的失败局数
    private int m_HeadId; //玩家的头像

    /// <summary>
    /// Also starts at 255, but Clear does not reset it.
    /// </summary>
    private byte _PlayerIndex = 255; //玩家的客户端座位

    private int m_registTime;
    private int m_Title = 0;
    public List<achieve> achieve = new List<achieve>(); //玩家的成就信息

    public int RoomIndex = -1; //房间号

    public string UserName; //用户名
    public string Password; //用户密码
    public string mylocation;


    public byte PlayerIndex
    {
        get { return _PlayerIndex; }
        set
        {
            UnityEngine.Debug.Log(m_Uid + " 设置" + Nick + "PlayerIndex:" + value + "----------------------------------------------------------------------");
            _PlayerIndex = value;
        }
    }

    //ip 的文本形式
    public string IpStr
    {
        get
        {
            string ipText = "未知";
            try
            {
                // Ip holds the address bytes in the order they came in, as GameZXMath.IP2String reads
                // them.
                ipText = GameZXMath.IP2String(Ip);
            }
            catch (System.Exception)
            {
                UnityEngine.Debug.LogError("玩家的IP有问题nick:  " + Nick + "    ip: " + Ip);
            }
            return ipText;
        }
    }


    /// <summary>
    /// Linear search that returns the first entry with a matching id, or null when none matches.
    /// </summary>
    public achieve GetAchieveByID(int id)
    {
        for (int i = 0; i < achieve.Count; i++)
        {
            if (achieve[i].id == id) return achieve[i];
        }

        return null;
    }

    public UserDefPlayer UserPlayer = new UserDefPlayer();
    public PlayState playState = new PlayState();

    //use coinType get Cion;
    public long GetCoin(int coinType)
    {
        // Slot indexes of 8 or more return 0; negative indexes are not checked, so indexing the
        // array throws.
        if (coinType >= CoinTypeNum)
        {
            return 0;
        }
        else
        {
            return m_Coin[coinType];
        }
    }
    
    public int SoundID
    {
        get
        {
            // Row 0 for sex below 2, otherwise row 1; the column is Siteid modulo 4, so the unset
            // seat 255 reads column 3.
            if (m_sex < 2)
            {
                return GameConfig.PlayerSoundIndex[0, Siteid % 4];
            }
            else
            {
                return GameConfig.PlayerSoundIndex[1, Siteid % 4];
            }
        }
    }

    //金币类型：0表示银子，1表示钻石 2绿钻 3内存 4RMB
    public long m_Coin0
    {
        get { return m_Coin[0]; }
        set
        {
            // A value of 0 notifies even when unchanged, so Clear always reports coin 0; coin 1
            // below notifies only on a change.
            if (value == 0 || m_Coin[0] != value)
            {
                m_Coin[0] = value;
                if (event_PlayerChange != null)
                {
                    event_PlayerChange(this, 0, m_Coin[0] , m_Coin[0] ,String.Empty);
                }
            }
        }
    }

    public long m_Coin1
    {
        get { return m_Coin[1]; }
        set
        {
            if (m_Coin[1] != value)
            {
                m_Coin[1] = value;
                if (event_PlayerChange != null)
                {
                    event_PlayerChange(this, 1, m_Coin[1], m_Coin[1], String.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Slots 2 to 7 store the value without raising any event.
    /// </summary>
    public long m_Coin2
    {
        get { return m_Coin[2]; }
        set
        {
            if (m_Coin[2] != value)
            {
                m_Coin[2] = value;
            }
        }
    }

    public long m_Coin3
    {
        get { return m_Coin[3]; }
        set
        {
            if (m_Coin[3] != value)
            {
                m_Coin[3] = value;
            }
        }
    }

    public long m_Coin4
    {
        get { return m_Coin[4]; }
        set
        {
            if (m_Coin[4] != value)
            {
                m_Coin[4] = value;
            }
        }
    }

    public long m_Coin5
    {
        get { return m_Coin[5]; }
        set
        {
            if (m_Coin[5] != value)
            {
                m_Coin[5] = value;
            }
        }
    }

    public long m_Coin6
    {
        get { return m_Coin[6]; }
        set
        {
            if (m_Coin[6] != value)
            {
                m_Coin[6] = value;
            }
        }
    }

    public long m_Coin7
    {
        get { return m_Coin[7]; }
        set
        {
            if (m_Coin[7] != value)
            {
                m_Coin[7] = value;
            }
        }
    }

    public MeState State
    {
        get
        {
            return m_State;
        }
        set
        {
            if (m_State != value)
            {
                m_State = value;
            }
        }
    }

    public byte Siteid
    {
        get
        {
            return m_Siteid;
        }
        set
        {
            if (m_Siteid != value)
            {
                UnityEngine.Debug.Log("设置Player.Siteid:" + value + "*************************************************");
                m_Siteid = value;
            }
        }
    }

    public string Nick
    {
        get
        {
            return m_Nick;
        }
        set
        {
            // The raw value is compared with the stored trimmed value, so a name like "Tom\0"
            // differs from a stored "Tom" and still notifies; a null value throws at TrimEnd.
            if (m_Nick != value)
            {
                UnityEngine.Debug.Log("设置Nick:" + value + ".................................................." );
                m_Nick = value.TrimEnd('\0');
                // The short display name is built from the trimmed nickname with a limit of 8.
                shortNick = StringUtil.suitString(m_Nick, 8);
                m_Nick = value.TrimEnd('\0');

                if (event_PlayerChange != null)
                {
                    event_PlayerChange(this, 10, 0, 0, m_Nick);
                }
            }
        }
    }

    public long GameWinNum
    {
        get
        {
            return m_GameWinNum;
        }
        set
        {
            if (m_GameWinNum != value)
            {
                m_GameWinNum = value;
            }
        }
    }

    public long GameLoseNum
    {
        get
        {
            return m_GameLoseNum;
        }
        set
        {
            if (m_GameLoseNum != value)
            {
                m_GameLoseNum = value;
            }
        }
    }

    public byte Sex
    {
        get
        {
            return m_sex;
        }
        set
        {
            m_sex = value;
        }
    }

    public int Title
    {
        get
        {
            return m_Title;
        }
        set
        {
            if (m_Title != value)
            {
                m_Title = value;
            }
        }
    }

    public int RegisterTime
    {
        get
        {
            return m_registTime;
        }
        set
        {
            m_registTime = value;
        }
    }

    /// <summary>
    /// Leaves PlayerIndex, HeadId, RegisterTime, LoginCity, FangCard, isOwner, PlatformType,
    /// IsFull, achieve, playState, UserName, Password and mylocation unchanged.
    /// </summary>
    public void Clear()
    {
        UnityEngine.Debug.Log("清除座位号" + Siteid + " 的玩家信息");
        Gameid = 0;
        Deskid = 0;
        Token = 0;
        sp = 0;
        LoginState = 0;
        m_State = MeState.P_STATE_NORMAL;
        Ip = 0;
        GameIP = 0;
        GamePort = 0;
        m_Uid = 0;
        chatLevel = 0;
        playerType = 0;
        WinNum = 0;
        LoseNum = 0;
        DiBao = 0;
        Enable = false;
        IsReConnect = false;
        RoomIndex = -1;
        UserPlayer.Clear();

        // Going through the setters raises the coin 0 event every time, and the coin 1 event only
        // if that slot was non-zero.
        m_Coin0 = 0;
        m_Coin1 = 0;
        m_Coin2 = 0;
        m_Coin3 = 0;
        m_Coin4 = 0;
        m_Coin5 = 0;
        m_Coin6 = 0;
        m_Coin7 = 0;
        State = MeState.P_STATE_NORMAL;
        Siteid = 255;
        // Raises the nickname event only if a name was set; shortNick is rebuilt from the empty
        // name.
        Nick = string.Empty;
        GameWinNum = 0;
        GameLoseNum = 0;
        Sex = 0;
        Title = 0;
    }
}
