/*
 * Scales the hand camera for screens taller than 16:9: the same height ratio used for the 3D
 * camera grows its orthographic size, its local height and its x tilt.
 */
using UnityEngine;
using System;

public class FixHandScreenRatio : MonoBehaviour
{
    Camera _camera;
    void Start()
    {
        int width = 1280;
        int height = 720;
        int hightTs;
        if (Convert.ToSingle(Screen.height) / Screen.width > Convert.ToSingle(height) / width)
        {
            hightTs = Mathf.RoundToInt(Convert.ToSingle(width) / Screen.width * Screen.height);
        }
        else
        {
            hightTs = height;
        }
        _camera = GetComponent<Camera>();

        UIRoot root = FindObjectOfType<UIRoot>();
        float ratio = hightTs / 720.0f;

        // For example, ratio 1.33 gives a size of about 0.175 and a tilt of about 10.7°; at 16:9
        // or wider the values stay at 0.131 and 8°, and the height is unchanged.
        _camera.orthographicSize = 0.131f * ratio;
        _camera.transform.localPosition = new Vector3(_camera.transform.localPosition.x, _camera.transform.localPosition.y * ratio, _camera.transform.localPosition.z);
        _camera.transform.localRotation = Quaternion.Euler(8f * ratio, 0, 0);
    }
}
