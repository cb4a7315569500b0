/*
 * Slides a user-detail panel between y = -270 (hidden) and y = 0 (shown) with one-second iTween
 * moves. isShow starts true, so the close() call in Start really plays the slide down. show and
 * close only tween when the state actually changes. Self is set by the first instance to run
 * Start.
 */
using System.Linq;
using UnityEngine;


public class UIShowUserDetail : MonoBehaviour
{
    public UILabel nickLabel;
    public UILabel sexLabel;
    public UILabel addressLabel;
    public UILabel gradeLabel;
    public UILabel rateLabel;
    public UISprite picLabel;

    private Vector3 from = new Vector3(0f, -270f, 0f);
    private Vector3 to = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Starts true so Start's close() passes its check and hides the panel.
    /// </summary>
    private bool isShow = true;

    private static UIShowUserDetail self = null;
    public static UIShowUserDetail Self
    {
        get
        {
            return self;
        }
    }

    private void Start()
    {
        if (self == null)
        {
            self = this;
        }
        close();
    }

    /// <summary>
    /// Fills the text labels and then slides the panel in; picLabel is not set here.
    /// </summary>
    public void showDetailInfo(string nick,string sex, string address, string grade, string rate)
    {
        nickLabel.text = nick;
        sexLabel.text = sex;
        addressLabel.text = address;
        gradeLabel.text = grade;
        rateLabel.text = rate;

        show();
    }

    public void show()
    {
        if (!isShow)
        {
            isShow = true;
            iTween.moveTo(gameObject, 1f, 0f, to);
        }
    }

    public void close()
    {
        if (isShow)
        {
            isShow = false;
            iTween.moveTo(gameObject,1f,0f,from);
        }
    }
}
