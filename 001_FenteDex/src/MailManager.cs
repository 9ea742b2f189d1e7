/*
 * Keeps the client's mail list in step with the server and announces changes as UI events. Init
 * requests the full list and marks the manager ready. OnGotMailList then decodes a count-prefixed
 * run of Mail records, and each record decodes its own count-prefixed accessories. OnMailChanged
 * applies single add, attachment-taken or delete notifications. Requests to take attachments or to
 * delete mail only send messages; the local list changes only when the matching OnMailChanged
 * notification is handled.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using ZenraLix;
using FenteDex;
using T3MsgHandle;

public class MailAccessory
{
    public uint mSheetId;
    public uint mQuantity;

    public MailAccessory()
    {

    }

    /// <summary>
    /// Reads the sheet id, then the quantity; this order has to match the record layout on the
    /// wire.
    /// </summary>
    public void serial(ref BitMemStream impulse)
    {
        impulse.Serial(ref mSheetId);
        impulse.Serial(ref mQuantity);
    }
}

public class Mail
{
    public UInt64 mId;
    public TMailType mType;
    public TMailState mState;
    public UInt64 mSenderId;
    public String mSenderName;
    public String mMailTitle;
    public String mMailBody;
    public UInt32 mSendTime;
    public List<MailAccessory> mAccessories = new List<MailAccessory>();

    public Mail()
    {

    }

    /// <summary>
    /// Decodes one mail in a fixed order: id, type, state, sender id, sender name, title, body and
    /// send time, then an accessory count followed by that many accessory records. Type and state
    /// arrive as Int32 and are cast to their enums. Accessories are appended to the list, which is
    /// empty on a newly built Mail.
    /// </summary>
    public void serial(ref BitMemStream impulse)
    {
        impulse.SerialUInt64(ref mId);

        Int32 nTempType = 0;
        impulse.Serial(ref nTempType);
        mType = (TMailType)nTempType;

        Int32 nTempState = 0;
        impulse.Serial(ref nTempState);
        mState = (TMailState)nTempState;

        impulse.Serial(ref mSenderId);
        impulse.Serial(ref mSenderName);
        impulse.Serial(ref mMailTitle);
        impulse.Serial(ref mMailBody);
        impulse.Serial(ref mSendTime);

        UInt32 nAccessorySize = 0;
        impulse.Serial(ref nAccessorySize);
        for (UInt32 ui = 0; ui < nAccessorySize; ui++)
        {
            MailAccessory accessory = new MailAccessory();
            accessory.serial(ref impulse);
            mAccessories.Add(accessory);
        }
    }
}

class MailManager : FenteDex.Singleton<MailManager>
{
    /// <summary>
    /// Set as soon as the list request is sent, not when the reply arrives; OnMailChanged ignores
    /// every notification received before Init.
    /// </summary>
    public bool mIsInitLized = false;
    public List<Mail> mMailList = new List<Mail>();

    public MailManager()
    {

    }

    public void Init()
    {
        MsgMail.SendRequireMailList();
        mIsInitLized = true;
    }

    /// <summary>
    /// Linear scan that returns the first mail with that id, or null.
    /// </summary>
    public Mail GetMailById(UInt64 mailId)
    {
        for (Int32 i = 0; i < mMailList.Count; i++)
        {
            if (mMailList[i].mId == mailId)
            {
                return mMailList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Appends the decoded mails to the existing list without clearing it or checking for duplicate
    /// ids, then raises GEMailLoaded with no parameters.
    /// </summary>
    public void OnGotMailList(ref BitMemStream impulse)
    {
        UInt32 nMailSize = 0;
        impulse.Serial(ref nMailSize);
        for (UInt32 ui = 0; ui < nMailSize; ui++)
        {
            Mail mail = new Mail();
            mail.serial(ref impulse);
            mMailList.Add(mail);
        }

        ClientEvent evt = ClientEventManager.Instance.CreateEvent();
        if (evt != null)
        {
            evt.SetID(GameEventID.GEMailLoaded);
            ClientEventManager.Instance.PushEvent(evt);
        }
    }

    /// <summary>
    /// Reads a change type, then that type's payload; unknown types match no case and are ignored.
    /// Each handled case raises GEMailChanged with the change type and the mail id.
    /// </summary>
    public void OnMailChanged(ref BitMemStream impulse)
    {
        if (!mIsInitLized)
        {
            return;
        }

        Int32 nTempChangeType = 0;
        impulse.Serial(ref nTempChangeType);

        switch ((EMailChangeType)nTempChangeType)
        {
            case EMailChangeType.Add:
                {
                    Mail mail = new Mail();
                    mail.serial(ref impulse);
                    mMailList.Add(mail);

                    ClientEvent evt = ClientEventManager.Instance.CreateEvent();
                    if (evt != null)
                    {
                        evt.SetID(GameEventID.GEMailChanged);
                        evt.AddParameter(EMailChangeType.Add);
                        evt.AddParameter(mail.mId);
                        ClientEventManager.Instance.PushEvent(evt);
                    }
                    break;
                }
            case EMailChangeType.AccessoryGot:
                {
                    UInt64 nMailId = 0;
                    impulse.SerialUInt64(ref nMailId);
                    Mail mail = GetMailById(nMailId);

                    if (mail == null)
                    {
                        break;
                    }

                    // Taken attachments are shown by emptying the local accessory list; the mail
                    // itself stays in the list.
                    mail.mAccessories.Clear();

                    ClientEvent evt = ClientEventManager.Instance.CreateEvent();
                    if (evt != null)
                    {
                        evt.SetID(GameEventID.GEMailChanged);
                        evt.AddParameter(EMailChangeType.AccessoryGot);
                        evt.AddParameter(mail.mId);
                        ClientEventManager.Instance.PushEvent(evt);
                    }
                    break;
                }
            case EMailChangeType.Deltete:
                {
                    UInt64 nMailId = 0;
                    impulse.SerialUInt64(ref nMailId);
                    // Removes only the first matching mail; the break right after Remove stops the
                    // loop from going on over the shifted list.
                    for (Int32 i = 0; i < mMailList.Count; i++)
                    {
                        Mail mail = mMailList[i];
                        if (mail != null && mail.mId == nMailId)
                        {
                            mMailList.Remove(mail);

                            ClientEvent evt = ClientEventManager.Instance.CreateEvent();
                            if (evt != null)
                            {
                                evt.SetID(GameEventID.GEMailChanged);
                                evt.AddParameter(EMailChangeType.Deltete);
                                evt.AddParameter(mail.mId);
                                ClientEventManager.Instance.PushEvent(evt);
                            }
                            break;
                        }
                    }
                    break;
                }
        }
    }

    public void GetAttaches(UInt64 mailId)
    {
        MsgMail.SendGetAccessories(mailId);
    }

    public void DeleteMail(UInt64 mailId)
    {
        MsgMail.SendDeleteMail(mailId);
    }
}
