using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音播放: one AudioSource a SoundType. Clips are Resources "Sound/&lt;name&gt;". The switches and
/// volumes come from UIGameSet (its PlayerPrefs, through MessageLogic.OnGameSoundSet).
/// </summary>
public class SoundHelper : MonoBehaviour
{
    public static SoundHelper Self;

    /// <summary>
    /// 背景音乐开关
    /// </summary>
    public bool BackSoundEnable = true;

    /// <summary>
    /// 音效开关
    /// </summary>
    public bool OtherSoundEnable = true;

    float otherVolume = 0.25f;
    bool isVoicePlaying;
    Dictionary<SoundType, AudioSource> sources = new Dictionary<SoundType, AudioSource>();

    SoundHelper()
    {
        Self = this;
    }

    void Awake()
    {
        MessageLogic.event_SetSound += OnSetSound;
        MessageLogic.event_ShowHideSound += OnShowHideSound;
    }

    /// <summary>
    /// type 1 is the effects, 2 the music
    /// </summary>
    void OnSetSound(int type, bool isOn, float value)
    {
        if (type == 2)
        {
            BackSoundEnable = isOn;
        }
        else
        {
            OtherSoundEnable = isOn;
            otherVolume = value;
        }
    }

    /// <summary>
    /// Voice messages mute the game sounds while they record or play.
    /// </summary>
    void OnShowHideSound(bool isShow)
    {
        isVoicePlaying = !isShow;
        foreach (AudioSource source in sources.Values)
        {
            source.mute = isVoicePlaying;
        }
    }

    AudioSource GetSource(SoundType type)
    {
        AudioSource source;
        if (!sources.TryGetValue(type, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.mute = isVoicePlaying;
            sources[type] = source;
        }
        return source;
    }

    public void PlayOneShot(string name, SoundType type = SoundType.uiSound, float delay = 0)
    {
        if (!OtherSoundEnable)
        {
            return;
        }
        if (delay > 0)
        {
            StartCoroutine(PlayLater(name, type, delay));
            return;
        }
        GetSource(type).PlayOneShot(Resources.Load<AudioClip>("Sound/" + name), otherVolume);
    }

    IEnumerator PlayLater(string name, SoundType type, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayOneShot(name, type);
    }

    /// <summary>
    /// 播放, replacing what the channel plays
    /// </summary>
    public void PlaySound(string name, SoundType type)
    {
        if (!OtherSoundEnable)
        {
            return;
        }
        AudioSource source = GetSource(type);
        source.clip = Resources.Load<AudioClip>("Sound/" + name);
        source.volume = otherVolume;
        source.Play();
    }

    public void StopSound(SoundType type)
    {
        GetSource(type).Stop();
    }
}
