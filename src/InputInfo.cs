/// <summary>
/// 充值信息
/// </summary>
public class InputInfo
{
	//入坐要的金额
	public int money;
	//入坐的类型 1、跟庄玩 2、VIP玩 3 土豪玩
	public int level;
	//是不是游戏币扣配额
	public int givetype;
	//转赠的金额
	public long givevalue;
	//用户的游戏币
	public long coin;
	//描述
	public int descindex;
}
