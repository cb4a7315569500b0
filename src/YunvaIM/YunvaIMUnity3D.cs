using UnityEngine;
namespace YunvaIM
{
  /// <summary>
  /// The four arguments arrive as raw numbers, so the receiver has to tell messages apart by
  /// channel and command id.
  /// </summary>
  public delegate void YvCallBack(CmdChannel type, uint cmdid, uint parser, uint context);
	public enum YvNet
	{
		YvNetDisconnect = 0,
		YvNetConnect = 1,
	};

	public enum Yvimspeech_language 
	{
		im_speech_zn = 1, 	// Chinese
		im_speech_ct = 2,	// Mandarin singapore
		im_speech_en = 3, 	// English
	}
	 //Log level
	public enum YvlogLevel
	{
		/// <summary>
		/// These members have no explicit values, so they count up from zero in order; inserting or
		/// reordering one changes every later value.
		/// </summary>
		LOG_LEVEL_OFF   ,
		LOG_LEVEL_DEBUG ,
		LOG_LEVEL_INFO  ,
		LOG_LEVEL_ERROR
	};

	//Speech recognition output languages
	public enum yvimspeech_outlanguage 
	{ 
		im_speechout_simplified  = 0,   // Simplified Chinese	
		im_speechout_traditional = 1,   // Traditional Chinese, 	
	}
	public enum yvspeech
	{
		speech_file = 0,
		/// <summary>
		/// The last three values are implied as 1, 2 and 3, so the order of members must stay
		/// fixed.
		/// </summary>
		speech_file_and_url,
		speech_url,
		speech_live,
	}
}
