using UnityEngine;

//资源下载完成
public delegate void DownLoadCallBack(WWW www);
