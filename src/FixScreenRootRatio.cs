/*
 * Sets UIRoot.manualHeight in Awake so a 1280-wide layout fits screens taller than 16:9.
 */
using System;
using UnityEngine;

public class FixScreenRootRatio : MonoBehaviour
{
    readonly int ManualWidth = 1280;
    readonly int ManualHeight = 720;

    void Awake()
    {
        UIRoot root = transform.GetComponent<UIRoot>();
        // Example: at 1024x768, 0.75 > 0.5625, so manualHeight = 960.
        if (Convert.ToSingle(Screen.height) / Screen.width > Convert.ToSingle(ManualHeight) / ManualWidth)
            root.manualHeight = Mathf.RoundToInt(Convert.ToSingle(ManualWidth) / Screen.width * Screen.height);
        else
            root.manualHeight = ManualHeight;
    }
}
