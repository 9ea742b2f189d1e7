/*
 * The player's system settings kept in PlayerPrefs and applied on start: sound and music on or
 * off, hiding other players' effects, the display quality level and hiding pets. Each set...
 * method reads its saved value (on, and the current quality, when nothing was saved) and applies
 * it; the Save... methods store a new value and apply it.
 */
using UnityEngine;
using FenteDex;

public class UIAndroidSystemSettingManager : Singleton<UIAndroidSystemSettingManager>
{
    public const string KeyAudio = "T3.SET.AUDIO";
    public const string KeyMusic = "T3.SET.MUSIC";
    public const string KeyHideFx = "T3.SET.HIDEFX";
    public const string KeyDisplay = "T3.SET.DISPLAY";
    public const string KeyHidePet = "T3.SET.HIDEPET";

    private bool mHideFx = false;

    public bool hideFx
    {
        get { return mHideFx; }
    }

    public void setAudioSetting()
    {
        bool on = PlayerPrefs.GetInt(KeyAudio, 1) != 0;
        Singleton<AudioManager>.GetInstance().ChangeAudioVolume(on ? 1f : 0f);
        NGUITools.soundVolume = on ? 1f : 0f;
    }

    public void setMucicSetting()
    {
        bool on = PlayerPrefs.GetInt(KeyMusic, 1) != 0;
        Singleton<AudioManager>.GetInstance().ChangeSceneMusicVolume(on ? 1f : 0f);
    }

    public void setHideFxSetting()
    {
        mHideFx = PlayerPrefs.GetInt(KeyHideFx, 0) != 0;
    }

    public void setDisplaySetting()
    {
        int level = PlayerPrefs.GetInt(KeyDisplay, QualitySettings.GetQualityLevel());
        if (level != QualitySettings.GetQualityLevel())
        {
            QualitySettings.SetQualityLevel(level);
        }
        HardWareQuality.SetQualityAll();
    }

    public void setHidePetSetting()
    {
        Singleton<PetVisibilityManager>.GetInstance().HidePet = PlayerPrefs.GetInt(KeyHidePet, 0) != 0;
    }

    public void SaveAudioSetting(bool on)
    {
        PlayerPrefs.SetInt(KeyAudio, on ? 1 : 0);
        setAudioSetting();
    }

    public void SaveMusicSetting(bool on)
    {
        PlayerPrefs.SetInt(KeyMusic, on ? 1 : 0);
        setMucicSetting();
    }

    public void SaveHideFxSetting(bool hide)
    {
        PlayerPrefs.SetInt(KeyHideFx, hide ? 1 : 0);
        setHideFxSetting();
    }

    public void SaveDisplaySetting(int level)
    {
        PlayerPrefs.SetInt(KeyDisplay, level);
        setDisplaySetting();
    }

    public void SaveHidePetSetting(bool hide)
    {
        PlayerPrefs.SetInt(KeyHidePet, hide ? 1 : 0);
        setHidePetSetting();
    }
}
