/*
 * Drives the card-submit panel with two buttons: one plays a click sound and asks UIPoker to
 * submit the shown hand, the other asks UIPoker to show the hand-type hint. The panel starts
 * hidden after its first Start and is toggled through Show and Hide. A static, lazily built table
 * maps hand-type numbers to display text.
 */
using UnityEngine;
//UICommitPoker

public class UICommitPoker : MonoBehaviour
{
    public static  UICommitPoker  Self = null;
    /// <summary>
    /// Shared by every instance; filled on the first GetPaiTypeString call and reused after that.
    /// </summary>
    private static string[] PaiArrayStr;

    GameObject btnCommitPoker;                  //提交
    GameObject btnGetPatternTip;                // 获取提示


    void Start()
    {
        // Only the first instance to run Start registers as Self, looks up its buttons and wires
        // them; a later instance leaves its button fields unset and stays active.
        if (Self == null)
        {
            Self = this;

            btnCommitPoker = transform.Find("BtnCommitPoker").gameObject;
            btnGetPatternTip = transform.Find("BtnGetPatternTip").gameObject;
          

            UIEventListener.Get(btnCommitPoker).onClick = OnClick;
            UIEventListener.Get(btnGetPatternTip).onClick = OnClick;
        

            // The panel starts hidden, so it stays invisible until Show is called.
            gameObject.SetActive(false);

        }
       
    }

    void OnClick(GameObject go)
    {
        if (go == btnCommitPoker)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
            CommitMyPattern();
        }
        else if (go == btnGetPatternTip)
        {
            UIPoker.Self.ShowPaiType();
        }
    }

    public void CommitMyPattern()
    {
        UIPoker.Self.CommitShowPoker();
    }


    /// <summary>
    /// 显示界面
    /// </summary>
    public  void Show()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// 隐藏界面
    /// </summary>
    public  void Hide()
    {
        gameObject.SetActive(false);
   
    }


    /// <summary>
    /// Returns the display text for a hand-type number, or an empty string when type is negative or
    /// past the end of the table. For example, type 2 returns the third comma-separated entry of
    /// the PaiType string.
    /// </summary>
    private string GetPaiTypeString(int type)
    {
        string str = string.Empty;

        if (PaiArrayStr == null)
        {
            PaiArrayStr = GameString.cnString.PaiType.Split(',');
        }

        if (type >= 0 && type < PaiArrayStr.Length)
        {
            str = PaiArrayStr[type];
        }
        return str;
    }
}
