using UnityEngine;
using FenteDex;

/// <summary>
/// 省电模式 (PLP_LowPower): while shown the frame rate drops to LowFrameRate; the first touch, key
/// or mouse move closes the panel and restores the frame rate.
/// </summary>
public class PowerSaveMode : GameUIPanelBase
{
    public const int LowFrameRate = 10;

    private int mOldFrameRate = -1;
    private bool mLowered = false;
    private Vector3 mShowMousePos = Vector3.zero;

    public override void OnShow()
    {
        if (!mLowered)
        {
            mOldFrameRate = Application.targetFrameRate;
            Application.targetFrameRate = LowFrameRate;
            mLowered = true;
        }
        mShowMousePos = Input.mousePosition;
    }

    public override void OnClose()
    {
        if (mLowered)
        {
            Application.targetFrameRate = mOldFrameRate;
            mLowered = false;
        }
    }

    public override void OnRemove()
    {
        OnClose();
    }

    void Update()
    {
        if (Input.anyKey || Input.touchCount > 0 || Input.mousePosition != mShowMousePos)
        {
            GameUIManager.instance.ShowWindow(PowerSaveModeManager.PanelName, false);
        }
    }
}
