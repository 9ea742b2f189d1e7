/*
 * System prompt window (PPR_Prompt) for disconnects, death and other notices. The window is made
 * early and hidden; it listens for GEUIPromptMsgShow (prompt type, whether the mask is opaque,
 * text) and then shows itself with the text. Its OK ("b1") and close ("b2") buttons hide it and
 * push GEPromptOKClicked or GEPromptCloseClicked with the prompt type, which the managers answer
 * (for example reconnecting or returning to login).
 */
using UnityEngine;
using FenteDex;
using Common;

public class UIPrompt : GameUIPanelBase
{
    private const string WindowName = "PPR_Prompt";

    private PromptUIType mType = PromptUIType.UnKnown;
    private string mText = string.Empty;
    private bool mOpaqueMask = false;

    private UILabel mTextLabel;
    private ExUIRichLabel mRichText;
    private ExUIButton mOkButton;
    private ExUIButton mCloseButton;
    private UIWidget mMask;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        GameObject root = window != null ? window : gameObject;
        mTextLabel = ObjectCommon.GetChildComponent<UILabel>(root, "l1");
        mRichText = ObjectCommon.GetChildComponent<ExUIRichLabel>(root, "rl1");
        mMask = ObjectCommon.GetChildComponent<UIWidget>(gameObject, "mask");
        SetExUIButtonEvent(ref mOkButton, "b1", OnOkClick);
        SetExUIButtonEvent(ref mCloseButton, "b2", OnCloseClick);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIPromptMsgShow, OnPromptShow);
    }

    void OnDestroy()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIPromptMsgShow, OnPromptShow);
    }

    private void OnPromptShow(ClientEvent eve)
    {
        mType = PromptUIType.UnKnown;
        mOpaqueMask = false;
        mText = string.Empty;
        eve.GetParameter(ref mType, 0);
        eve.GetParameter(ref mOpaqueMask, 1);
        eve.GetParameter(ref mText, 2);
        GameUIManager.instance.ShowWindow(WindowName, true);
        Refresh();
    }

    private void Refresh()
    {
        if (mTextLabel != null)
        {
            mTextLabel.text = mText;
        }
        if (mRichText != null)
        {
            mRichText.text = mText;
        }
        if (mMask != null)
        {
            mMask.alpha = mOpaqueMask ? 0.5f : 0.01f;
        }
    }

    private void PushClick(GameEventID id)
    {
        GameUIManager.instance.CloseWindow(WindowName);
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(id);
            eve.AddParameter(mType);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    private void OnOkClick()
    {
        PushClick(GameEventID.GEPromptOKClicked);
    }

    private void OnCloseClick()
    {
        PushClick(GameEventID.GEPromptCloseClicked);
    }

    public override void OnShow()
    {
        Refresh();
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
