/*
 * Plays the level-up window: each show restarts a scale tween and the level-up sound and sets a
 * fixed icon. When the tween finishes, "PLU_LevelUP" is hidden.
 */
using UnityEngine;
using Common;

public class UILevelUpPanel :GameUIPanelBase
{
    TweenScale mTS;
    GameObject mSpriteObj;

    public AudioSource mLevelupSound;
    private SimpleIcon mSimpleIcon = null;

    void Awake()
    {
        mTS = gameObject.GetComponentInChildren<TweenScale>();
        // The finish callback calls OnLevelUpPanelClose, which hides this window when the scale
        // tween ends.
        mTS.callWhenFinished = "OnLevelUpPanelClose";

        mSpriteObj = ObjectCommon.GetChild(gameObject, "ss1", true);
        UISprite uisprite = mSpriteObj.GetComponent<UISprite>();
        if (uisprite != null)
        {
            uisprite.atlas = null;
            mSimpleIcon = uisprite.gameObject.AddComponent<SimpleIcon>();
        }
        UILevelUpAsset uiLevelupAsset = gameObject.GetComponent<UILevelUpAsset>();
        if (null != uiLevelupAsset)
        {
            // A sound on UILevelUpAsset replaces the one assigned to this field.
            mLevelupSound = uiLevelupAsset.mLevelupSound;
        }
    }

    public override void OnClose()
    {
        
    }

    public override void OnShow()
    {
        // Reset followed by enable replays the scale tween from its start on every show.
        mTS.Reset();
        mTS.enabled = true;
        if (null != mLevelupSound)
        {
            // Stopping first makes a repeat show restart the sound from the beginning instead of
            // letting it run on.
            if (mLevelupSound.isPlaying)
            {
                mLevelupSound.Stop();
            }
            mLevelupSound.Play();
        }

        if (mSimpleIcon != null)
        {
            mSimpleIcon.ClearIcon();
            mSimpleIcon.SetIcon("hud_03_dyn", "wsjl");
        }
    }

    public override void OnRemove()
    {
        mTS = null;
        mSpriteObj = null;
        mLevelupSound = null;
    }

    void OnLevelUpPanelClose()
    {
        GameUIManager.instance.ShowWindow("PLU_LevelUP", false);
    }
}
