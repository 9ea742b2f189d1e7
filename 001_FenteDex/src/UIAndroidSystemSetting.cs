/*
 * System settings window (PAb_About): checkboxes for sound ("c1"), music ("c2"), hiding effects
 * ("c3") and hiding pets ("c4"). Showing the window reads the saved settings into them; changing
 * one saves and applies it through UIAndroidSystemSettingManager. Close ("lv0/bquit") toggles the window off as
 * the legacy settings panel's close does.
 */
using UnityEngine;
using FenteDex;

public class UIAndroidSystemSetting : GameUIPanelBase
{
    /// <summary>
    /// Checkbox i is the child "c(i+1)" of the window, so index order (sound, music, hide effects,
    /// hide pets) must match mStates, the reads in OnShow and the switch in Update.
    /// </summary>
    private ExUICheckbox[] mChecks = new ExUICheckbox[4];
    /// <summary>
    /// The last value seen for each checkbox; Update compares against it, so a save happens only
    /// when a box actually changed.
    /// </summary>
    private bool[] mStates = new bool[4];

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        // Falls back to this object's own children when FindWindow returns null.
        GameObject root = window != null ? window : gameObject;
        for (int i = 0; i < mChecks.Length; ++i)
        {
            mChecks[i] = ObjectCommon.GetChildComponent<ExUICheckbox>(root, "c" + (i + 1).ToString());
        }
        GameObject close = ObjectCommon.GetChild(root, "lv0/bquit", true);
        if (close != null)
        {
            UIEventListener.Get(close).onClick = OnCloseClicked;
        }
    }

    void OnCloseClicked(GameObject go)
    {
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(Common.GameEventID.GEShowWindow);
            e.AddParameter("PAb_About");
            RealSingleton<ClientEventManager>.Instance.PushEvent(e);
        }
    }

    /// <summary>
    /// Any non-zero stored int counts as on; def is used only when the key was never saved.
    /// </summary>
    private bool Saved(string key, int def)
    {
        return PlayerPrefs.GetInt(key, def) != 0;
    }

    public override void OnShow()
    {
        // The defaults here (sound and music on, effects and pets shown) are the same ones
        // UIAndroidSystemSettingManager uses when it reads these keys.
        mStates[0] = Saved(UIAndroidSystemSettingManager.KeyAudio, 1);
        mStates[1] = Saved(UIAndroidSystemSettingManager.KeyMusic, 1);
        mStates[2] = Saved(UIAndroidSystemSettingManager.KeyHideFx, 0);
        mStates[3] = Saved(UIAndroidSystemSettingManager.KeyHidePet, 0);
        for (int i = 0; i < mChecks.Length; ++i)
        {
            if (mChecks[i] != null)
            {
                // mStates is set before the box, so both hold the same value and the next Update
                // sees no change and saves nothing.
                mChecks[i].isChecked = mStates[i];
            }
        }
    }

    /// <summary>
    /// Polls the checkboxes every frame instead of using a change callback.
    /// </summary>
    void Update()
    {
        UIAndroidSystemSettingManager manager = Singleton<UIAndroidSystemSettingManager>.GetInstance();
        for (int i = 0; i < mChecks.Length; ++i)
        {
            if (mChecks[i] == null || mChecks[i].isChecked == mStates[i])
            {
                continue;
            }

            // Recorded before saving, so the same change is not saved again next frame.
            mStates[i] = mChecks[i].isChecked;
            switch (i)
            {
                case 0: manager.SaveAudioSetting(mStates[i]); break;
                case 1: manager.SaveMusicSetting(mStates[i]); break;
                case 2: manager.SaveHideFxSetting(mStates[i]); break;
                case 3: manager.SaveHidePetSetting(mStates[i]); break;
            }
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
