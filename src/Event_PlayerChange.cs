//玩家信息变化
public delegate void Event_PlayerChange(Player p, int type, long ovalue, long nvalue, string nick);
