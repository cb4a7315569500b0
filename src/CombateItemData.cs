/// <summary>
/// Holds one record of up to six players' names, user ids, scores and seat numbers, with playerNum
/// giving how many are used, plus strings describing how the table was created.
/// </summary>
public class CombateItemData
{
    public string[] names = new string[6];  //玩家名称
    public string[] uids = new string[6];  //玩家userId
    public string[] scores = new string[6];  //玩家分数
    public byte[] siteIds = new byte[6];  //玩家座位号
    public int playerNum;  //玩家人数

    //创建辅助信息
    public string offlinekey;
    public string date;
    public string ownerName;
    public string ownerUid;
    public string tableKey;
    public string playType;
    public string brankerType;
    public string payType;
    public string difen;
    public string rounds;
    public string bankerBaseScore;
}
