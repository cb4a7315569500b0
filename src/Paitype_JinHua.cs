/// <summary>
/// 金花牌型, sent by the server as a byte; 255 means none.
/// </summary>
public enum Paitype_JinHua
{
}
