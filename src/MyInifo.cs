/// <summary>
/// Holds account, session, server-address and coin values as public fields. Clear sets most of them
/// to zero, empty or false, but username, pid, qrToken, userHead and siteIndex keep their values
/// across a Clear.
/// </summary>
public class MyInifo
{
    public int gameid;
    private string _userid;
    public string userid
    {
        get { return _userid; }
        set { 
            this._userid = value;
        }
    }
    public string username = string.Empty;
    public string pwd = string.Empty;
    public string nick = string.Empty;
    public int token;
    public int uid;
    public int sp;
    public string pid = string.Empty;
    public string qrToken = string.Empty;
    public int ChatLevel;
    public string GameIP;
    public int GamePort;
    public bool IsLogin;
    public ulong userCoin;
    public uint userHead = 1;
    public string PhoneNum = string.Empty;
    public bool flgBindIdentity;

    public int siteIndex { get; set; }
    public void Clear()
    {
        
        this.gameid = 0;
        this.userid = string.Empty;
        this.pwd = string.Empty;
        this.nick = string.Empty;
        this.token = 0;
        this.uid = 0;
        this.sp = 0;
        this.ChatLevel = 0;
        this.GameIP = string.Empty;
        this.GamePort = 0;
        this.IsLogin = false;
        this.userCoin = 0;
        this.PhoneNum = string.Empty;
        this.flgBindIdentity = false;
    }
}
