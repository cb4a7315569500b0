using UnityEngine;

public class UIRoomRightTopInfo : MonoBehaviour 
{
	/// <summary>
	/// 底注
	/// </summary>
	public Transform djTrans;
	/// <summary>
	/// 最小注
	/// </summary>
	public Transform minTrans;
	/// <summary>
	/// 房号
	/// </summary>
	public Transform deskIdTrans;
	/// <summary>
	/// 扩展按钮
	/// </summary>
	public Transform expandBtn;
	/// <summary>
	/// 动画位置
	/// </summary>
	public TweenPosition tp;

	//房间ID
	public UILabel roomLabel;

	private bool isExpand;
	private static UIRoomRightTopInfo self=null;
	public static UIRoomRightTopInfo Self
	{
		get{
			return self;
		}
	}
	// Use this for initialization
	void Start () {
		// The first instance becomes Self; a later one is ignored, and Self stays null until Start
		// has run.
		if(self==null)
		{
			self=this;
		}
	}
	

}
