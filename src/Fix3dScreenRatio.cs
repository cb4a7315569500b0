/*
 * Widens the 3D camera's 30° field of view in proportion to how much taller than 16:9 the screen
 * is; screens at 16:9 or wider keep 30°.
 */
using UnityEngine;
using System;

public class Fix3dScreenRatio : MonoBehaviour
{
    Camera _camera;
    void Start()
    {
        int width = 1280;
        int height = 720;

        int hightTs;
        // For example, 1280×960: 0.75 > 0.5625, so the height becomes 960, the ratio is 1.33 and
        // the FOV is 40°.
        if (Convert.ToSingle(Screen.height) / Screen.width > Convert.ToSingle(height) / width)
        {
            hightTs = Mathf.RoundToInt(Convert.ToSingle(width) / Screen.width * Screen.height);
        }
        else hightTs = height;

        _camera = GetComponent<Camera>();

        UIRoot root = FindObjectOfType<UIRoot>();
        float ratio = hightTs / 720.0f;

        _camera.fieldOfView = 30f * ratio;
    }
}
