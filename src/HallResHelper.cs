/*
 * Holds a logo UIAtlas taken from an asset bundle downloaded by a coroutine, hands out sprites
 * from it by numeric type, and loads TextAssets from Resources. GetUinfo_Logo returns null until
 * the coroutine has set LogoAssetAtlas.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 用于在Base场景里加载Hall场景的图片资源，避免算法错误导致无法访问
/// </summary>
public class HallResHelper : MonoBehaviour
{
	public static UIAtlas LogoAssetAtlas =null;

	public static void DownLoadRes(string url,MonoBehaviour mon,DownLoadCallBack callback)
	{
	}

	private static IEnumerator IE_DownLoadRes(string url,MonoBehaviour mon,DownLoadCallBack callback)
	{
		
		WWW www = new WWW(url);
		yield return www;
		
		if(www.assetBundle != null)
		{
			try
			{
				// A failed cast or load leaves the atlas null. The callback still receives the WWW
				// either way.
				LogoAssetAtlas = www.assetBundle.LoadAsset("UILogoAtlas", typeof(UIAtlas)) as UIAtlas;
			}
			catch (System.Exception)
			{
				LogoAssetAtlas = null;
			}
		}
		if(callback != null)
		{
			callback(www);
		}
	}

	/// <summary>
	/// 获取logo图
	/// </summary>
	public static UISpriteData GetUinfo_Logo(int type,ref UIAtlas Atlas)
	{
		if(LogoAssetAtlas == null)
		{
			return null;
		}
		Atlas = LogoAssetAtlas;
		// Sprites are named by the decimal text of type, for example "3".
		return LogoAssetAtlas.GetSprite(type.ToString());
	}

	public static TextAsset LoadTexgAsset(string path)
	{
		TextAsset ta = (TextAsset)Resources.Load(path);
		if(ta == null)
		{
			Debug.Log(" load "+path + "  false");
		}
		return ta;
	}
}
