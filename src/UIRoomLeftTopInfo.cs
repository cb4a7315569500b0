/*
 * Holds scene references for the top-left room info panel and exposes the first started instance
 * through Self.
 */
using UnityEngine;

public class UIRoomLeftTopInfo : MonoBehaviour 
{

	public Transform expandBtn;
	public TweenPosition tp;
	private bool isExpand;
	//局与底注
	public Transform juhaoTrans;

	//房间详细信息
	public Transform hashDesc;
	public Transform hashDetail;

	private static UIRoomLeftTopInfo self=null;
	public static UIRoomLeftTopInfo Self
	{
		get{
			return self;
		}
	}
	void Start()
	{
		if(self==null)
		{
			self=this;
		}
	}
}
