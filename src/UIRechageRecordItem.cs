/*
 * One row of the recharge order history. Set looks up its labels on first use, copies the order
 * number, amount, coin, status and time into them, and makes the row visible.
 */
using UnityEngine;

public class UIRechageRecordItem : MonoBehaviour {

    private bool isInit;

    private UILabel noLabel;
    private UILabel amountLabel;
    private UILabel priceLabel;
    private UILabel statusLabel;
    private UILabel timeLabel;

    private UISprite bgSprite;

    private UIShop.RechageRecordItem mItem;

    /// <summary>
    /// Holds the value last set through Visible, whose setter also switches the GameObject on or
    /// off to match.
    /// </summary>
    private bool visible;

    public bool Visible {
        get {
            return visible;
        }

        set {
            visible = value;
            gameObject.SetActive(visible);
        }
    }

    /**
     * <summary>初始化</summary>
     */
    private void Init() {
        // Lookups run once per row; every Set call goes through here first.
        if(isInit) {
            return;
        }
        isInit = true;

        bgSprite = transform.Find("Bg").GetComponent<UISprite>();
        noLabel = transform.Find("No").GetComponent<UILabel>();
        amountLabel = transform.Find("Amount").GetComponent<UILabel>();
        priceLabel = transform.Find("Price").GetComponent<UILabel>();
        statusLabel = transform.Find("Status").GetComponent<UILabel>();
        timeLabel = transform.Find("Time").GetComponent<UILabel>();
    }
    /**
     * <summary>设置订单记录</summary>
     * <par name="item">充值订单记录</par>
     * <par name="even">偶数</par>
     */
    public void Set(UIShop.RechageRecordItem item, bool even) {
        Init();
        mItem = item;
        // The background is drawn only when even is true, which gives alternating row shading.
        bgSprite.enabled = even;
        noLabel.text = mItem.tradeno;
        amountLabel.text = mItem.amount;
        priceLabel.text = mItem.coin.ToString();
        statusLabel.text = mItem.tradedesc;
        timeLabel.text = mItem.dtime;
        Visible = true;
    }
}
