/*
 * Shows one room entry in a room list. Init looks up the labels and buttons once, then clears the
 * row and hides it. SetDeskInfo fills the row through property setters that also write the labels,
 * so Init must run first. The player count decides whether the invite button or the observe button
 * shows. Clicking the row or observing sends the same room message, and inviting builds a share
 * text from the row's settings.
 */
using UnityEngine;

public class roomItem : MonoBehaviour {
	private UILabel roomidLabel;
	private UILabel difenLabel;
	private UILabel jushuLabel;
	private UILabel numLabel;

	private GameObject btnInvite;
	private GameObject btnObserve;
	private GameObject btnRoom;

	private bool isInit = false;

	public class DeskInfo
	{
		public string tabkey;
		public string difen;
		public string jushu;
		public string num;
		public int brankerType;
		public int playType;
		public string payType;
		public byte rateType;
	}

	private string roomid;
	/// <summary>
	/// This setter and the other label-backed setters write to labels, which are null until Init
	/// has run.
	/// </summary>
	public string RoomID {
		get { return roomid; }
		set { roomid = value; roomidLabel.text = roomid; }
	}

	private string difen;
	public string DiFen {
		get { return difen; } 
		set { difen = value; difenLabel.text = difen; } 
	}

	private string jushu;
	public string JuShu {
		get { return jushu; }
		set { jushu = value; jushuLabel.text = jushu; }
	}

	private int _brankertype;
	public int brankertype
	{ 
		get {
			return _brankertype;
		}
		set {
			_brankertype = value;
		}
	}

	private int _playType;
	public int playType
	{ 
		get {
			return _playType;
		}
		set {
			_playType = value;
		}
	}

	private string paytype;
	public string PayType
	{ 
		get { return paytype; }
		set { paytype = value; } 
	}

	private string num;
	public string Num {
		get { return num; } 
		// The count is shown out of a fixed 6. For example, "4" shows "4/6" with invite, while "6"
		// shows observe. The value must parse as an integer.
		set {
            num = value;
            numLabel.text = num + "/" + 6;

            if (int.Parse(num) < 6)
            {
                btnInvite.SetActive(true);
                btnObserve.SetActive(false); 
            }
            else
            {
                btnInvite.SetActive(false);
                btnObserve.SetActive(true);
            }
        }
	}

	private byte _rateType;
	public byte rateType {
		get { return _rateType; }
		set { _rateType = value; }
	}

	private bool visible;
	public bool Visible
	{
		get { return visible; }
		set { visible = value; gameObject.SetActive(visible); }
	}

	/// <summary>
	/// The lookups and handler wiring run once, but every call clears the row and hides it.
	/// </summary>
	public void Init()
	{
		if (!isInit)
		{
			isInit = true;
			btnRoom = transform.gameObject;
			roomidLabel = transform.FindChild("roomid").GetComponent<UILabel>();
			difenLabel = transform.FindChild("difen").GetComponent<UILabel>();
			jushuLabel = transform.FindChild("jushu").GetComponent<UILabel>();
			numLabel = transform.FindChild("num").GetComponent<UILabel>();
            btnInvite = transform.FindChild("btnInvite").gameObject;
            btnObserve = transform.FindChild("btnObserve").gameObject;
            btnInvite.SetActive(false);
            btnObserve.SetActive(false);
            
			UIEventListener.Get (btnRoom).onClick = ClickRoomItem;
			UIEventListener.Get (btnInvite).onClick = ClickInvite;
			UIEventListener.Get (btnObserve).onClick = ClickObserve;
		}
		Clear ();
	}

	private void ClickRoomItem(GameObject go)
	{
        MessageLogic.SendMsg_2_106(RoomID);
	}

	private void ClickInvite(GameObject go)
	{
		const string textFormat = "{0}，底分：{1}，{2}局，{3}，{4}。快来和我一起加入游戏吧！";

		// A pay type of "1" means the room owner pays; any other value is described as AA.
		string payTypeDesc = PayType == "1" ? "房主开" : "AA开";
		string playTypeDesc = PlayTypeName.GetPlayTypeName((PlayType)playType);
		string brankerTypeDesc = BrankerTypeName.GetTypeName((BrankerType)brankertype);

		// The placeholders are filled in order: play type, base score, round count, payment and
		// banker type.
		string textToShare = string.Format(textFormat, playTypeDesc, DiFen, JuShu, payTypeDesc, brankerTypeDesc);
		GameBridge.Instance.InviteWeChatFriends (textToShare, RoomID);
	}

	private void ClickObserve(GameObject go)
	{
        MessageLogic.SendMsg_2_106(RoomID);
	}

	public void SetDeskInfo(DeskInfo info)
	{
		RoomID = info.tabkey;
		DiFen = info.difen;
		JuShu = info.jushu;
		Num = info.num;
		brankertype = info.brankerType;
		PayType = info.payType;
        rateType = info.rateType;
        playType = info.playType;
        
		Visible = true;
	}

	/// <summary>
	/// Num is reset to "0", which runs its setter and leaves the invite button active while the row
	/// itself is hidden.
	/// </summary>
	private void Clear()
	{
		RoomID = string.Empty;
		DiFen = string.Empty;
		JuShu = string.Empty;
		Num = "0";
		brankertype = (int)BrankerType.Free;
		PayType = "1";
		Visible = false;
	}
}
