#region 模块信息
/**************************************************************************
 * 模块说明：消息
 * 
 * 创建时间：2015.11.02
 * 
 * 版本号：V1.0.0
 *************************************************************************/
#endregion
using UnityEngine;

public class MsgItem : MonoBehaviour
{
    private string title;
    private string time;
    private string content;
    private bool visible;

    private UILabel titleLabel;
    private UILabel contentLabel;
    private UILabel timeLabel;
    private UILabel authorLabel;

    private bool isInit = false;

    /// <summary>
    /// Captured once from the time label's original position, so that repeated content changes
    /// offset from the same point instead of accumulating.
    /// </summary>
    private Vector3 defaultPos;

    public string MsgTitle
    {
        get { return title; }
        // The label is set directly, so Init must have run before any of these setters.
        set
        {
            title = value;
            titleLabel.text = title;
        }
    }

    public string MsgTime
    {
        get { return time; }
        set
        {
            time = value;
            timeLabel.text = time;
        }
    }

    public string MsgContent
    {
        get { return content; }
        set
        {
            content = value;

            // Turns the "[ENTER]" markers into line breaks and each "[TAB]" into two ideographic
            // spaces (U+3000).
            string temp = content.Replace("[ENTER]", "\n");
            temp = temp.Replace("[TAB]", "\u3000\u3000");
            contentLabel.text = temp;

            int height = contentLabel.height;

            // The time label sits below the content by the content's rendered height, and the
            // author label 50 units further down; with defaultPos.y = 0 and height 120, time goes
            // to -120 and author to -170.
            timeLabel.transform.localPosition = new Vector3(defaultPos.x, defaultPos.y - contentLabel.height, 0);
            authorLabel.transform.localPosition = new Vector3(defaultPos.x, defaultPos.y - contentLabel.height - 50f, 0);

            authorLabel.text = string.Empty;
        }
    }

    public bool Visible
    {
        get { return visible; }
        set 
        {
            visible = value;
            this.gameObject.SetActive(visible);
        }
    }

    public void Init()
    {
        // The label lookups and defaultPos run only on the first call, while Clear runs every time
        // to reset the item.
        if (!isInit)
        {
            isInit = true;
            this.contentLabel = transform.Find("content").GetComponent<UILabel>();
            this.titleLabel = transform.Find("title").GetComponent<UILabel>();
            this.authorLabel = transform.Find("author").GetComponent<UILabel>();
            this.timeLabel = transform.Find("time").GetComponent<UILabel>();

            defaultPos = timeLabel.transform.localPosition;
        }

        // Clear empties all text, which moves the labels back to defaultPos through the MsgContent
        // setter, and then hides the item.
        Clear();
    }

    private void Clear()
    {
        this.MsgTime = string.Empty;
        this.MsgTitle = string.Empty;
        this.MsgContent = string.Empty;
        this.Visible = false;
    }
}
