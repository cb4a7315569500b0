using UnityEngine;

namespace com.fendevo.unity3d
{
	public enum PlatformType
	{
		//WXSceneSession
		WeChat = 0,
		//WXSceneTimeline
		WeChatMoments = 1
	}

	public enum WeActionType
	{
		Begin      = 0, 
		Authorize  = 1,
		Share      = 2,
		Pay        = 3,
	}

	public enum WeRespState
	{
		/// <summary>
		/// Begin is zero in both enums, so a default value reads as Begin rather than as any
		/// result.
		/// </summary>
		Begin       = 0,
		Success     = 1,
		Fail        = 2,
		Cancel      = 3,
	}

	// WXTextObject，WXImageObject，WXMusicObject，WXVideoObject，WXWebpageObject，WXAppExtendObject value
	// WXTextObject currently only supports text transmission, do not set the media information, do not include pictures, audio, video
	// WXImageObject currently only supports pictures, adding text information will not be 
	// WXMusicObject currently only supports music
	// WXVideoObject currently only supports video
	// WXWebpageObject currently only supports link
	// WXAppExtendObject currently only supports files
	public enum ContentType
	{
		/// <summary>
		/// Auto is zero, so a default or uninitialized ContentType falls back to it.
		/// </summary>
		Auto 		 = 0,
		Text 		 = 1,
		Image        = 2,              
		/// <summary>
		/// There is no member for 3, so casting 3 yields an unnamed value.
		/// </summary>
		Webpage      = 4,                
		Music        = 5,              
		Video        = 6,              
		App          = 7,              
		File         = 8,  
		Emoji        = 9
	}  
}
