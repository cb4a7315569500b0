/// <summary>
/// 房间道具编号
/// </summary>
public enum GameTool
{
}
