/*
 * Handles the grab-banker multiplier markers for six seats and a breathing light effect for
 * sprites. Start finds the qiangz child under each of play0 to play5 and hides them all. LightSh
 * starts a loop that, while the sprite stays enabled, runs one there-and-back alpha pass of
 * shinelight every 2 × time seconds, matching that pass's two halves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Effecthelp : MonoBehaviour
{
    //抢庄倍数
    Transform[] Qzhuang = new Transform[6];
    public Effecthelp() { }
    private static Effecthelp self = null;
    public static Effecthelp Self
    {
        get { return self; }
    }
    void Start()
    {
        if (self == null)
        {
            self = this;
        }
        for (int i = 0; i < 6; i++)
        {
            Transform t = transform.FindChild("play" + i.ToString()).GetComponent<Transform>();
            //抢庄倍数
            Qzhuang[i] = t.FindChild("qiangz").GetComponent<Transform>();
        }
        Hide();
    }
    public void Hide()
    {
        //抢庄倍数
        foreach (Transform QZbs in Qzhuang)
        {
            QZbs.gameObject.SetActive(false);
        }
    }
    void LightSh(UISprite light, byte fromalpha, byte toalpha, float time)
    {
        StartCoroutine(lgtshine(light, fromalpha, toalpha, time));
    }
    IEnumerator lgtshine(UISprite light, byte fromalpha, byte toalpha, float time)
    {
        while (light.enabled)
        {
            ShineLight(light, fromalpha, toalpha, time);
            yield return new WaitForSeconds(time * 2);
        }
    }
    /// <summary>
    /// 播放呼吸动画
    /// </summary>
    /// <param name="light"> 操作sprite对象</param>
    /// <param name="fromalpha"> 起始alpha</param>
    /// <param name="toalpha"> 结束alpha</param>
    /// <param name="time"> 呼吸时间</param>
    void ShineLight(UISprite light, byte fromalpha, byte toalpha, float time)
    {
        StartCoroutine(shinelight(light, fromalpha, toalpha, time));
    }
    IEnumerator shinelight(UISprite light, byte fromalpha, byte toalpha, float time)
    {
        float startTime = Time.time;
        float progress = 0f, elapsed = 0;
        while (elapsed < time)
        {
            elapsed = Time.time - startTime;
            progress = elapsed / time;
            // RGB is forced to white, so any tint on the sprite is replaced. Lerp clamps progress,
            // so the last frame lands exactly on toalpha; for example, 0 to 255 over 1 s gives
            // alpha 127 at 0.5 s, since the byte cast truncates 127.5.
            light.color = new Color32(255, 255, 255, (byte)Mathf.Lerp(fromalpha, toalpha, progress));
            // Yielding a plain number waits one frame.
            yield return 2;
        }
        startTime = Time.time;
        progress = 0f; elapsed = 0f;
        while (elapsed < time)
        {
            elapsed = Time.time - startTime;
            progress = elapsed / time;
            light.color = new Color32(255, 255, 255, (byte)Mathf.Lerp(toalpha, fromalpha, progress));
            yield return 2;
        }
    }
}
