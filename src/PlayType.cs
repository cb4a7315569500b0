/// <summary>
/// 玩法
/// </summary>
public enum PlayType
{
    SanGong = 0,    //三公
    JinHua = 1      //三公加金花
}
