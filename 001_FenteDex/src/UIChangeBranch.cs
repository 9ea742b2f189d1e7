/*
 * A branch-selection panel. Awake caches its window, list view and channel button from child paths
 * under Anchor/Window. Each show re-enables the channel button, and the close button hides the
 * "PBa_branch" window.
 */
using UnityEngine;

public class UIChangeBranch : GameUIPanelBase {
    GameObject mWindow;
    ExUIListViewTest mChanelViewTest;
    ExUIButton mChanelButton;


    void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (mWindow == null)
        {
         }

        ExUIButton btn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/b2");
        if(btn !=null)
        {
            btn.OnButtonClick = OnCloseButton;
        }

       mChanelViewTest = ObjectCommon.GetChildComponent<ExUIListViewTest>(mWindow, "lv2/sv1/ExUIGrid/ExUIDragPanelContents/fenxian");
        if (mChanelViewTest == null)
        {
        }       

        mChanelButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv2/sv1/ExUIGrid/ExUIDragPanelContents/fenxian/b1");
        if (mChanelButton == null)
        {
        }         
    }

    public override void OnShow()
    {
        if (mChanelButton != null)
        {
            // Setting disable to false every time the panel is shown means a disabled state from
            // an earlier showing does not carry over.
            mChanelButton.disable = false;
        }
    }
    
    void OnCloseButton()
    {
        GameUIManager.instance.ShowWindow("PBa_branch", false);
    }
    
    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        mWindow = null;
        mChanelViewTest = null;
        mChanelButton = null;
    }
}
