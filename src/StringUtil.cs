/*
 * Cuts text to a display width where characters above 127 count two columns, ending a cut with two
 * dots.
 */
using System.Text;

/// <summary>
/// 字符串工具
/// </summary>
public static class StringUtil
{
    /// <summary>
    /// 截取字符串使其显示宽度不超过len (a character beyond ASCII counts 2), ending the cut text
    /// with "..".
    /// </summary>
    public static string suitString(string str, int len)
    {
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }
        int width = 0;
        foreach (char c in str)
        {
            width += c > 127 ? 2 : 1;
        }
        if (width <= len)
        {
            return str;
        }
        StringBuilder sb = new StringBuilder();
        width = 0;
        foreach (char c in str)
        {
            int w = c > 127 ? 2 : 1;
            // Room is left for the dots: len 6 and "你好世界" (width 8) keep 你好 (4 columns), since 世
            // would reach 6, giving "你好..".
            if (width + w > len - 2)
            {
                break;
            }
            width += w;
            sb.Append(c);
        }
        return sb.Append("..").ToString();
    }
}
