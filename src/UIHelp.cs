/*
 * Runs the help panel: Start registers the first instance, caches the menu toggle and the content
 * scroll view, wires the close button and hides the panel. Show opens it with the base menu toggle
 * selected, and BtnOnClick scrolls the content back to its starting position after a short delay.
 */
using UnityEngine;
//UIHelp

public class UIHelp : MonoBehaviour
{
    public static  UIHelp  Self;

   UIToggle togHelp;
    GameObject btnClose;          //返回大厅
    UIScrollView svHelp;
    int selectedIndex;

    public UIHelp()
    {
      
    }

    void Start()
    {
        // Only the first instance registers as Self and hides itself; a later one keeps its fields
        // unset and stays active.
        if (Self == null)
        {
            Self = this;

            btnClose = transform.Find("Bg/TitleBg/BtnClose").gameObject;
            togHelp = transform.Find("Left/Menu/Grid/baseBtn").GetComponent<UIToggle>();
            svHelp = transform.Find("Content/Content").GetComponent<UIScrollView>();

            UIEventListener.Get(btnClose.gameObject).onClick = Close;

            Hide();
        }

    }

    public void BtnOnClick()
    {
        // The scroll reset is deferred by 0.01 s through MessageLogic.ActionLater and is not done
        // in the same call.
        MessageLogic.ActionLater(0.01f, delegate ()
        {
            if (svHelp)
            {
                svHelp.ResetPosition();
            }
            else
            {
                // Fallback lookup with the path used in Start.
                transform.Find("Content/Content").GetComponent<UIScrollView>().ResetPosition();
            }
        });
    }

    void Close(GameObject obj)
    {
        Hide();
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public  void Hide()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 显示界面
    /// </summary>
    public  void Show()
    {
        gameObject.SetActive(true);

        // Setting the toggle each time Show runs selects the base help section again on every
        // opening.
        togHelp.value = true;
    }
}
