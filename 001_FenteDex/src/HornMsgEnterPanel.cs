/*
 * Horn broadcast entry window (PHE_HornEnter), opened by using a horn item: the player types a line (input) and sends
 * it (b_send) on the shout channel, which the server broadcasts to everyone as a horn (VIP) line; bquit closes.
 */
using UnityEngine;
using FenteDex;
using Common;

public class HornMsgEnterPanel : GameUIPanelBase
{
    private UIInput mInput;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mInput = ObjectCommon.GetChildComponent<UIInput>(window, "input");
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_send");
        if (button != null)
        {
            button.OnButtonClick = OnSendClick;
        }
        button = ObjectCommon.GetChildComponent<ExUIButton>(window, "bquit");
        if (button != null)
        {
            button.OnButtonClick = OnCloseClick;
        }
    }

    public override void OnShow()
    {
        if (mInput != null)
        {
            mInput.text = string.Empty;
        }
    }

    private void OnSendClick()
    {
        if (mInput == null || string.IsNullOrEmpty(mInput.text))
        {
            return;
        }
        Singleton<ChatManager>.GetInstance().SendChannelChat(TChatChannel.shout, mInput.text);
        OnCloseClick();
    }

    private void OnCloseClick()
    {
        GameUIManager.instance.ShowWindow("PHE_HornEnter", false, null);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
