/*
 * Popup that shows the sale text prepared by UIDragBagSellSuccessPanelManager and closes itself.
 * OnShow copies the manager's content into the label and restarts a timer. Update hides
 * "PCt_Congratulations" once more than 1.5 seconds have built up, and clicking the "ss1" object
 * hides it sooner.
 */
using Common;
using UnityEngine;
using FenteDex;

public class UIDragBagSellSuccessPanel : GameUIPanelBase
{
    private GameObject mWindow;
    private ExUIRichLabel mLabel;
    private float mTotalTime;
    private GameObject jewel;

    private void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_7);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        var closeButton = ObjectCommon.GetChild(mWindow, "lv0/ss1");
        if (closeButton != null)
        {
            UIEventListener evt = UIEventListener.Get(closeButton);
            evt.onClick = OnClickCloseButton;
        }
        // If the label is not found, OnShow skips setting the text, but the timer still closes the
        // popup.
        mLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv0/rl1");
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {


    }

    public override void OnShow()
    {
        // Resetting the timer here gives each showing its own 1.5 seconds.
        mTotalTime = 0;
        if (mLabel != null)
        {
            mLabel.text = UIDragBagSellSuccessPanelManager.GetInstance().content;
        }
    }

    private void Update()
    {
        mTotalTime += Time.deltaTime;
        // At 60 frames per second, deltaTime is about 0.0167, so the popup closes after roughly 90
        // frames.
        if (mTotalTime > 1.5f)
        {
            GameUIManager.instance.ShowWindow("PCt_Congratulations", false);
        }
    }

    private void OnClickCloseButton(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PCt_Congratulations", false);
    }
}
