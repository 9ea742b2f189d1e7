/*
 * Draws one row of the mail list. Init binds the row's title, sender and time labels, a select
 * button and a checkbox. DataInit copies one Mail into the row and keeps its id. Clicking the row
 * pushes a GEMailSelect event with that id, which UIMailbox handles to show the mail's details.
 * UIMailbox also reads mMailId to find the row to remove when a mail is deleted.
 */
using UnityEngine;
using FenteDex;

public class UIMailItem : EXUIListItemTest
{
    /// <summary>
    /// 标题
    /// </summary>
    private ExUIRichLabel mRLabelTitle;

    /// <summary>
    /// 发送时间
    /// </summary>
    private ExUIRichLabel mRlabelTime;

    /// <summary>
    /// 发件人
    /// </summary>
    private UILabel mLabelSenderName;

    /// <summary>
    /// 多选框
    /// </summary>
    private ExUICheckbox mCheckbox;

    /// <summary>
    /// mailId
    /// </summary>
    public ulong mMailId;
    // Use this for initialization
    public override void Release()
    {
        base.Release();
    }

    public override void Init(UnityEngine.GameObject obj)
    {
        // The labels are blanked here, so a row shows nothing until DataInit fills it.
        base.Init(obj);

        //标题
        mRLabelTitle = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "r_title");
        if (mRLabelTitle != null)
        {
            mRLabelTitle.text = string.Empty;
        }

        //发送人
        mLabelSenderName = ObjectCommon.GetChildComponent<UILabel>(obj, "l2");
        if (mLabelSenderName != null)
        {
            mLabelSenderName.text = string.Empty;
        }

        //发送时间
        mRlabelTime = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "r_time");
        if (mRlabelTime != null)
        {
            mRlabelTime.text = string.Empty;
        }

        //邮件选中按钮
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(obj, "tab");
        if (null != button)
        {
            button.OnButtonClick = OnButtonDetailClicked;
        }

        //选择框
        mCheckbox = ObjectCommon.GetChildComponent<ExUICheckbox>(obj, "ro1");
        if (mCheckbox != null)
        {
            mCheckbox.isChecked = false;
            mCheckbox.onClickEvent = OnCheckBoxClicked;
        }
    }

    public void DataInit(Mail mail)
    {
        // A null mail returns before anything is written, so the row keeps its earlier id and
        // texts.
        if (mail == null)
        {
            return;
        }
        //标题
        mMailId = mail.mId;
        if (mRLabelTitle != null)
        {
            mRLabelTitle.text = mail.mMailTitle;
        }

        if (mLabelSenderName != null)
        {
            mLabelSenderName.text = mail.mSenderName;
        }

        if (mRlabelTime != null)
        {
            // The send time is shown in its default ToString form, with no formatting applied.
            mRlabelTime.text = mail.mSendTime.ToString();
        }
    }

    /// <summary>
    /// 点击邮件查看邮件的详细信息
    /// </summary>
    private void OnButtonDetailClicked()
    {
        // The mail id is the event's first parameter. UIMailbox.OnMailSelected reads it back from
        // index 0 into its selection.
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (clientEvent != null)
        {
            clientEvent.SetID(Common.GameEventID.GEMailSelect);
            clientEvent.AddParameter(mMailId);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
        }
    }

    /// <summary>
    /// 邮箱多选框
    /// </summary>
    private void OnCheckBoxClicked()
    {
       
    }
}
