#region 模块信息
/**************************************************************************
 * 模块说明：图片
 * 
 * 创建时间：2015.11.02
 * 
 * 版本号：V1.0.0
 *************************************************************************/
#endregion
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ImageFactory : MonoBehaviour 
{
    /// <summary>
    /// Loaded in Init; returned on a cache miss and stored for any uid whose download fails.
    /// </summary>
    private Texture2D defaultImage;

    private static ImageFactory self;
    public static ImageFactory Self
    {
        get { return self; }
    }

    /// <summary>
    /// Keyed by uid, and each uid is added only once. A failed download caches the default image,
    /// so that uid is not fetched again until ClearAll.
    /// </summary>
    private Dictionary<int, Texture2D> CacheImages = new Dictionary<int, Texture2D>();

    /// <summary>
    /// 实例化单例
    /// </summary>
    void Awake()
    {
        if (self == null)
        {
            self = this;
        }
        // Init runs on every Awake, even for instances that do not become the singleton.
        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        if (null == defaultImage)
        {
            defaultImage = Resources.Load<Texture2D>("Head/hp_default");
        }
    }

    /// <summary>
    /// 获取指定uid的头像，不从服务器下载
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public Texture2D GetCacheImage(int uid)
    {
        // Never starts a download; an uncached uid returns the default image.
        if (CacheImages.ContainsKey(uid))
        {
            return CacheImages[uid];
        }
        return defaultImage;
    }

    /// <summary>
    /// 下载指定uid的微信头像图片
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="callback"></param>
    public void DownloadImage(int uid, ExeFunction callback)
    {
        // A cached uid invokes the callback at once, synchronously, before DownloadImage returns.
        if (CacheImages.ContainsKey(uid) == true)
        {
            if (null != callback)
            {
                //执行回调
                callback();
            }
        }
        else
        {
            StartCoroutine(CreateDownload(uid, callback));
        }
    }

    private IEnumerator CreateDownload(int uid, ExeFunction callback)
    {
        string url = string.Format(GameConfig.URL_WECHAT_HEAD, uid);
        // The tick count makes each request URL differ, so a fresh copy is fetched rather than a
        // cached response.
        WWW www = new WWW(url + "?t=" + DateTime.Now.Ticks);
        yield return www;

        Debug.Log("ImageFactory download:uid=" + uid + ",result=" + www.text);

        if (null == www.error)
        {
            // Two downloads for the same uid can both be in flight, because the cache fills only
            // on completion; this check keeps Add from throwing when the second one finishes.
            if (!CacheImages.ContainsKey(uid))
            {
                CacheImages.Add(uid, www.texture);
            }
        }
        else
        {
            if (!CacheImages.ContainsKey(uid))
            {
                CacheImages.Add(uid, defaultImage);
            }
        }

        if (null != callback)
        {
            //执行回调
            callback();
        }
    }

    /// <summary>
    /// 下载指定uid的微信头像
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="texture"></param>
    public void DownloadImage(int uid, UITexture texture)
    {
        if (CacheImages.ContainsKey(uid))
        {
            if (null != texture)
            {
                texture.mainTexture = CacheImages[uid];
            }
        }
        else
        {
            // The default image is shown while the download is pending, then replaced when
            // CreateDownload completes.
            texture.mainTexture = defaultImage;
            StartCoroutine(CreateDownload(uid, texture));
        }
    }

    private IEnumerator CreateDownload(int uid, UITexture texture)
    {
        string url = string.Format(GameConfig.URL_WECHAT_HEAD, uid);
        WWW www = new WWW(url + "?t=" + DateTime.Now.Ticks);
        yield return www;

        Debug.Log("ImageFactory download:uid=" + uid + ",result=" + www.text);

        if (null == www.error)
        {
            if (!CacheImages.ContainsKey(uid))
            {
                CacheImages.Add(uid, www.texture);
            }
        }
        else
        {
            if (!CacheImages.ContainsKey(uid))
            {
                CacheImages.Add(uid, defaultImage);
            }
        }

        if (null != texture)
        {
            // The uid is always cached at this point, since one of the branches above has added it
            // or it was already present.
            texture.mainTexture = CacheImages[uid];
        }
    }

    /// <summary>
    /// 清空缓存
    /// </summary>
    public void ClearAll()
    {
        // Stopping the coroutines first means pending downloads never call their callbacks or set
        // textures after the cache is emptied.
        StopAllCoroutines();
        CacheImages.Clear();
    }
}
