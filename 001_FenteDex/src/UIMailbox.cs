/*
 * Runs the mail window: a list of UIMailItem rows, a detail pane with sender, title, body and four
 * UIAccessory slots, and buttons that pass actions to MailManager. Awake binds the widgets and
 * subscribes to three ClientEventManager events, which OnRemove unsubscribes. OnShow resets the
 * selection and starts the BetterShow coroutine to fill the list. After that, GEMailLoaded
 * rebuilds the list, GEMailSelect sets mSelectedMailId and redraws the details, and GEMailChanged
 * adds, removes or refreshes one mail. The detail pane is drawn from MailManager data through
 * FillMailInfo, keyed by mSelectedMailId.
 */
using UnityEngine;
using System.Collections;

public class UIMailbox : GameUIPanelBase
{

    /// <summary>
    /// 初始的邮件ID
    /// </summary>
    private const ulong InvalidMailId = 0;

    /// <summary>
    /// The number of attachment slots. FillMailInfo shows at most this many attachments and clears
    /// the rest.
    /// </summary>
    private const uint MaxItemNB = 4;

    /// <summary>
    /// 邮件列表
    /// </summary>
    private ExUIListViewTest mMailList;

    /// <summary>
    /// 发件人
    /// </summary>
    private UILabel mLabelSenderName;

    /// <summary>
    /// 标题
    /// </summary>
    private UILabel mLabelTitle;

    /// <summary>
    /// 邮件正文
    /// </summary>
    private ExUIRichLabel mRLabelBody;

    /// <summary>
    /// 选中的邮件ID
    /// </summary>
    private ulong mSelectedMailId;
    /// <summary>
    /// Slot i comes from child "lv0/receive/it{i}". Each use checks the entry for null in case a
    /// lookup failed.
    /// </summary>
    private UIAccessory[] mUIAccessories = new UIAccessory[MaxItemNB];

    /// <summary>
    /// Reused to build the slot paths. Its Length is reset to 0 before each path.
    /// </summary>
    private System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);
	// Use this for initialization
	void Awake () 
    {
        //显示层级
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_1);

        // If the window root is missing, no widgets are bound and no events are subscribed, so the
        // panel does nothing.
        GameObject anchorWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        if (null == anchorWindow)
        {
            return;
        }

        //邮件列表
        mMailList = ObjectCommon.GetChildComponent<ExUIListViewTest>(anchorWindow, "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission");

        //关闭按钮
        ExUIButton eUIbutton = ObjectCommon.GetChildComponent<ExUIButton>(anchorWindow, "lv0/b1");
        if (null != eUIbutton)
        {
            eUIbutton.OnButtonClick = OnButtonCloseClicked;
        }

        //删除全部邮件
        eUIbutton = ObjectCommon.GetChildComponent<ExUIButton>(anchorWindow, "lv0/receive/b1");
        if (eUIbutton != null)
        {
            eUIbutton.OnButtonClick = OnButtonDeleteAllClicked;
        }

        //删除已读邮件
        eUIbutton = ObjectCommon.GetChildComponent<ExUIButton>(anchorWindow, "lv0/receive/b2");
        if (eUIbutton != null)
        {
            eUIbutton.OnButtonClick = OnButtonDelteReadClicked;
        }

        //拾取全部附件
        eUIbutton = ObjectCommon.GetChildComponent<ExUIButton>(anchorWindow, "lv0/content/b_attachmentall");
        if (eUIbutton != null)
        {
            eUIbutton.OnButtonClick = OnButtonPickAttachAllClicked;
        }

        //拾取附件
        eUIbutton = ObjectCommon.GetChildComponent<ExUIButton>(anchorWindow, "lv0/content/b_attachment");
        if (eUIbutton != null)
        {
            eUIbutton.OnButtonClick = OnButtonPickAttachClicked;
        }

        //删除邮件
        eUIbutton = ObjectCommon.GetChildComponent<ExUIButton>(anchorWindow, "lv0/content/b_delete");
        if (eUIbutton != null)
        {
            eUIbutton.OnButtonClick = OnButtonDeleteClicked;
        }

        mLabelSenderName = ObjectCommon.GetChildComponent<UILabel>(anchorWindow, "lv0/content/l1");
        if (mLabelSenderName != null)
        {
            mLabelSenderName.text = string.Empty;
        }

        mLabelTitle = ObjectCommon.GetChildComponent<UILabel>(anchorWindow, "lv0/content/l2");
        if (mLabelTitle != null)
        {
            mLabelTitle.text = string.Empty;
        }

        mRLabelBody = ObjectCommon.GetChildComponent<ExUIRichLabel>(anchorWindow, "lv0/content/l3");
        if (mRLabelBody != null)
        {
            mRLabelBody.text = string.Empty;
        }

        // For example, i = 2 builds the path "lv0/receive/it2".
        for (uint i = 0; i < MaxItemNB; i++)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("lv0/receive/it{0}", i.ToString());
            mUIAccessories[i] = ObjectCommon.AddChildComponent<UIAccessory>(
                anchorWindow,
                mStrBuilder.ToString());            
        }

        // These three subscriptions are paired one for one with the removals in OnRemove.
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEMailLoaded, OnMailLoaded);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEMailSelect, OnMailSelected);        
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEMailChanged, OnMailChanged);
    }

    public override void OnShow()
    {
        // The selection is cleared first, so FillMailInfo looks up InvalidMailId. The detail pane
        // then starts empty unless MailManager returns a mail for id 0.
        mSelectedMailId = InvalidMailId;
        FillMailInfo();
        // The coroutine is started by name so that OnMailLoaded can stop it by the same name
        // before restarting it.
        StartCoroutine("BetterShow");
    }

    public override void OnClose()
    {
        if (mMailList != null)
        {
            // Rows are dropped on close, and OnShow rebuilds them.
            mMailList.Clear();
        }
    }

    public override void OnRemove()
    {
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEMailLoaded, OnMailLoaded);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEMailSelect, OnMailSelected);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEMailChanged, OnMailChanged);
    }

    /// <summary>
    /// Rebuilds the list one row per frame. If MailManager is not yet initialized, it only calls
    /// Init and stops. The list is then filled when OnMailLoaded restarts this coroutine on a
    /// GEMailLoaded event.
    /// </summary>
    private IEnumerator BetterShow()
    {
        if (mMailList == null)
        {
            yield break;
        }
        // Clearing first stops a restarted run from appending to rows left by an earlier run.
        mMailList.Clear();

        if (!FenteDex.Singleton<MailManager>.GetInstance().mIsInitLized)
        {
            FenteDex.Singleton<MailManager>.GetInstance().Init();
            yield break;
        }
        System.Collections.Generic.List<Mail> mailList = FenteDex.Singleton<MailManager>.GetInstance().mMailList;
        if (mailList.Count == 0)
        {
            yield break;
        }
        for (int i = 0; i < mailList.Count; i++)
        {
            Mail mail = mailList[i];
            UIMailItem mailItem = mMailList.AddElmToList<UIMailItem>();
            mailItem.DataInit(mail);
            // Yielding after each row spreads the work over frames, so 30 mails take 30 frames.
            yield return 0;
        }
    }

    private void OnMailLoaded(ClientEvent eve)
    {
        // Stopping the running pass before starting a new one keeps two passes from adding the
        // same mails twice.
        StopCoroutine("BetterShow");
        StartCoroutine("BetterShow");
    }

    private void OnMailSelected(ClientEvent eve)
    {
        // Parameter 0 is the id pushed by UIMailItem.OnButtonDetailClicked.
        eve.GetParameter<ulong>(ref mSelectedMailId, 0);
        FillMailInfo();
    }

    private void OnMailChanged(ClientEvent eve)
    {
        if (mMailList == null)
        {
            return;
        }

        Common.EMailChangeType changeType = Common.EMailChangeType.Unknown;
        // The change type is read from index 0 and the mail id from index 1. changeType starts as
        // Unknown, which goes to the default branch and is ignored.
        eve.GetParameter<Common.EMailChangeType>(ref changeType, 0);
        ulong mailId = 0;
        eve.GetParameter<ulong>(ref mailId, 1);
        switch (changeType)
        {
        case Common.EMailChangeType.AccessoryGot:
            // The details are redrawn only for the mail being viewed.
            if (mSelectedMailId == mailId)
            {
                FillMailInfo();
            }
            break;
        case Common.EMailChangeType.Add:
            {
                // A new mail is appended to the end of the list. An id that MailManager no longer
                // returns adds no row.
                Mail mail = FenteDex.Singleton<MailManager>.GetInstance().GetMailById(mailId);
                if (mail == null)
                {
                    break;
                }
                UIMailItem item = mMailList.AddElmToList<UIMailItem>();
                item.DataInit(mail);
                break;
            }
        case Common.EMailChangeType.Deltete:
            {
                // Deleting the viewed mail resets the selection, and FillMailInfo then empties the
                // detail pane.
                if (mSelectedMailId == mailId)
                {
                    mSelectedMailId = InvalidMailId;
                    FillMailInfo();
                }
                for (int i = 0; i < mMailList.GetCount(); i++)
                {
                    UIMailItem item = mMailList.GetElmBySlot(i) as UIMailItem;
                    if (item == null)
                    {
                        continue;
                    }
                    if (item.mMailId == mailId)
                    {
                        // Only the first row with that id is removed. The break also ends the loop
                        // right after the slot indices change.
                        mMailList.RemoveElmBySlot(i);
                        break;
                    }
                }
                break;
            }
        default:
            break;
        }
    }

    #region OnButtonClicked
    private void OnButtonCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PMa_Mail", false);
    }

    private void OnButtonDeleteAllClicked()
    {
    }

    private void OnButtonDelteReadClicked()
    {
    }

    private void OnButtonDeleteClicked()
    {
        FenteDex.Singleton<MailManager>.GetInstance().DeleteMail(mSelectedMailId);
    }

    private void OnButtonPickAttachAllClicked()
    {
    }

    private void OnButtonPickAttachClicked()
    {
        // With no mail selected, the request is not sent.
        if (mSelectedMailId != InvalidMailId)
        {
            FenteDex.Singleton<MailManager>.GetInstance().GetAttaches(mSelectedMailId);
        }
    }
    #endregion OnButtonClicked

    #region MailInfoFill
    private void FillMailInfo()
    {
        // A mail that is not found, including the InvalidMailId case, clears the whole pane.
        Mail mail = FenteDex.Singleton<MailManager>.GetInstance().GetMailById(mSelectedMailId);
        if (mail == null)
        {
            ClearMailInfo();
            return;
        }
        if (mLabelSenderName != null)
        {
            mLabelSenderName.text = mail.mSenderName;
        }

        if (mLabelTitle != null)
        {
            mLabelTitle.text = mail.mMailTitle;
        }

        if (mRLabelBody != null)
        {
            mRLabelBody.text = mail.mMailBody;
        }

        // The next free slot. It advances only for non-null attachments, so null entries leave no
        // gap among the slots.
        uint accessoryIndex = 0;
        for (int i = 0; i < mail.mAccessories.Count; i++)
        {
            MailAccessory accessory = mail.mAccessories[i];
            if (accessory == null)
            {
                continue;
            }
            // Checked before the sheet lookup, so at most MaxItemNB attachments are shown. A mail
            // with six attachments shows its first four non-null ones.
            if (accessoryIndex == MaxItemNB)
            {
                break;
            }

            // A sheet that is missing or is not an ItemSheet becomes null. UIAccessory.Fill then
            // clears that slot, but the slot still takes up its index.
            T3Sheets.ItemSheet sheet = SheetManager.GetInstance().GetSheetByID(accessory.mSheetId) as T3Sheets.ItemSheet;
            if (mUIAccessories[accessoryIndex] != null)
            {
                mUIAccessories[accessoryIndex].Fill(sheet, accessory.mQuantity);
            }
            accessoryIndex++;
        }

        // Clears slots left over from the previously shown mail. For example, showing a mail with
        // one attachment after one with three clears slots 1 to 3.
        for (; accessoryIndex < MaxItemNB; accessoryIndex++)
        {
            if (mUIAccessories[accessoryIndex] != null)
            {
                mUIAccessories[accessoryIndex].Clear();
            }
        }
    }

    private void ClearMailInfo()
    {
        if (mLabelSenderName != null)
        {
            mLabelSenderName.text = string.Empty;
        }
        if (mLabelTitle != null)
        {
            mLabelTitle.text = string.Empty;
        }
        if (mRLabelBody != null)
        {
            mRLabelBody.text = string.Empty;
        }

        for (uint i = 0; i < MaxItemNB; i++)
        {
            if (mUIAccessories[i] != null)
            {
                mUIAccessories[i].Clear();
            }
        }
    }
    #endregion MailInfoFill
}
