using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 滚动文字: texts cross the strip from right to left one after another; a looping text comes
/// back whenever nothing else waits.
/// </summary>
public class UIRollText : MonoBehaviour
{
    /// <summary>
    /// 滚动区域宽度
    /// </summary>
    public int width = 600;

    /// <summary>
    /// 每秒移动的距离
    /// </summary>
    public float speed = 100f;

    UILabel lbText;
    Queue<string> texts = new Queue<string>();
    string loopText;
    bool isRolling;

    public void Init()
    {
        lbText = transform.Find("Label").GetComponent<UILabel>();
        lbText.text = string.Empty;
    }

    public void AddText(string text, bool isLoop)
    {
        if (isLoop)
        {
            loopText = text;
        }
        else
        {
            texts.Enqueue(text);
        }
        gameObject.SetActive(true);
    }

    public void CloseRoll()
    {
        texts.Clear();
        loopText = null;
        isRolling = false;
        lbText.text = string.Empty;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (!isRolling)
        {
            string next = texts.Count > 0 ? texts.Dequeue() : loopText;
            if (next == null)
            {
                CloseRoll();
                return;
            }
            lbText.text = next;
            lbText.transform.localPosition = new Vector3(width / 2, 0);
            isRolling = true;
        }
        lbText.transform.localPosition -= new Vector3(speed * Time.deltaTime, 0);
        // Each character is taken as 24 wide, so a text has left once its end passed the left edge.
        if (lbText.transform.localPosition.x < -width / 2 - lbText.text.Length * 24)
        {
            isRolling = false;
        }
    }
}
