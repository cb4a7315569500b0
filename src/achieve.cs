/// <summary>
/// 成就数据
/// </summary>
public class achieve
{
    /// <summary>
    /// Pairs an integer id with a long value; both default to zero.
    /// </summary>
    public int id;
    public long val;
}
