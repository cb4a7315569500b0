//滚动聊天
public delegate void Event_RollChat(int type1, int type2, byte range, string msg);
