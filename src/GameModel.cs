/*
 * Holds per-room game state in a lazily created singleton, Self. reset clears this state between
 * rooms and also resets the banker index held by GameRun.
 */
using System.Collections.Generic;

public class GameModel {
    public static bool isAudioAuth = true; //授权是否成功开关
    /// <summary>
    /// 255 is the value that both this field and GameRun's bankerIndex return to in reset.
    /// </summary>
    public byte lastBankerIndex = 255;
    public List<byte> inGameIndexs = new List<byte>();
    public int playerNum;
    public int hadShowPokerPlayerNum;
    public bool isAllPlayerShowPoker;
    public bool isGameOverDismiss;
    public int ownerUid;
    public string ownerName;
    internal bool hadShowBankerPoker;
    public bool isHadEndterRoom;
    public bool needShowReport;

    internal bool isGameOver;

    private static GameModel _self;
    public static GameModel Self {
        get {
            if(_self == null) {
                _self = new GameModel();
            }
            return _self;
        }
    }

    /// <summary>
    /// The static isAudioAuth flag is not touched here, so it keeps its value across resets.
    /// </summary>
    public void reset() {
        isGameOver = false;
        needShowReport = false;
        hadShowBankerPoker = false;
        isAllPlayerShowPoker = false;
        ownerUid = 0;
        ownerName = string.Empty;
        playerNum = 0;
        hadShowPokerPlayerNum = 0;
        isGameOverDismiss = false;
        lastBankerIndex = 255;
        inGameIndexs.Clear();
        isHadEndterRoom = false;
        GameRun.Self.bankerIndex = 255;
    }

}
