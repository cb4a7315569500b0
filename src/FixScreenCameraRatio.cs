/*
 * Letterboxes or pillarboxes the attached Camera so its viewport keeps a 1280:720 aspect. The
 * viewport is computed once in Start when IsFix is true, so a later resolution change keeps the
 * old rect.
 */
using UnityEngine;

public class FixScreenCameraRatio : MonoBehaviour
{
    // 主屏幕之前屏幕的宽高
    int _oldScreenWidth = 0;
    int _oldScreenHeight = 0;

    //固定屏幕的宽高比
    readonly float FixScreenRatioW = 1280;
    readonly float FixScreenRatioH = 720;

    bool IsFix = true;


    void Start()
    {
        _oldScreenWidth = Screen.width;
        _oldScreenHeight = Screen.height;

        if (IsFix)
        {
            Scale();
        }
    }

    /// <summary>
    ///  锁定屏幕分辨率
    /// </summary>
    void Scale()
    {
        float targetaspect = FixScreenRatioW / FixScreenRatioH;// 固定的宽高比
        float windowaspect = (float)Screen.width / (float)Screen.height;// 当前壁纸宽高比
        float scaleheight = windowaspect / targetaspect; // 计算壁纸宽高比的缩放比率
        Camera camera = GetComponent<Camera>();// 获取背景相机

        // Example: 1024x768 gives 1.333 / 1.778 = 0.75, so the viewport is 0.75 high and starts at
        // y 0.125, with bars above and below.
        if (scaleheight < 1.0f)// 屏幕的实际宽高比 < 固定的屏幕宽高比
        {  
            Rect rect = camera.rect;
            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;
        
            camera.rect = rect;
        }
        else
        {
            // Example: 2340x1080 gives scaleheight 1.219, scalewidth 0.821 and x 0.090, with bars
            // left and right; an exact 16:9 screen gets the full rect.
            float scalewidth = 1.0f / scaleheight;

            Rect rect = camera.rect;
            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            camera.rect = rect;
        }
    }
}
