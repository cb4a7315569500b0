/*
 * Shows a settings panel that restores, displays and stores sound volumes, their on/off flags and
 * two toggle pairs through PlayerPrefs. Start finds the controls and binds the handlers once.
 * ShowSettingState then pushes the stored values into the toggles and sliders; Show does the same
 * after choosing a layout for the current scene. The volume changes made here end in the two
 * slider handlers, which set the icon, report to MessageLogic and store the value. OnClick reads
 * each icon's sprite name as its on/off state.
 */
using UnityEngine;

public class UIGameSet : MonoBehaviour 
{
    public static UIGameSet Self;

    #region Volume Params

    //声音滑动条
    private UISlider soundEffctSlider;

    ///背景音乐滑动条
    private UISlider backgroundSoundSlider;

    //声音开关
    private UISprite soundEffctIcon;

    //背景开关
    private UISprite backgroundSoundIcon;

    //登出按钮
    private GameObject logoffBtn;

    //退出按钮
    private GameObject btnReturn;

    private GameObject maskGo;

    private GameObject closeGo;

    //左边菜单
    GameObject soundGo;

    //滑按钮
    GameObject huaGo;
    //桌面按钮
    GameObject deskGo;

    /// <summary>
    /// ptTg and hnTg choose GameConfig.isPuTongHua; zmTg1 and zmTg2 choose GameConfig.zmIndex 1 or
    /// 2.
    /// </summary>
    UIToggle ptTg, hnTg, zmTg1, zmTg2;
    UISprite bgSprite;
    #endregion


    private UIGameSet() { Self = this; }
    bool isInit;
    public void Start()
    {

        // Start is public, so the lookups and bindings happen only on the first call, while
        // ShowSettingState below runs on every call.
        if (!isInit)
        {
            isInit = true;
            closeGo = transform.Find("BtnClose").gameObject;
            maskGo = transform.Find("Mask").gameObject;

            logoffBtn = transform.Find("BtnLoginOff").gameObject;
            btnReturn = transform.Find("BtnReturn").gameObject;

            bgSprite = transform.FindChild("bg").GetComponent<UISprite>();


            soundGo = transform.FindChild("Sound").gameObject;
            huaGo = transform.FindChild("Hua").gameObject;
            ptTg = transform.FindChild("Hua/putong").GetComponent<UIToggle>();
            hnTg = transform.FindChild("Hua/hainan").GetComponent<UIToggle>();
            deskGo = transform.FindChild("Desk").gameObject;
            zmTg1 = transform.FindChild("Desk/zm1").GetComponent<UIToggle>();
            zmTg2 = transform.FindChild("Desk/zm2").GetComponent<UIToggle>();

            soundEffctSlider = transform.Find("Sound/SoundEffect/Slider").GetComponent<UISlider>();
            backgroundSoundSlider = transform.Find("Sound/BackgroundSound/Slider").GetComponent<UISlider>();
            soundEffctIcon = transform.Find("Sound/SoundEffect/Icon").GetComponent<UISprite>();
            backgroundSoundIcon = transform.Find("Sound/BackgroundSound/Icon").GetComponent<UISprite>();

            EventDelegate.Add(soundEffctSlider.onChange, OnSoundEffctSlider);
            EventDelegate.Add(backgroundSoundSlider.onChange, OnBackgroundSoundSlider);
            UIEventListener.Get(closeGo).onClick = OnClick;
            UIEventListener.Get(maskGo).onClick = OnClick;
            UIEventListener.Get(logoffBtn).onClick = OnClick;
            UIEventListener.Get(btnReturn).onClick = OnClick;

            UIEventListener.Get(soundEffctIcon.gameObject).onClick = OnClick;
            UIEventListener.Get(backgroundSoundIcon.gameObject).onClick = OnClick;

            UIEventListener.Get(ptTg.gameObject).onClick = OnTgClick;
            UIEventListener.Get(hnTg.gameObject).onClick = OnTgClick;

            UIEventListener.Get(zmTg1.gameObject).onClick = OnTgClick;
            UIEventListener.Get(zmTg2.gameObject).onClick = OnTgClick;

            Hide();
        }
        ShowSettingState();
    }

    void OnGUI()
    {
    }

    /// <summary>
    /// 显示设置状态
    /// </summary>
    void ShowSettingState()
    {
        // A missing key reads as 1, so the first launch selects ptTg and sets
        // GameConfig.isPuTongHua to true. Any stored value other than 1 selects hnTg.
        if (PlayerPrefs.GetInt("isPuTongHua", 1) == 1)
        {
            GameConfig.isPuTongHua = true;
            ptTg.value = true;
            hnTg.value = false;
        }
        else
        {
            GameConfig.isPuTongHua = false;
            ptTg.value = false;
            hnTg.value = true;
        }

        // Only a stored 1 selects zmTg1; a stored 2, or any other value, selects zmTg2. The
        // OnTgClick call sets GameConfig.zmIndex, refreshes UIBg and UIGameTips when present, and
        // writes the key back.
        if (PlayerPrefs.GetInt("zhuoMian", 1) == 1)
        {
            zmTg1.value = true;
            zmTg2.value = false;
            OnTgClick(zmTg1.gameObject);
        }
        else
        {
            zmTg1.value = false;
            zmTg2.value = true;
            OnTgClick(zmTg2.gameObject);
        }

        //背景音乐开关
        if (PlayerPrefs.GetInt("IsBackSoundOpen", 1) == 1)
        {
            backgroundSoundIcon.spriteName = "ico_music_on";
            // 0.25 is used only when the key is missing; once the slider handler has run, the
            // stored value wins.
            backgroundSoundSlider.value = PlayerPrefs.GetFloat("NIUNIU_BGMUSIC", 0.25f);
        }
        else
        {
            backgroundSoundIcon.spriteName = "ico_music_off";
            backgroundSoundSlider.value = 0.0f;
        }

        //声音特效开关
        if (PlayerPrefs.GetInt("IsOptSoundOpen", 1) == 1)
        {
            soundEffctIcon.spriteName = "ico_music_on";
            soundEffctSlider.value = PlayerPrefs.GetFloat("NIUNIU_SOUNDEFFECT", 0.25f);
        }
        else
        {
            soundEffctIcon.spriteName = "ico_music_off";
            soundEffctSlider.value = 0.0f;
        }
        // These calls bring the icons, the MessageLogic sound settings and the stored flags in
        // line with the restored slider values, whether or not the assignments above raised
        // onChange. For example, IsBackSoundOpen 0 gives a slider of 0, so the handler reports (2,
        // false, 0) and writes the flag 0 again.
        OnBackgroundSoundSlider();
        OnSoundEffctSlider();

    }

    /// <summary>
    /// 隐藏GameSet界面
    /// </summary>
    public void Hide()
    {
        // logoffBtn is hidden here as well; Show turns it back on outside the Game scene.
        logoffBtn.SetActive(false);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 显示GameSet界面
    /// </summary>
    public void Show()
    {
        // In the Game scene the panel uses the other background, hides the logoff and return
        // buttons, shows the Hua and Desk groups and moves Sound to y = -35. Elsewhere it does the
        // reverse and puts Sound at the origin.
        if (UIGlobal.curScene == UIGlobal.CurScene.Game)
        {
            bgSprite.spriteName = "bg_pop_03_02";
            logoffBtn.SetActive(false);
            btnReturn.SetActive(false);

            huaGo.SetActive(true);
            deskGo.SetActive(true);
            soundGo.transform.localPosition = new Vector3(0, -35);
        }
        else
        {
            bgSprite.spriteName = "bg_pop_03_01";
            logoffBtn.SetActive(true);
            btnReturn.SetActive(true);
            huaGo.SetActive(false);
            deskGo.SetActive(false);
            soundGo.transform.localPosition = new Vector3(0, 0);
        }
        // State is refreshed before activation, so the panel opens already showing the stored
        // values.
        ShowSettingState();
        gameObject.SetActive(true);
    }
    void OnTgClick(GameObject go)
    {
        if(go == zmTg1.gameObject)
        {
            GameConfig.zmIndex = 1;
            // UIBg.Self and UIGameTips.Self are checked first because either may be null or
            // destroyed in the current scene.
            if(UIBg.Self)
            {
                UIBg.Self.UpdateZM();
            }
            if(UIGameTips.Self)
            {
                UIGameTips.Self.UpdateZM();
            }
            PlayerPrefs.SetInt("zhuoMian", 1);
        }
        else if(go == zmTg2.gameObject)
        {
            GameConfig.zmIndex = 2;
            if (UIBg.Self)
            {
                UIBg.Self.UpdateZM();
            }
            if (UIGameTips.Self)
            {
                UIGameTips.Self.UpdateZM();
            }
            PlayerPrefs.SetInt("zhuoMian", 2);
        }
        else
        {
            // Any other sender, ptTg or hnTg, lands here. The choice is read from ptTg alone, so
            // ptTg on stores 1 and ptTg off stores 0.
            GameConfig.isPuTongHua = ptTg.value;
            PlayerPrefs.SetInt("isPuTongHua", GameConfig.isPuTongHua ? 1 : 0);
        }
    }

    /// <summary>
    /// 点击退出
    /// </summary>
    void OnClick(GameObject go)
    {
        //关闭GameSet界面
        if (go == closeGo)
        {
            Hide();
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
        }

        //关闭GameSet界面
        else if (go == maskGo)
        {
            // A mask click closes the panel without the click sound.
            Hide();
        }
        //登出
        else if (go == logoffBtn)
        {
            Hide();
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            MessageLogic.instance.LogOff();
            //从代理确定需求:登出游戏回登录界面
            if (!MessageManage.IsConnected)
            {
                UIGlobal.ShowLogin();
            }
        }
        else if (go == btnReturn)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            Hide();
        }

        //音效开关
        else if (go == soundEffctIcon.gameObject)
        {
            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            // The icon's sprite name is the on/off state; the slider handlers keep it matched to
            // whether the slider is above 0.
            if (soundEffctIcon.spriteName == "ico_music_on")
            {
                PlayerPrefs.SetInt("IsOptSoundOpen", 0);
                // Setting the slider fires onChange, which also writes the off flag to
                // PlayerPrefs.
                soundEffctSlider.value = 0.0f;

                // 关闭声音
                SoundHelper.Self.OtherSoundEnable = false;
            }
            else
            {
                PlayerPrefs.SetInt("IsOptSoundOpen", 1);

                // Turning sound on restores the last volume stored above 0, or 1.0 if none was
                // ever stored.
                if (PlayerPrefs.HasKey("NIUNIU_SOUNDEFFECT"))
                {
                    soundEffctSlider.value = PlayerPrefs.GetFloat("NIUNIU_SOUNDEFFECT");
                }
                else
                {
                    soundEffctSlider.value = 1.0f;
                }
                // Called in addition to any onChange the assignment raises, so the state is
                // applied in either case; the handler may run twice.
                OnSoundEffctSlider();

                // 打开声音
                SoundHelper.Self.OtherSoundEnable = true;
            }
        }
        //音乐开关
        else if (go == backgroundSoundIcon.gameObject)
        {

            SoundHelper.Self.PlayOneShot("btnclick", SoundType.uiSound);
            // Uses the same scheme as the effect icon, with IsBackSoundOpen, NIUNIU_BGMUSIC and
            // SoundHelper.BackSoundEnable.
            if (backgroundSoundIcon.spriteName == "ico_music_on")
            {
                PlayerPrefs.SetInt("IsBackSoundOpen", 0);
                backgroundSoundSlider.value = 0.0f;
                // 关闭音乐
                SoundHelper.Self.BackSoundEnable = false;
            }
            else
            {
                PlayerPrefs.SetInt("IsBackSoundOpen", 1);
                if (PlayerPrefs.HasKey("NIUNIU_BGMUSIC"))
                {
                    backgroundSoundSlider.value = PlayerPrefs.GetFloat("NIUNIU_BGMUSIC");

                }
                else
                {
                    backgroundSoundSlider.value = 1.0f;
                }
                OnBackgroundSoundSlider();

                // 打开音乐
                SoundHelper.Self.BackSoundEnable = true;
            }

        }

    }

    /// <summary>
    /// 背景音量滚动条
    /// </summary>
    void OnBackgroundSoundSlider()
    {
        // Any value above 0 counts as on. For example, dragging to 0.6 shows the on icon, reports
        // (2, true, 0.6) and stores 0.6 with IsBackSoundOpen 1. Dragging to 0 shows the off icon,
        // reports (2, false, 0) and stores IsBackSoundOpen 0.
        backgroundSoundIcon.spriteName = backgroundSoundSlider.value > 0.0f ? "ico_music_on" : "ico_music_off";

        MessageLogic.OnGameSoundSet(2, backgroundSoundSlider.value > 0.0f, backgroundSoundSlider.value);

        if (backgroundSoundSlider.value > 0.0f)
        {
            PlayerPrefs.SetFloat("NIUNIU_BGMUSIC", backgroundSoundSlider.value);
            PlayerPrefs.SetInt("IsBackSoundOpen", 1);
        }
        else
        {
            // Only the off flag is stored: the last volume above 0 stays for unmuting.
            PlayerPrefs.SetInt("IsBackSoundOpen", 0);

        }
    }
    /// <summary>
    /// 音效音量滚动条
    /// </summary>
    void OnSoundEffctSlider()
    {
        // Works like the background handler, with 1 as the first argument and the
        // NIUNIU_SOUNDEFFECT and IsOptSoundOpen keys. A value of 0 keeps the last stored effect
        // volume for the icon click to restore.
        soundEffctIcon.spriteName = soundEffctSlider.value > 0.0f ? "ico_music_on" : "ico_music_off";
        MessageLogic.OnGameSoundSet(1, soundEffctSlider.value > 0.0f, soundEffctSlider.value);

        if (soundEffctSlider.value > 0.0f)
        {
            PlayerPrefs.SetFloat("NIUNIU_SOUNDEFFECT", soundEffctSlider.value);
            PlayerPrefs.SetInt("IsOptSoundOpen", 1);
        }
        else
        {
            PlayerPrefs.SetInt("IsOptSoundOpen", 0);
        }
    }
}
