/*
 * One recharge product tile in the shop. Set fills it from a UIShop.RechageGoodItem, and the buy
 * button either starts payment or first asks the player to bind an agent.
 */
using System;
using UnityEngine;

public class UIRechageGoodItem : MonoBehaviour {

    private UILabel diamondLabel;
    private UILabel priceLabel;
    private GameObject btnBuy;

    private bool isInit;
    private GameObject objZeng;
    private UISprite iconSprite;
    private UILabel lbZengSong;

    /// <summary>
    /// The product last passed to Set, read again when buy is clicked.
    /// </summary>
    private UIShop.RechageGoodItem mItem;

    /// <summary>
    /// Position in the shop list. It must be set through Index before Set is called, because Set
    /// uses it to pick the icon.
    /// </summary>
    private int index;

    void Init() {
        if(isInit) {
            return;
        }
        isInit = true;

        iconSprite = transform.Find("Bg/Icon").GetComponent<UISprite>();
        objZeng = transform.Find("Zeng").gameObject;
        lbZengSong = transform.Find("Zeng/Label/Label").GetComponent<UILabel>();
        diamondLabel = transform.Find("Bg/HowMany/Label").GetComponent<UILabel>();
        priceLabel = transform.Find("Button/Price").GetComponent<UILabel>();
        btnBuy = transform.Find("Button").gameObject;
        UIEventListener.Get(btnBuy).onClick = OnClickBuy;
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    public void Set(UIShop.RechageGoodItem item) {
        Init();
        mItem = item;
        diamondLabel.text = mItem.name.ToString();
        // price is in hundredths, e.g. 600 shows "6元" and 650 shows "6.5元".
        float price = mItem.price / 100f;
        priceLabel.text = string.Format("{0}元", price);
        // Indices 0 to 4 use icon_diamond1 to icon_diamond5, and every later index shares the
        // sixth icon.
        if(index < 5) {
            iconSprite.spriteName = "icon_diamond" + (index + 1);
        } else {
            iconSprite.spriteName = "icon_diomond6";
        }
        lbZengSong.text = mItem.zengSong.ToString();
        iconSprite.MakePixelPerfect();
        objZeng.SetActive(MessageLogic.MyGameInfo.agentId != 0);
    }

    /// <summary>
    /// 购买
    /// </summary>
    private void OnClickBuy(GameObject go) {
        UIShop.Self.Hide();
        // Payment goes straight through when an agent is bound or Apple Pay is enabled. Otherwise
        // the item is handed to the bind-agent dialog.
        if(MessageLogic.MyGameInfo.agentId != 0 || GameConfig.ActiveApplePay) {
            GameBridge.Instance.Pay(mItem.id, mItem.productId);
        } else {
            UIBindAgent.Self.Show(mItem);
        }
    }

    public int Index {
        get {
            return index;
        }
        set {
            index = value;
        }
    }
}
