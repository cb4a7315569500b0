#region 模块信息
/**************************************************************************
 * 模块说明：创建房间页面 房间倍率选择下拉列表
 * 
 * 创建时间：2015.11.2
 * 
 * 版本号：V1.0.0
 *************************************************************************/
#endregion
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 创建房间下拉列表
/// </summary>
public class PopupList : MonoBehaviour {

    public GameObject objItem;      //每一个列表item
    public UISprite spBg;           //列表背景
    public string sNormal;          //收拢状态Bg
    public string sPressed;         //展开状态Bg

    private GameObject objArrow;    //列表右侧的箭头
    private GameObject objBg;       //展开时才显示的背景条

    private UILabel lbCur;          //标签,代表当前选择的倍率
    private UISprite spPopupBg;     //下列列表背景,绑在本体上

    //未选中与选中选项的文字颜色
    private Color32 cNormal = new Color32(183, 99, 59, 255);
    private Color32 cPress = new Color32(191, 50, 1, 255);

    private List<string> lsRate = new List<string>();   //所有选项
    private List<GameObject> lsItemObjs = new List<GameObject>();   //所有已生成的选项,用于设置字样与颜色

    //基础坐标/每个倍率选项的间距
    private Vector2 v2BasePos = new Vector2(-165,-40);
    /// <summary>
    /// Negative, so each item is placed below the one before it.
    /// </summary>
    private int fEachItemDis = -60;

    private bool _isOpen;
    /// <summary>
    /// Changing the value also updates the arrow rotation, the background sprite and the extra
    /// background bar, so Start must have found those objects first.
    /// </summary>
    private bool isOpen
    {
        get
        {
            return _isOpen;
        }
        set
        {
            _isOpen = value;
            if (value == true)
            {
                objArrow.transform.localEulerAngles = new Vector3(0, 0, 180);
                spPopupBg.spriteName = sPressed;
                objBg.SetActive(true);
            }
            else
            {
                objArrow.transform.localEulerAngles = new Vector3(0, 0, 0);
                spPopupBg.spriteName = sNormal;
                objBg.SetActive(false);
            }
        }
    }

	void Start () 
    {
        objArrow = transform.FindChild("Arrow").gameObject;
        objBg = transform.FindChild("Bg").gameObject;
        lbCur = transform.FindChild("Label").GetComponent<UILabel>();

        spPopupBg = transform.GetComponent<UISprite>();

        UIEventListener.Get(spPopupBg.gameObject).onClick = OnClickPop;
        // Stays hidden until SetRate builds the options, which activates it.
        gameObject.SetActive(false);
	}
	
	void Update () 
    {
        // Any left-button press on an object that is not tagged as a popup item closes the list.
        // The hovered object is checked first, with the selected object as a fallback.
        if (Input.GetMouseButtonDown(0))
        {
            GameObject clickedObj = UICamera.hoveredObject ;
            if (clickedObj == null)
            {
                clickedObj = UICamera.selectedObject;
            }
            if (clickedObj == null || clickedObj.tag != "CreatDeskPopupItem")
            {
                isOpen = false;
            }
        }
	}

    /// <summary>
    /// 设置本列表的倍率选项
    /// </summary>
    /// <param name="rates"></param>
    public void SetRate(string[] rates)
    {
        // Options are replaced, and CreatItem removes the earlier items.
        lsRate.Clear();
        lsRate.AddRange(rates);
        CreatItem();
    }
    public void SetRate(List<string> rates)
    {
        lsRate.Clear();
        lsRate.AddRange(rates);
        CreatItem();
    }
    /// <summary>
    /// 根据选项列表,创造出列表的各个选项
    /// </summary>
    void CreatItem()
    {
        // The background grows 60 units per option plus 20; for example, four options give a
        // height of 260.
        spBg.height = lsRate.Count * Mathf.Abs(fEachItemDis) + 20;
        // Items from an earlier SetRate are destroyed before the new ones are built.
        lsItemObjs.ForEach(o => Destroy(o));
        lsItemObjs.Clear();

        for (int i = 0; i < lsRate.Count; i++)
        {
            GameObject newObj = GameObject.Instantiate(objItem);
            newObj.transform.SetParent(spBg.transform);
            // Item i is placed at (-165, -40 - 60i); for example, the third item sits at (-165,
            // -160).
            newObj.transform.localPosition = v2BasePos + new Vector2(0, fEachItemDis * i);
            newObj.transform.localScale = Vector2.one;
            Utility.FindChild(newObj, "Label").GetComponent<UILabel>().text = lsRate[i];
            newObj.SetActive(true);
            UIEventListener.Get(newObj).onClick = OnClickItem;

            lsItemObjs.Add(newObj);

            // The first option is always preselected, which also reports index 0 to UICreateDesk2.
            if (i == 0)
            {
                newObj.GetComponent<UIToggle>().value = true;
                OnClickItem(newObj);
            }
        }

        objBg.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 点击一个选项时,将该选项和其他所有选项进行更新
    /// </summary>
    /// <param name="obj"></param>
    void OnClickItem(GameObject obj)
    {
        // Every item is reset to the unselected colour and sprite; only the item matching obj is
        // highlighted, copied into the current label and reported by index. An unknown obj leaves
        // all items unselected.
        for (int i = 0; i < lsItemObjs.Count; i++ )
        {
            Utility.FindChild(lsItemObjs[i], "Label").GetComponent<UILabel>().color = cNormal;
            Utility.FindChild(lsItemObjs[i], "BtnSelect").GetComponent<UISprite>().spriteName = "radio_weixuanze";

            if (obj == lsItemObjs[i])
            {
                lbCur.text = lsRate[i];
                Utility.FindChild(lsItemObjs[i], "Label").GetComponent<UILabel>().color = cPress;
                Utility.FindChild(lsItemObjs[i], "BtnSelect").GetComponent<UISprite>().spriteName = "radio_select";
                UICreateDesk2.Self.SetRateIndex(i);
            }
        }
    }

    void OnClickPop(GameObject obj)
    {
        isOpen = !isOpen;
    }

    /// <summary>
    /// The index must be within the current items, or the list lookup throws.
    /// </summary>
    public void SetDefaultItem(int index)
    {
        OnClickItem(lsItemObjs[index]);
    }
}
