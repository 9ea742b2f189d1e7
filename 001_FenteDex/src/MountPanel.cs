/*
 * Mount window: a list of the player's mounts keyed by slot, a carry counter, characteristic and
 * permanent-characteristic values, and an avatar picture. Awake finds the widgets and subscribes
 * to the mount events, and OnRemove unsubscribes them. The first OnShow fills everything from
 * MountManager; after that, only the events update it. The first fill and the event handlers both
 * go through MountItemChanged, ChangeCarry, ChangeCharacteristics and ChangeForever, so the window
 * looks the same whichever path filled it. Clicking a row activates that mount and shows its
 * avatar.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using GalsaTix;
using Common;

class MountPanel : GameUIPanelBase
{
    /// <summary>
    /// Carry limit shown after the slash in label l1; it is kept here so list changes can redraw
    /// the counter without asking MountManager again.
    /// </summary>
    int mMaxCount = 0;

    /// <summary>
    /// Labels l1..l17 by number: index 1 is the carry counter, 4..9 hold the characteristics of
    /// slots 0..5, and 10..17 hold the permanent values of slots 0..7.
    /// </summary>
    UILabel[] mForeverLabel = new UILabel[18];
    /// <summary>
    /// One progress bar per characteristic slot, indexed by slot; ChangeCharacteristics updates a
    /// bar only where one is set.
    /// </summary>
    ExUIProgressBar[] mExpBars = new ExUIProgressBar[ZenraLix.DBNodeCount.MOUNT_CHARACTERISTICS_COUNT];
    ExUIListView mMountList;

    /// <summary>
    /// Sprite ss7, drawn from the one-sprite atlas built in Awake; ChangeAvater shows a mount by
    /// swapping that atlas's material.
    /// </summary>
    UISlicedSprite mMountAvater;

    /// <summary>
    /// Scratch buffer shared by every text this panel builds; each user sets Length to 0 before
    /// writing.
    /// </summary>
    StringBuilder mTempText = new StringBuilder(32);
    /// <summary>
    /// Makes OnShow fill the window from MountManager only once; later changes arrive through the
    /// events.
    /// </summary>
    bool mFirstShow = true;

    void Awake()
    {
        mMountList = ObjectCommon.GetChild(gameObject, "lv1").GetComponent<ExUIListView>();
        // Rows are added with the mount slot as key, so a click passes that slot to OnClickQuest.
        if (mMountList != null)
            mMountList.onClickItemHandler = OnClickQuest;

        // These four registrations are matched one for one by the removals in OnRemove.
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIMountItemChanged, OnMountItemChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIMountCarryChanged, OnMountCarryChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIMountForeverCharacChanged, OnForeverChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIUserMountCreated, OnMountCreated);

        GameObject eff = ObjectCommon.GetChild(gameObject, "b1");
        if (eff != null)
        {
            SendEventBase se = eff.AddComponent<SendEventBase>();
            se.trigger = SendEventBase.Trigger.OnClick;
            se.SetDelegate(CloseThis);
        }

        // The loop starts at 1, so index 0 of mForeverLabel stays null.
        for (int i = 1; i < 18; i++)
        {
            mTempText.Length = 0;
            mTempText.AppendFormat("l{0}", i);
            GameObject go = ObjectCommon.GetChild(gameObject, mTempText.ToString());
            if (go != null)
            {
                mForeverLabel[i] = go.GetComponent<UILabel>();
            }
        }


        UISlicedSprite s = ObjectCommon.GetChild(gameObject, "ss7").GetComponent<UISlicedSprite>();


        // A single sprite covering the widget's local scale, so whatever material ChangeAvater
        // puts on the atlas is drawn over the whole sprite; the material starts null.
        UIAtlas.Sprite sprite = new UIAtlas.Sprite();
        sprite.name = "mountAvatar";
        Vector3 s1 = s.transform.localScale;
        sprite.inner = new Rect(0, 0, s1.x, s1.y);
        sprite.outer = new Rect(0, 0, s1.x, s1.y);
        sprite.paddingLeft = 0;
        sprite.paddingRight = 0;
        sprite.paddingBottom = 0;
        sprite.paddingTop = 0;
        s.atlas = new GameObject().AddComponent<UIAtlas>();
        s.atlas.spriteList.Add(sprite);
        s.atlas.spriteMaterial = null;
        s.spriteName = "mountAvatar";

        mMountAvater = s;
    }
    public override void OnClose()
    {
       
    }

    public override void OnRemove()
    {
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIMountItemChanged, OnMountItemChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIMountCarryChanged, OnMountCarryChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIMountForeverCharacChanged, OnForeverChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIUserMountCreated, OnMountCreated);
    }
    public override void OnShow()
    {
        if (mFirstShow)
        {
            mFirstShow = false;
            // The carry limit is set before the mounts are added; each added mount calls
            // ChangeCarry again, so the counter ends at the real row count, e.g. 3 mounts with
            // carry 5 give 3/5.
            ChangeCarry(MountManager.GetInstance().GetCarryCount());
            MountItem[] mounts = MountManager.GetInstance().GetMounts();

            if (mounts != null)
            {
                for (int i = 0; i < mounts.Length; i++)
                {
                    // Null and empty slots are skipped, and each remaining mount takes the same
                    // path as an add event (remove false).
                    if (mounts[i] != null && !mounts[i].IsEmpty())
                        MountItemChanged(mounts[i].GetSlot(), false, mounts[i].GetMountName(), mounts[i].GetActive());
                }
            }

            MountCharacteristics[] mountCharacteristicses = MountManager.GetInstance().GetMountCharacteristicses();

            if (mountCharacteristicses != null)
            {
                for (int i = 0; i < mountCharacteristicses.Length; i++)
                {
                    if (mountCharacteristicses[i] != null)
                    {
                        ChangeCharacteristics(i, mountCharacteristicses[i].GetValue(), mountCharacteristicses[i].GetCurExp(), mountCharacteristicses[i].GetMaxExp());
                    }
                }
            }

            // Every permanent-characteristic slot is written, zero values included.
            for (int i = 0; i < ZenraLix.DBNodeCount.MOUNT_FOREVER_CHARACTERISTICS__COUNT; i++)
            {
                ChangeForever(i, MountManager.GetInstance().GetForever(i));
            }
        }
    }

    void CloseThis(List<object> parameters)
    {
        // Handler of the close button b1; the parameters from SendEventBase are not used.
        GameUIManager.instance.ShowWindow("PMo_Mount", false, null);
    }

    void OnClickQuest(object key)
    {
        // The key is the slot the row was added with in MountItemChanged, and it must be a boxed
        // int for this cast.
        int slot = (int)key;
        MountManager.GetInstance().ActiveMount(slot);
        ChangeAvater(slot);
    }

    void OnMountCreated(ClientEvent eve)
    {
        int slot = 0;
        // Parameter 0 is the new mount's slot, and its avatar is shown at once.
        eve.GetParameter<int>(ref slot, 0);
        ChangeAvater(slot);
    }

    void ChangeAvater(int id)
    {
        // A slot without an avatar sets the material to null instead.
        Avatar urId = MountManager.GetInstance().GetMountAvatar(id);
        if (urId != null)
        {
            mMountAvater.atlas.spriteMaterial = urId.GetFullAvatar();
            return;
        }

        mMountAvater.atlas.spriteMaterial = null;
    }

    void OnForeverChanged(ClientEvent eve)
    {
        // The event's parameters are not read; every slot is read again from MountManager.
        for (int i = 0; i < ZenraLix.DBNodeCount.MOUNT_FOREVER_CHARACTERISTICS__COUNT; i++)
        {
            ChangeForever(i, MountManager.GetInstance().GetForever(i));
        }
    }

    void ChangeForever(int slot, int value)
    {
        // Slot s goes to label 10 + s, e.g. slot 3 to l13; slots outside 0..7 are ignored.
        int lbl = slot + 10;
        if (lbl < 10 || lbl > 17)
            return;

        if (mForeverLabel[lbl] != null)
        {
            mForeverLabel[lbl].text = value.ToString();
        }
    }

    void ChangeCharacteristics(int slot, int value, int curExp, int maxExp)
    {
        // Slot s goes to label 4 + s, e.g. slot 2 to l6; slots outside 0..5 return here before
        // mExpBars is indexed.
        int lbl = slot + 4;
        if (lbl < 4 || lbl > 9)
            return;

        if (mForeverLabel[lbl] != null)
        {
            mForeverLabel[lbl].text = value.ToString();
        }

        if (mExpBars[slot] != null)
        {
            mExpBars[slot].centerLabel.text = curExp.ToString() + "/" + maxExp.ToString();
            // A maxExp of 0 would divide by zero, so the bar is set empty; otherwise, for example,
            // curExp 30 of 120 gives 0.25.
            if (maxExp == 0)
                mExpBars[slot].sliderValue = 0;
            else
                mExpBars[slot].sliderValue = curExp / (float)maxExp;
        }
    }

    void OnMountItemChanged(ClientEvent eve)
    {
        int id = 0;
        bool remove = false;
        string name = string.Empty;
        bool active = false;
        // Parameter order: 0 slot, 1 remove flag, 2 name, 3 active flag.
        eve.GetParameter<int>(ref id, 0);
        eve.GetParameter<bool>(ref remove, 1);
        eve.GetParameter<string>(ref name, 2);
        eve.GetParameter<bool>(ref active, 3);

        MountItemChanged(id, remove, name, active);
    }

    void MountItemChanged(int id, bool remove, string name, bool active)
    {
        // Rows are keyed by slot. With no row, the call adds one, and a remove for an unknown slot
        // does nothing. With a row, the call renames or removes it.
        EXUIListItem li = mMountList.GetItem(id);
        if (li == null)
        {
            if (!remove)
            {
                if (active)
                {
                    mTempText.Length = 0;
                    // An active mount shows its name followed by the MountActive text and becomes
                    // the avatar.
                    mTempText.AppendFormat("{0}{1}", name, StringManagerParser.instance().GetStaticStringVal("MountActive"));

                    string[] ss1 = new string[1];
                    ss1[0] = mTempText.ToString();
                    mMountList.AddItem(id, ss1);
                    ChangeAvater(id);
                }
                else
                {

                    string[] ss = new string[1];
                    ss[0] = name;
                    mMountList.AddItem(id, ss);
                }

                // Redraws the counter with the new row count and the unchanged limit.
                ChangeCarry(mMaxCount);
            }
        }
        else
        {
            if (remove)
            {
                mMountList.Remove(id);
                ChangeCarry(mMaxCount);
                return;
            }




            if (active)
            {
                mTempText.Length = 0;
                mTempText.AppendFormat("{0}{1}", name, StringManagerParser.instance().GetStaticStringVal("MountActive"));
                // For an existing row, the active state only changes its label; the avatar is not
                // switched here.
                li.SetLabel(0, mTempText.ToString());
            }
            else
                li.SetLabel(0, name);
        }
    }

    void OnMountCarryChanged(ClientEvent eve)
    {
        // The new limit is written straight into mMaxCount before the counter is redrawn.
        eve.GetParameter<int>(ref mMaxCount, 0);
        ChangeCarry(mMaxCount);
    }

    void ChangeCarry(int count)
    {
        mMaxCount = count;
        // mMaxCount is stored even when the counter label or the list is missing.
        if (mForeverLabel[1] != null && mMountList != null)
        {
            mTempText.Length = 0;
            mTempText.AppendFormat("{0}/{1}", mMountList.GetItemCount(), mMaxCount);

            mForeverLabel[1].text = mTempText.ToString();
        }
    }
}
