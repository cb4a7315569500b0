/*
 * Shows the end-of-room summary board with room info and up to six player score rows. Slot 0 is
 * kept for the local player. SetEndCount fills the board from the current Desk and its players,
 * while SetEndCountInHall takes every value from its arguments. Show chooses whether the share and
 * return buttons appear; share captures the board through UICaptureShare, and return sends a
 * message and hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEndCount : MonoBehaviour
{
    public static UIEndCount Self { get; private set; }

    UILabel lbRoomNum;
    UILabel lbPlayType;
    UILabel lbDifen;
    UILabel lbTurn;
    UILabel lbDate;
    UILabel lbBrankerType;

    GameObject btnShare;
    GameObject btnReturn;

    public Camera shareCamera;

    EndCountItem[] endCountItems = new EndCountItem[6];

    Vector3 vBtnShareLeft = new Vector3(-183, -289);
    Vector3 vBtnShareCenter = new Vector3(0, -289);
    /// <summary>
    /// Self is assigned in the constructor, so it is already set before Start runs.
    /// </summary>
    UIEndCount()
    {
        Self = this;
    }

    void Start()
    {
        btnShare = transform.Find("BtnShare").gameObject;
        btnReturn = transform.Find("BtnReturn").gameObject;

        Transform tfTop = transform.Find("Top");
        lbRoomNum = tfTop.Find("RoomNum/Label").GetComponent<UILabel>();
        lbPlayType = tfTop.Find("PlayType/Label").GetComponent<UILabel>();
        lbBrankerType = tfTop.Find("BrankerType/Label").GetComponent<UILabel>();
        lbDifen = tfTop.Find("Difen/Label").GetComponent<UILabel>();
        lbTurn = tfTop.Find("TurnNum/Label").GetComponent<UILabel>();
        lbDate = tfTop.Find("Date").GetComponent<UILabel>();

        for (int i = 0; i < endCountItems.Length; i++)
        {
            // Each row is the EndCountItem on Center/Item0 to Item5, and every row starts hidden.
            endCountItems[i] = transform.Find("Center/Item" + i).GetComponent<EndCountItem>();
            endCountItems[i].gameObject.SetActive(false);
        }

        UIEventListener.Get(btnShare).onClick = OnClickShare;
        UIEventListener.Get(btnReturn).onClick = OnClickReturn;

        Hide();
    }

    void OnClickShare(GameObject go)
    {
        UICaptureShare.Self.CaptureShare(true);

        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
    }

    void OnClickReturn(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
        MessageLogic.SendMsg_2_108();
        Hide();
    }
    void OnClickClose(GameObject go)
    {
        SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound, 0);
        Hide();
    }

    /// <summary>
    /// With isHall true, the share and return buttons are hidden. Otherwise both are shown.
    /// </summary>
    public void Show(bool isHall = false)
    {
        gameObject.SetActive(true);
        if(isHall)
        {
            btnShare.SetActive(false);
            btnReturn.SetActive(false);
        }
        else
        {
            btnShare.SetActive(true);
            btnReturn.SetActive(true);
        }
    }
    public void Hide()
    {
        gameObject.SetActive(false);

        Clear();
    }

    public void Clear()
    {
        for (int i = 0; i < endCountItems.Length; i++)
        {
            // The Unity object test skips rows that are unassigned or destroyed, so Clear can run
            // before Start has filled the array.
            if (endCountItems[i])
            endCountItems[i].gameObject.SetActive(false);
        }
    }

    public void SetEndCount(List<EndCountData> data, int turn, string date)
    {
        Clear();

        btnShare.SetActive(true);
        btnReturn.SetActive(true);
        // The in-game path sets the share camera depth to 6, while the hall path sets it to 4.
        shareCamera.depth = 6;
        lbRoomNum.text = Desk.TableKey;
        lbBrankerType.text = BrankerTypeName.GetTypeName(Desk.brankerType);
        lbPlayType.text = PlayTypeName.GetPlayTypeName(Desk.playType);
        lbDifen.text = Desk.BaseRate.ToString();
        lbTurn.text = turn.ToString();
        lbDate.text = date;
        

        // A local player who is not among the entries (a spectator) keeps no slot.
        bool hasSelf = !data.Exists(d =>
        {
            // An entry counts as the local player only if its seat resolves to a player whose Uid
            // matches Desk.Me.
            Player p = Desk.GetPlayerBySiteId(d.siteId);
            return p != null && p.Uid == Desk.Me.Uid;
        });
        for (int i = 0; i < data.Count; i++)
        {
            // Until the local player has been seen, the others shift up by one because slot 0 is
            // kept for them. For example, if the local player is entry 2, entries 0 and 1 go to
            // slots 1 and 2, and entries 3 to 5 keep their own numbers.
            int index = hasSelf ? i : i + 1;

            Player player = Desk.GetPlayerBySiteId(data[i].siteId);
            // An entry whose seat has no player is skipped, and its row stays hidden from Clear.
            if (player == null) continue;

            if (player.Uid == Desk.Me.Uid)
            {
                endCountItems[0].gameObject.SetActive(true);
                endCountItems[0].SetItem(player.Nick, player.Uid.ToString(),
                    data[i].score, data[i].isBiggestWinnerOrLoser, data[i].isOwner);

                // From here on the remaining entries use their own index, because slot 0 is
                // already taken.
                hasSelf = true;
                continue;
            }
            
            endCountItems[index].gameObject.SetActive(true);
            endCountItems[index].SetItem(player.Nick, player.Uid.ToString(),
                data[i].score, data[i].isBiggestWinnerOrLoser, data[i].isOwner);
            
        }
    }

    public void SetEndCountInHall(string roomNo, byte playType, byte brankerType, int difen, int turn, string date, List<EndCountDataInHall> data)
    {
        Clear();

        shareCamera.depth = 4;
        lbRoomNum.text = roomNo;

        // The raw bytes are cast to the BrankerType and PlayType enums for the name lookups.
        lbBrankerType.text = BrankerTypeName.GetTypeName((BrankerType)brankerType);
        lbPlayType.text = PlayTypeName.GetPlayTypeName((PlayType)playType);
        lbDifen.text = difen.ToString();
        lbTurn.text = turn.ToString();
        // Each hyphen in the date becomes a slash.
        lbDate.text = date.Replace('-', '/');


        // hasSelf starts false here, so if the local player is absent every entry shifts up by one
        // and slot 0 stays empty.
        bool hasSelf = false;
        for (int i = 0; i < data.Count; i++)
        {
            int index = hasSelf ? i : i + 1;

            if (data[i].uid == Desk.Me.Uid)
            {
                endCountItems[0].gameObject.SetActive(true);
                endCountItems[0].SetItem(data[i].nick, data[i].uid.ToString(),
                    data[i].score, data[i].isBiggestWinnerOrLoser, data[i].isOwner);

                hasSelf = true;
                continue;
            }

            endCountItems[index].gameObject.SetActive(true);
            endCountItems[index].SetItem(data[i].nick, data[i].uid.ToString(),
                data[i].score, data[i].isBiggestWinnerOrLoser, data[i].isOwner);
        }
    }
    /// <summary>
    /// One in-game result row; siteId is turned into a player through Desk.GetPlayerBySiteId.
    /// </summary>
    public class EndCountData
    {
        public byte siteId;
        public long score;
        public byte isBiggestWinnerOrLoser;
        public bool isOwner;
    }

    /// <summary>
    /// One hall result row, which carries the nick and uid directly because no desk players are
    /// looked up.
    /// </summary>
    public class EndCountDataInHall
    {
        public string nick;
        public int uid;
        public long score;
        public byte isBiggestWinnerOrLoser;
        public bool isOwner;

    }

}
