//滚动聊天: the sender's seat index, 255 when the message is not from a seat
public delegate void Event_RollChat(int type1, int type2, byte playerIndex, string msg);
