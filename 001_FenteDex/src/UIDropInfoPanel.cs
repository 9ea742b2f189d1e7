/*
 * Shows a short-lived notice for each item gained. Each item event is formatted into rich-label
 * markup and queued. Update takes at most one queued entry every 0.2 s. Each shown entry goes into
 * two stacked label slots that last 3 s each. Slot 0 always holds the newest entry; it is pushed
 * into slot 1 when the next one arrives, and the older slot 1 entry is dropped. Receiving an item
 * while the panel is inactive opens the "PEM_EquipMessage" window. Once no slot is active, Update
 * closes that window again.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using FenteDex;
using Common;
using T3Sheets;

class UIDropInfoPanel : GameUIPanelBase
{
    /// <summary>
    /// Seconds a message stays visible after it enters slot 0; it is not renewed when the message
    /// shifts to slot 1.
    /// </summary>
    const float LifeTime = 3f;
    const byte MaxInfoNB = 2;
    /// <summary>
    /// Minimum gap in seconds between two dequeues, so a burst of item events is shown one after
    /// another rather than overwriting each other in one frame.
    /// </summary>
    const float MinDelta = 0.2f;
    float mLastUpdateTime;
    /// <summary>
    /// FIFO queue of formatted messages waiting for a free turn in Update; index 0 is the oldest.
    /// </summary>
    List<string> mStrInfos;
    /// <summary>
    /// Shared scratch builder reused by Awake and OnAcceptItem; it is cleared before each use.
    /// </summary>
    System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);
    ExuirichLabelWithLifeTime[] mShowList = new ExuirichLabelWithLifeTime[2];
    #region UI init
    void Awake()
    {
        mStrInfos = new List<string>();
        for (byte i = 0; i < MaxInfoNB; i++)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("Anchor/Window/lv{0}", i + 1);
            // Slots are filled in reverse: i=0 binds "lv1" to index 1 and i=1 binds "lv2" to index
            // 0, so the newest message (index 0) appears in the lv2 object.
            mShowList[MaxInfoNB - i - 1] = new ExuirichLabelWithLifeTime(ObjectCommon.GetChild(gameObject, mStrBuilder.ToString(), true));
            mShowList[MaxInfoNB - i - 1].Reset();
        }
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEADDITEM, OnAcceptItem);
    }

    #endregion

    public override void OnShow()
    {

    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        mStrInfos.Clear();
        mStrInfos = null;
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEADDITEM, OnAcceptItem);
    }

    // Update is called once per frame
    void Update()
    {
        for (byte i = 0; i < MaxInfoNB; i++)
        {
            // Expiry runs before the dequeue step, so a slot freed this frame counts as empty for
            // the shift below.
            if (mShowList[i].IsActive && Time.time > mShowList[i].DeathTime) mShowList[i].Reset();
        }

        if (mStrInfos.Count != 0 && (Time.time - mLastUpdateTime) > MinDelta)
        {
            mLastUpdateTime = Time.time;

            // Because the new message is placed before the emptiness check, the window is not
            // closed in a frame where something was just shown.
            AddInfo2Panl(mStrInfos[0]);
            mStrInfos.RemoveAt(0);
        }

        bool allEmpty = true;
        for (byte i = 0; i < MaxInfoNB; i++)
        {
            if (mShowList[i].IsActive)
                allEmpty = false;
        }
        if (allEmpty)
            GameUIManager.instance.ShowWindow("PEM_EquipMessage", false);
    }

    void AddInfo2Panl(string content)
    {
        // Shifts every slot down by one, oldest last. With two slots, slot 1 takes slot 0's text,
        // active flag and original DeathTime.
        for (byte i = MaxInfoNB - 1; i > 0; i--) mShowList[i].Copy(mShowList[i - 1]);
        mShowList[0].DeathTime = Time.time + LifeTime;
        mShowList[0].mRichLabel.text = content;
        mShowList[0].SetActive(true);
    }

    /// <summary>
    /// Reads the item id from parameter 0 and looks it up in the item sheet. Unknown ids produce no
    /// message.
    /// </summary>
    void OnAcceptItem(ClientEvent eve)
    {
        UInt32 itemId = 0;
        eve.GetParameter<UInt32>(ref itemId, 0);
        ItemSheet item = SheetManager.GetInstance().GetItemSheet(itemId);
        if (item != null)
        {
            mStrBuilder.Length = 0;
            // Markup combines the item's atlas and icon with its name, styled by the item's class
            // value.
            mStrBuilder.AppendFormat("<I=100,84,84,0>#{0}:{1}</I>  <A=0><S=TipNameLv{2}>{3}</S></A>", item.m_Atlas, item.m_Icon, item.itemClassValue, item.m_Name);
            mStrInfos.Add(mStrBuilder.ToString());
            if (!gameObject.activeInHierarchy) GameUIManager.instance.ShowWindow("PEM_EquipMessage", true);
        }
    }
}

class ExuirichLabelWithLifeTime
{
    public ExUIRichLabel mRichLabel;
    public float DeathTime;
    public bool IsActive;
    public GameObject mObj;

    public ExuirichLabelWithLifeTime(GameObject obj)
    {
        mObj = obj;
        mRichLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mObj, "rl1");
    }

    public void Reset()
    {
        // Does nothing when either the object or its "rl1" label was not found, leaving IsActive
        // unchanged.
        if (mObj != null && mRichLabel != null )
        {
            mRichLabel.text = string.Empty;
            mObj.SetActive(false);
            IsActive = false;
        }
    }

    public void Copy(ExuirichLabelWithLifeTime other)
    {
        DeathTime = other.DeathTime;
        mRichLabel.text = other.mRichLabel.text;
        // Copying an inactive slot also hides this slot's object.
        SetActive(other.IsActive);
    }

    public void SetActive(bool active)
    {
        IsActive = active;
        mObj.SetActive(IsActive);
    }
}
