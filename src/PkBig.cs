/*
 * Shows an enlarged card built from a face texture and two corner sprite pairs. Awake finds the
 * back object and the corner value and suit sprites by child path, so the prefab must contain
 * "back/back" and "face/Corner0" and "face/Corner1". SetPoker loads the face texture from
 * Resources under "RubPokerFace/" and sets the corner sprites and colors to match the suit.
 * SetCornerAlpha fades the corners in or out through their TweenAlpha components.
 */
using UnityEngine;

public class PkBig : MonoBehaviour
{

    private GameObject objPokerBack;
    public UITexture texFore;

    private UISprite[] spValue = new UISprite[2];
    private UISprite[] spHua = new UISprite[2];

    private Color red = new Color(0.8f, 0, 0, 1);
    private Color black = new Color(0, 0, 0, 1);

    public bool TurnRound
    {
        set
        {
            if (value)
            {
                // Skipped when no back object has been found.
                if (objPokerBack)
                {
                    objPokerBack.gameObject.SetActive(true);
                }
            }
            else
            {
                if (objPokerBack)
                {
                    objPokerBack.gameObject.SetActive(false);
                }
            }
        }
    }

    void Awake()
    {
        objPokerBack = this.transform.Find("back/back").gameObject;

        for (int i = 0; i < 2; i++)
        {
            spValue[i] = this.transform.Find("face/Corner" + i + "/value").GetComponent<UISprite>();
            spHua[i] = this.transform.Find("face/Corner" + i + "/xhua").GetComponent<UISprite>();
        }
    }

    public void SetPoker(byte value, byte huase)
    {
        string texName = "";
        string cornerStr = "";

        // An unknown suit logs an error and returns before anything is changed, so the previous
        // card image remains.
        if (huase == 1)
        {
            texName = "fangkuai" + value;
            cornerStr = "icon_fang";
        }
        else if (huase == 2)
        {
            texName = "meihua" + value;
            cornerStr = "icon_mei";
        }
        else if (huase == 4)
        {
            texName = "hongtao" + value;
            cornerStr = "icon_hong";
        }
        else if (huase == 8)
        {
            texName = "heitao" + value;
            cornerStr = "icon_hei";
        }
        else
        {
            Debug.LogError("PokerBig SetPoker 错误的花色 huase:" + huase);
            return;
        }

        // Resources.Load returns null for a missing asset, which leaves the texture empty.
        texFore.mainTexture = Resources.Load<Texture2D>("RubPokerFace/" + texName);

        for (int i = 0; i < spValue.Length; i++)
        {
            spValue[i].spriteName = "num_" + value;
            // Hearts and diamonds take the red color, clubs and spades black.
            if (cornerStr == "icon_hong" || cornerStr == "icon_fang")
            {
                spValue[i].color = red;
            }
            else
            {
                spValue[i].color = black;
            }
            spHua[i].spriteName = cornerStr;
        }
    }

    public void SetCornerAlpha(bool isShow)
    {
        // All iTween components on this object are destroyed before the corner tweens start.
        iTween[] itweenArr = GetComponents<iTween>();
        for (int i = 0; i < itweenArr.Length; i++)
        {
            Destroy(itweenArr[i]);
        }

        if (isShow)
        {
            for (int i = 0; i < spValue.Length; i++)
            {
                TweenAlpha TweenA = spValue[i].GetComponent<TweenAlpha>();
                // Showing restarts each tween from its beginning, while hiding below plays it in
                // reverse from its current state; the from and to alphas come from each sprite's
                // TweenAlpha setup.
                TweenA.ResetToBeginning();
                TweenA.PlayForward();

                TweenAlpha TweenB = spHua[i].GetComponent<TweenAlpha>();
                TweenB.ResetToBeginning();
                TweenB.PlayForward();
            }
        }
        else
        {
            for (int i = 0; i < spValue.Length; i++)
            {
                TweenAlpha TweenA = spValue[i].GetComponent<TweenAlpha>();
                TweenA.PlayReverse();
                TweenAlpha TweenB = spHua[i].GetComponent<TweenAlpha>();
                TweenB.PlayReverse();
            }
        }
    }

    Color GetColor(UISprite sp, bool isShow)
    {
        // Keeps the sprite's RGB and sets alpha to 1 for show and 0 for hide.
        return new Color(sp.color.r, sp.color.g, sp.color.b, isShow ? 1 : 0);
    }
}
