/*
 * Page-number bar built on NGUI. Init finds the child objects once and clones PageItem into ten
 * label slots. Pages are shown in windows of showPageNum labels, each starting just after a
 * multiple of showPageNum ("decade"). initNumList relabels the slots for a window and moves the
 * arrows; SelectPage moves the Checked marker to a page's slot and raises event_turn_page.
 * TurnPage shifts the window when Previous or Next crosses a window edge, and ResetPagebar and
 * addNewPage work out the window from a page number. showPageNum must be between 1 and 10, because
 * slot indexes come from page modulo showPageNum into the ten-slot array.
 */
using UnityEngine;

public class Pagebar :  MonoBehaviour
{

    /// <summary>
    /// Receives the 1-based number of the page that became selected.
    /// </summary>
    public PageBarTurnPage event_turn_page;

    private bool visible = false;//是否可见
    public bool  Visible
    {
        get { return visible; }
        set 
        {
            visible = value;
            this.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Makes sure the labels are instantiated only once, even though InitPagebar can run many
    /// times.
    /// </summary>
    private bool isInit = false;
    private UIGrid numGrid;
    private GameObject previousBtn;
    private GameObject nextBtn;
    private Transform checkedTran;
    private GameObject numPrefab;
    private int showPageNum;
    private int totalPageNum;

    private  UILabel[] pageList = new UILabel[10]; //页码显示缓存
    private int currSelectPage = -1; //当前选中的页面，-1表示未选中

    private void Init()
    {

        if (!isInit)
        {
            
            isInit = true;
            numGrid = transform.FindChild("numlist").GetComponent<UIGrid>();
            previousBtn = transform.FindChild("Previous").gameObject;
            nextBtn = transform.FindChild("Next").gameObject;
            checkedTran = transform.FindChild("Checked");
            numPrefab = transform.FindChild("PageItem").gameObject;

            UIEventListener.Get(previousBtn).onClick = TurnPage;
            UIEventListener.Get(nextBtn).onClick = TurnPage;

            InitPageList();
        }
        // Resetting to none on every call makes the later SelectPage(1) count as a change, so the
        // marker always moves to page 1.
        currSelectPage = -1;

    }

    public void InitPagebar(int totalpage,int showpage,bool selectFirstPage = true)
    {
        this.totalPageNum = totalpage;
        this.showPageNum = showpage;


        Init();
        Visible = true;


        // The first window starts at decade 0: labels 1 up to whichever is smaller, totalpage or
        // showPageNum.
        initNumList(totalpage > this.showPageNum ? this.showPageNum : totalpage, 0);
        // With selectFirstPage false, page 1 is still marked but event_turn_page is not raised.
        SelectPage(1, selectFirstPage);
    }

    public void addNewPage()
    {
        totalPageNum++;
        // First page of the current window minus one: showPageNum 5 and page 7 gives (6/5)*5 = 5,
        // so labels read 6 up to 10 or the last page.
        int decade = (currSelectPage-1)/this.showPageNum*this.showPageNum;
        initNumList(totalPageNum - decade > this.showPageNum ? this.showPageNum : totalPageNum - decade, decade);
        nextBtn.SetActive(true);
    }

    // 获得缓存总数
    public int GetCacheTotalPage()
    {
        return this.totalPageNum;
    }

    public void ResetPagebar(int totalpage, int selectedPage,bool activeEvent = false)
    {
       
        totalPageNum = totalpage;
        // Example: showPageNum 5, selectedPage 12 and total 13 give decade 10, so 3 labels (11 to
        // 13) are shown and the marker goes to slot 12%5 = 2.
        int decade = (selectedPage-1)/this.showPageNum*this.showPageNum;
        initNumList(totalPageNum - decade > this.showPageNum ? this.showPageNum : totalPageNum - decade, decade);

        // A page at the end of a window gives remainder 0 and maps to the last slot; for example,
        // page 10 with showPageNum 5 maps to slot 5.
        int ind = selectedPage % this.showPageNum == 0 ? this.showPageNum : selectedPage % this.showPageNum;
        Transform parent = pageList[ind-1].transform.parent;
        
        // The marker moves and the event fires only on a real change, and the event also needs
        // activeEvent; the arrows are refreshed either way.
        if(selectedPage !=currSelectPage)
        {
            // The marker is reparented under the slot, and its scale and position are reset so it
            // sits centred on the new parent.
            checkedTran.transform.parent = parent;
            checkedTran.transform.localScale = new Vector3(1,1,1);
            checkedTran.transform.localPosition = Vector3.zero;
            currSelectPage = selectedPage;
            if (event_turn_page != null && activeEvent)
            {
                event_turn_page(currSelectPage);
            }
        }
        
        previousBtn.SetActive((currSelectPage > 1));
        nextBtn.SetActive((currSelectPage < totalPageNum));
    }

    /// <summary>
    /// Shows labelCount slots numbered decade+1 upward and hides the rest. The grid is repositioned
    /// before slot positions are read, so the arrows land 115 units beyond the first and last
    /// visible slots.
    /// </summary>
    private void initNumList(int labelCount,int decade)
    {
        Debug.Log("initNumList:" + labelCount + ",decade=" + decade);
        for (int i = 0; i < pageList.Length; i++)
        {
            if (i < labelCount)
            {
                pageList[i].text = (decade + i + 1).ToString();
                pageList[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                pageList[i].transform.parent.gameObject.SetActive(false);
            }
        }

        numGrid.Reposition();

        // A single page, or none, hides both arrows; with none they are placed beside the first slot.
        if (labelCount <= 1)
        {
            previousBtn.SetActive(false);
            nextBtn.SetActive(false);
        }

        int count = labelCount > this.showPageNum ? this.showPageNum : labelCount;
        Vector3 pos1 = new Vector3(pageList[0].transform.parent.localPosition.x - 115, 0,0);
        Vector3 pos2 = new Vector3(pageList[count > 0 ? count - 1 : 0].transform.parent.localPosition.x + 115, 0,0);

        previousBtn.transform.localPosition = pos1;
        nextBtn.transform.localPosition = pos2;
    }

    private void InitPageList()
    {
        for (int i = 0; i < pageList.Length; i++)
        {
            // Each clone is named by its slot index so that ClickPageNo can parse the name back
            // into an index into pageList.
            GameObject go = GameObject.Instantiate(numPrefab);
            go.name = i.ToString();
            go.transform.parent = numGrid.transform;
            go.transform.localScale = new Vector3(1,1,1);
            go.transform.localPosition = Vector3.zero;
            pageList[i] = go.transform.FindChild("Label").GetComponent<UILabel>();
            pageList[i].transform.parent.gameObject.SetActive(false);
            UIEventListener.Get(go).onClick = ClickPageNo;
        }
    }

    //点击某页按钮
    private void ClickPageNo(GameObject obj)
    {
        // The slot's label text holds the real page number; for example, slot "2" showing "13"
        // selects page 13.
        int ind = int.Parse(obj.name);
        int selectpage = int.Parse(pageList[ind].text);
        SelectPage(selectpage,true);
    }


    private void SelectPage(int selectPage, bool activeEvent)
    {
        if (selectPage != currSelectPage)   // 有变化
        {
            int ind = selectPage % this.showPageNum == 0 ? this.showPageNum : selectPage % this.showPageNum;
            checkedTran.transform.parent = pageList[ind-1].transform.parent;
            checkedTran.transform.localScale = new Vector3(1,1,1);
            checkedTran.transform.localPosition = Vector3.zero;

            currSelectPage = selectPage;
            // Previous is hidden on page 1 and Next on the last page.
            previousBtn.SetActive((currSelectPage > 1));
            nextBtn.SetActive((currSelectPage < totalPageNum));
            if (event_turn_page != null && activeEvent)
            {
                event_turn_page(currSelectPage);
            }
        }
    }


    //注意点击按钮后要重新设置当前页号
    void TurnPage(GameObject obj)
    {
        int selectpage = -1;
        if (obj == previousBtn)
        {
            if (currSelectPage > 1)
            {
                selectpage = currSelectPage - 1;
                // Stepping back from a window's first page loads the whole window before it; for
                // example, with showPageNum 5, going from page 6 to 5 gives decade (1-1)*5 = 0, so
                // labels 1 to 5 are shown.
                if (selectpage % this.showPageNum == 0)
                {
                    int decade = selectpage / this.showPageNum - 1;     // 减少一个显示屏内容
                    initNumList(this.showPageNum, decade*this.showPageNum);
                }
            }
        }
        else if (obj == nextBtn)
        {
            if (currSelectPage < totalPageNum)
            {
                selectpage = currSelectPage + 1;  //注：此刻currSelectPage并没更新，还是原来的值
                // Stepping onto the first page of the next window, such as page 6 with showPageNum
                // 5, gives a start of 5. Total 12 shows 5 labels (6 to 10); total 8 shows 8%5 = 3
                // labels (6 to 8).
                if (selectpage > this.showPageNum && selectpage % this.showPageNum == 1)
                {
                    int decade = selectpage / this.showPageNum;    // 增加一个显示屏内容
                    int remain = totalPageNum % this.showPageNum;
                    if (currSelectPage + this.showPageNum <= totalPageNum)
                    {
                        remain = this.showPageNum;
                    }

                    initNumList(remain, decade*this.showPageNum);
                }
            }
        }

        // Stays -1 at either end, so a press there selects nothing.
        if (selectpage != -1)
        {
            SelectPage(selectpage,true);
        }
    }
}
