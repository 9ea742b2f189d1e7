/*
 * Controls the activation-code dialog: Awake finds the window, wires the submit and cancel buttons
 * and the input field, and sets the UI layer. Submitting checks the entered length against two
 * configured lengths, then passes the text to ActivationCodeManager and sends the request; show
 * and close both clear the input label.
 */
using UnityEngine;
using FenteDex;
class UIActivationCodePanel : GameUIPanelBase
{
    private GameObject mWindow = null;

    private ExUIButton mActiveBtn = null;
    private ExUIButton mCancleBtn = null;
    private UIInput mKeyCode = null;

    /// <summary>
    /// The child paths are looked up once; a missing button simply goes unwired.
    /// </summary>
    private void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_2);
        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        mActiveBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b1");
        if (mActiveBtn != null)
        {
            mActiveBtn.OnButtonClick = OnActiveClick;
        }

        mCancleBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b2");
        if (mCancleBtn != null)
        {
            mCancleBtn.OnButtonClick = OnCancleClick;
        }

        mKeyCode = ObjectCommon.GetChildComponent<UIInput>(mWindow, "input/ss1");
    }

    public override void OnShow()
    {
        if (mKeyCode != null && mKeyCode.label != null)
        {
            mKeyCode.label.text = string.Empty;
        }
    }

    private void OnActiveClick()
    {
        if (mKeyCode != null)
        {
            if (mKeyCode.label == null)
            {
                return;
            }
            // The length check applies only when both configured lengths are positive, and the
            // code must match one of them. Example: with lengths 16 and 20, an 18-character entry
            // shows the ACERRORLEN message and nothing is sent.
            int codeLen = mKeyCode.label.text.Length;
            if (xyjClient.Setting.ActivationCode.ActivationCodeLength1 > 0 && xyjClient.Setting.ActivationCode.ActivationCodeLength2 > 0 
                && codeLen != xyjClient.Setting.ActivationCode.ActivationCodeLength1 && codeLen != xyjClient.Setting.ActivationCode.ActivationCodeLength2)
                {
                    RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("ACERRORLEN");
                    return;
                }
            // InitInfo must run before sendRequire so that the request carries the entered code.
            ActivationCodeManager.Instance.InitInfo(mKeyCode.text);
            ActivationCodeManager.Instance.sendRequire();
        }
    }

    private void OnCancleClick()
    {
         // Cancel hides the panel by its registered name, and only while it is visible.
         if (GameUIManager.instance.IsPanelVisible("PAC_ActivationCode"))
         {
             GameUIManager.instance.ShowWindow("PAC_ActivationCode", false, null);
         }
    }

    public override void OnClose()
    {
        if (mKeyCode != null && mKeyCode.label != null)
        {
            mKeyCode.label.text = string.Empty;
        }
    }

    public override void OnClear()
    {
        base.OnClear();
    }

    /// <summary>
    /// Drops the cached widget references when the panel is removed.
    /// </summary>
    public override void OnRemove()
    {
        mActiveBtn = null;
        mCancleBtn = null;
        mKeyCode = null;
    }
}
