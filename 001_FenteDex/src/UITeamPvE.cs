/*
 * Tracks team PvE activities mirrored from the server database and lists them in a panel.
 * TeamPvEManager.Load wraps up to MULTIPVE__COUNT children of the "MultiPvE" branch in DbTeamPvE
 * objects and keeps a matching flag per activity sheet ID, set when an apply succeeds. Each
 * DbTeamPvE turns changes in its database branch into GEPVEChanged events that carry the sheet ID.
 * UITeamPvE builds one sorted UITeamPveItem per non-empty activity when it wakes, then updates or
 * appends items as those events arrive. Each item shows the activity sheet's details, and its join
 * button asks for confirmation before it sends a join or cancel request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using GalsaTix;
using Common;

class TeamPvEManager : FenteDex.Singleton<TeamPvEManager>
{

    /////////////////////////////////////////////////
    private bool mIsLoad = false;
    /// <summary>
    /// Slots are filled in database child order; slots after the first missing child stay null.
    /// </summary>
    public DbTeamPvE[] mPves = new DbTeamPvE[ZenraLix.DBNodeCount.MULTIPVE__COUNT];

    /// <summary>
    /// Keyed by activity sheet ID. A missing key means the activity is not matching.
    /// </summary>
    public Dictionary<uint, bool> mMatchStates = new Dictionary<uint, bool>();
    /////////////////////////////////////////////////

    public TeamPvEManager()
    {

    }

    public void Init()
    {
        Clear();
    }
    
    /// <summary>
    /// Resets everything, including mIsLoad, so that the next Load rebuilds the list from the
    /// database.
    /// </summary>
    public void Clear()
    {
        // must clear db first then array
        ClearTeamPvEDB();
        mPves.Initialize();
        mMatchStates.Clear();
        mIsLoad = false;
    }
    
    /// <summary>
    /// Does nothing once loaded, until Clear runs. When the "MultiPvE" branch is missing, the
    /// method returns without setting mIsLoad, so a later call retries.
    /// </summary>
    public void Load()
    {
        if (mIsLoad) return;

        int multiPveBranch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetServerDBBranch("MultiPvE");

        if (!ZenraLix.DBRoot.CheckBranchNode(multiPveBranch))
        {
            return;
        }

        for (int l = 0; l < ZenraLix.DBNodeCount.MULTIPVE__COUNT; ++l)
        {
            int pveBranch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetBranch(multiPveBranch, l.ToString());

            if (!ZenraLix.DBRoot.CheckBranchNode(pveBranch))
            {
                // The scan stops at the first missing child. If children "0" and "1" exist but "2"
                // does not, only mPves[0] and mPves[1] are filled.
                break;
            }

            mPves[l] = new DbTeamPvE();
            mPves[l].Build(pveBranch);
        }

        mMatchStates.Clear();
      
        // The manager registers its own handler, so the matching flag is kept apart from whether
        // UITeamPvE is open.
        ClientEventManager.Instance.AddProcessFunction(
            GameEventID.GEApplyTeamPvEOK, OnApplyTeamPvEOK);

        mIsLoad = true;
    }

    public void ClearTeamPvEDB()
    {
        int multiPveBranch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetServerDBBranch("MultiPvE");

        if (!ZenraLix.DBRoot.CheckBranchNode(multiPveBranch))
        {
            return;
        }

        RSingleton<ZenraLix.DBRoot>.GetInstance().ClearBranch(multiPveBranch, true);
    }

    /// <summary>
    /// Returns the first filled slot whose sheet ID matches, or null if none does.
    /// </summary>
    public DbTeamPvE GetActivityBySheetId(uint sheetId)
    {
        for (uint index = 0; index < ZenraLix.DBNodeCount.MULTIPVE__COUNT; ++index)
        {
            if (mPves[index] != null && mPves[index].GetSheetId() == sheetId)
            {
                return mPves[index];
            }
        }

        return null;
    }

    void OnApplyTeamPvEOK(ClientEvent eve)
    {
        uint sheetId = 0;
        // Parameter 0 of the event carries the activity sheet ID.
        eve.GetParameter<uint>(ref sheetId, 0);
       
        SetMatching(sheetId, true);
    }
    
    public void SetMatching(uint sheetId, bool bMatch)
    {
        if (mMatchStates.ContainsKey(sheetId))
        {
            mMatchStates[sheetId] = bMatch;
        }
        else
        {
            mMatchStates.Add(sheetId, bMatch);
        }
    }
    

    public void CancleAllMatching()
    {
        mMatchStates.Clear();
    }
    
    public bool IsMatching(uint sheetId)
    {
        if (mMatchStates.ContainsKey(sheetId))
        {
            return mMatchStates[sheetId];
        }
        return false;
    }
    
    /// <summary>
    /// Returns true if any activity's flag is true. Entries that were set to false stay in the
    /// dictionary but are not counted.
    /// </summary>
    public bool IsAnyPvEMatching()
    {
        foreach (KeyValuePair<uint, bool> pair in mMatchStates)
        {
            if (pair.Value)
            {
                return true;
            }
        }

        return false;
    }

};

/// <summary>
/// Wraps one activity branch. It caches the leaf handles for the sheet ID and the current join
/// count, and it reads both live from the database on every call.
/// </summary>
class DbTeamPvE
{
    private int mSheetLeaf = 0;
    private int mTimesLeaf = 0;

    CommonObserver observer = new CommonObserver();

    public DbTeamPvE()
    {
    }

    /// <summary>
    /// Registers an observer on the branch so that any update to it raises OnUpdateChanges.
    /// </summary>
    public void Build(int branch)
    {
        mSheetLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":SHEET");
        mTimesLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":CURTIMES");

        RSingleton<ZenraLix.DBRoot>.GetInstance().AddBranchObserver(branch, observer);
        observer.OnUpdateChanges = OnUpdateChanges;
    }

    public uint GetSheetId()
    {
        return (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mSheetLeaf);
    }

    public uint GetTimes()
    {
        return (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mTimesLeaf);
    }

    /// <summary>
    /// UITeamPvE.OnPVEChanged receives this event and uses the sheet ID to find or create the
    /// matching list item.
    /// </summary>
    private void OnUpdateChanges()
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (clientEvent != null)
        {
            clientEvent.SetID(GameEventID.GEPVEChanged);
            clientEvent.AddParameter(GetSheetId());
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
        }
    }
    
    /// <summary>
    /// Falls back to 100 when the activity sheet is missing. UITeamPveItem.CompareTo orders items
    /// by this value.
    /// </summary>
    public int GetOpenLevel()
    {
        T3Sheets.ActivitySheet activitySheet = SheetManager.GetInstance().GetActivitySheet(GetSheetId());
        if (activitySheet == null)
        {
            return 100;
        }
        
        return activitySheet.GetOpenLevel();
    }
};


public class UITeamPvE : GameUIPanelBase
{
    private ExUIListViewTest mPveList = null;
    /// <summary>
    /// Unregisters the two handlers that Awake added.
    /// </summary>
    public override void OnRemove()
    {
        mPveList = null;
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEPVEChanged, OnPVEChanged);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEApplyTeamPvEOK, OnApplyTeamPvEOK);
    }
        
    public override void OnShow()
    {
    }
        
    public override void OnClose()
    {
    }

    /// <summary>
    /// Skips empty slots and sheet ID 0, sorts items by ascending open level, and only then
    /// subscribes to change events. Activities that appear after this point arrive only through
    /// those events.
    /// </summary>
    void Awake()
    {
        mPveList = ObjectCommon.GetChildComponent<ExUIListViewTest>(gameObject, "Anchor/Window/pve/sv/ExUIGrid/ExUIDragPanelContents/activity");
        if (null == mPveList)
        {
            return;
        }

        for (uint i = 0; i < ZenraLix.DBNodeCount.MULTIPVE__COUNT; i++)
        {
            if (TeamPvEManager.Instance.mPves[i] == null || TeamPvEManager.Instance.mPves[i].GetSheetId() == 0)
            {
                continue;
            }
            UITeamPveItem item = mPveList.AddElmToList<UITeamPveItem>();

            item.FillWithTeamPveDb(TeamPvEManager.Instance.mPves[i]);
        }
        mPveList.Sort();

        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEPVEChanged, OnPVEChanged);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEApplyTeamPvEOK, OnApplyTeamPvEOK);
    }

    private void OnPVEChanged(ClientEvent eve)
    {
        uint sheetId = 0;
        eve.GetParameter<uint>(ref sheetId, 0);
        
        UITeamPveItem item = CreateIfNotExists(sheetId);

        if (item == null)
        {
            return;
        }

        // A null lookup result is passed on, and FillWithTeamPveDb handles it by calling Clear.
        // Items created here are appended without re-sorting the list.
        DbTeamPvE pve = TeamPvEManager.Instance.GetActivityBySheetId(sheetId);

        item.FillWithTeamPveDb(pve);
    }

    /// <summary>
    /// The manager sets the matching flag for this same event; this handler only changes the item's
    /// button text. An item created here is not filled with activity data.
    /// </summary>
    void OnApplyTeamPvEOK(ClientEvent eve)
    {
        uint sheetId = 0;
        eve.GetParameter<uint>(ref sheetId, 0);

        UITeamPveItem item = CreateIfNotExists(sheetId);

        if (item == null)
        {
            return;
        }
        
        Debug.Log("OnApplyTeamPvEOK================================" + sheetId);

        item.SetBtnText(StringManagerParser.instance().GetStaticStringVal("pve_cancle_join"));
    }
    /// <summary>
    /// Scans the slots in order, skips items that have no database entry, and returns the first one
    /// with a matching sheet ID. If none matches, a new empty item is appended and returned for the
    /// caller to fill.
    /// </summary>
    private UITeamPveItem CreateIfNotExists(uint sheetId)
    {
        if (null == mPveList)
        {
            return null;
        }

        // 查找已有的列表项目，存在则返回
        for (byte i = 0; i < mPveList.GetCount(); ++i)
        {
            UITeamPveItem temp = mPveList.GetElmBySlot(i) as UITeamPveItem;
            if (temp.mPveDb != null && temp.mPveDb.GetSheetId() == sheetId)
            {
                return temp;
            }
        }

        // 查到最后没找到，再重新新建一个
        UITeamPveItem item = mPveList.AddElmToList<UITeamPveItem>();

        return item;
    }

    /// <summary>
    /// Treats args as a slot number, so "2" returns the third item's join button. Text that is not
    /// a number from 0 to 255 throws, and the exception is logged and null returned.
    /// </summary>
    public GameObject GetActivityObj(string args)
    {
        try
        {
            byte a = Convert.ToByte(args);
            UITeamPveItem b = mPveList.GetElmBySlot(a) as UITeamPveItem;
            if (b == null) return null;
            return b.mButtonJoin.gameObject;
        }
        catch (Exception e)
        {
            ClientCommon.Log("convert failed?" + e.ToString());
            return null;
        }
    }
};

class UITeamPveItem : EXUIListItemTest
{
    const byte mMaxShowReward = 4; // 界面最多显示的物品数量
    public DbTeamPvE mPveDb = null;

    public Uint32Delegate mOnClick;

    GameObject mNormalObj = null;
    GameObject mDisObj = null;

    UILabel mNameLabel = null;
    UILabel mTimeLabel = null;
    UILabel mPayLabel = null;
    UILabel mJoinTimes = null;
    UILabel mLvlLbl = null;
    ExUIRichLabel mDesLabel = null;
    SimpleIcon mPicture = null;
    public ExUIButton mButtonJoin = null;

    System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);
    
    /// <summary>
    /// Slots stay null when the matching child "itN" is missing from the prefab.
    /// </summary>
    SimpleIconWithToolTip[] mRewards = new SimpleIconWithToolTip[mMaxShowReward];
    
    public override void Release()
    {
        mStrBuilder.Length = 0;
        mPveDb = null;
        mOnClick = null;

        mNormalObj = null;
        mDisObj = null;
        mRewards = null;
        mNameLabel = null;
        mTimeLabel = null;
        mPayLabel = null;
        mJoinTimes = null;
        mDesLabel = null;
        mPicture = null;
        mLvlLbl = null;
        mButtonJoin = null;
        base.Release();
    }
    
    public override void Init(GameObject obj)
    {
        base.Init(obj);
        mButtonJoin = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b2");
        if (mButtonJoin != null)
        {
            mButtonJoin.OnButtonClick = OnJoinClicked;
        }

        // Reward children are named from 1, so index 0 looks up "it1" and index 3 looks up "it4".
        for (byte index = 0; index < mMaxShowReward; ++index)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("it{0}", index + 1);
            GameObject rewardObj = ObjectCommon.GetChild(obj, mStrBuilder.ToString());
            if (rewardObj != null)
            {
                mRewards[index] = new SimpleIconWithToolTip(rewardObj);
            }
        }

        mNameLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
        mTimeLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l2");
        mPayLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l3");
        mJoinTimes = ObjectCommon.GetChildComponent<UILabel>(obj, "l4");
        mLvlLbl = ObjectCommon.GetChildComponent<UILabel>(obj, "l5");
        mDesLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");

        mPicture = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "ss1");
        mPicture.mSprite = ObjectCommon.GetChildComponent<UISprite>(obj, "ss1");

        mNormalObj = ObjectCommon.GetChild(obj, "ss1n");
        mDisObj = ObjectCommon.GetChild(obj, "ss2d");
    }

    /// <summary>
    /// If the activity sheet is missing, the method returns after storing mPveDb and leaves the
    /// earlier widget text unchanged.
    /// </summary>
    public void FillWithTeamPveDb(DbTeamPvE tempPve)
    {
        if (tempPve == null)
        {
            Clear();
            return;
        }
        mPveDb = tempPve;

        uint sheetId = mPveDb.GetSheetId();
        T3Sheets.ActivitySheet activitySheet = SheetManager.GetInstance().GetActivitySheet(sheetId);
        if (activitySheet == null)
        {
            return;
        }

        if (mNameLabel != null)
        {
            mNameLabel.text = activitySheet.GetActivityName();
        }

        if (mTimeLabel != null)
        {
            // When all four time fields are zero, the activity is shown as unlimited. Otherwise,
            // the localized format receives start hour, start minute, end hour and end minute in
            // that order.
            if (activitySheet.GetStartHour() == 0 &&
                activitySheet.GetStartMinute() == 0 &&
                activitySheet.GetEndHour() == 0 &&
                activitySheet.GetEndMinute() == 0)
            {
                mTimeLabel.text = StringManagerParser.instance().GetStaticStringVal("activity_time_nolimit");
            }
            else
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat(
                    StringManagerParser.instance().GetStaticStringVal("activity_time_limit"),
                    activitySheet.GetStartHour(), activitySheet.GetStartMinute(), 
                    activitySheet.GetEndHour(), activitySheet.GetEndMinute());

                mTimeLabel.text = mStrBuilder.ToString();
            }
        }

        if (mDesLabel != null)
        {
            mDesLabel.text = activitySheet.GetDesStr();
        }

        if (mPayLabel != null)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(StringManagerParser.instance().GetStaticStringVal("activity_energy_need"), activitySheet.GetEnergyNeeed().ToString());
            mPayLabel.text = mStrBuilder.ToString();
        }

        if (mJoinTimes != null)
        {
            mStrBuilder.Length = 0;
            // Shows the current join count read live from the database against the sheet's
            // maximum.
            mStrBuilder.AppendFormat(StringManagerParser.instance().GetStaticStringVal("activity_join_times"), tempPve.GetTimes(), activitySheet.GetMaxTimes().ToString());
            mJoinTimes.text = mStrBuilder.ToString();
        }

        if (mLvlLbl != null)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(StringManagerParser.instance().GetStaticStringVal("activity_need_level"), activitySheet.GetOpenLevel().ToString());
            mLvlLbl.text = mStrBuilder.ToString();
        }

        // With no user entity, the button is left untouched. Below the open level, the button is
        // disabled and its text is left as it was.
        UserEntity user = EntityManager.Instance.GetUserEntity();
        if(user != null)
        {
            if( user.GetLevelValue() >= activitySheet.GetOpenLevel() )
            {
                mButtonJoin.disable = false;

                if(TeamPvEManager.Instance.IsMatching(sheetId))
                {
                    mButtonJoin.text = StringManagerParser.instance().GetStaticStringVal("pve_cancle_join");
                }
                else
                {
                    mButtonJoin.text = StringManagerParser.instance().GetStaticStringVal("pve_join");
                }
            }
            else
            {
                mButtonJoin.disable = true;
            }
            
        }

        mPicture.SetIcon(activitySheet.GetAtlas(), activitySheet.GetIcon());
        
        // 设置界面显示的奖励信息，用";"连接起来的
        string reward = activitySheet.GetRewards();
        if (string.IsNullOrEmpty(reward))
        {
           return;            
        }

        // A reward string such as "a;b" gives two item sheet names. Names with no sheet, or beyond
        // the fourth, leave their slots unchanged here.
        string[] rewardArray = reward.Split(';');
        for (uint i = 0; i < rewardArray.Length; i++)
        {            
            T3Sheets.ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(rewardArray[i]);
            if (itemSheet != null && i < mMaxShowReward)
            {
                mRewards[i].SetItem(itemSheet);
            }
        }
        // Clears the slots past the reward count; with 2 rewards, slots 2 and 3 are cleared. With
        // 4 or more rewards, this loop does not run.
        for (uint j = (uint)rewardArray.Length; j < mMaxShowReward; j++)
        {
            mRewards[j].Clear();
        }
    }


    public void Clear()
    {
    
    }

    public void SetBtnText(string str)
    {
        if (null != mButtonJoin)
        {
            mButtonJoin.text = str;
        }
    }
    
    /// <summary>
    /// Both branches install the same confirmation callback; only the warning text differs.
    /// OnRealJoin checks the matching flag again once the player confirms.
    /// </summary>
    void OnJoinClicked()
    {
        if (mPveDb != null)
        {
            if(TeamPvEManager.Instance.IsMatching(mPveDb.GetSheetId()))
            {
                AffrimManager.Instance.OnAffirmed = OnRealJoin;
                AffrimManager.Instance.WarningWords = 
                    StringManagerParser.instance().GetStaticStringVal("activity_affirm_cancle");
            }
            else
            {
                AffrimManager.Instance.OnAffirmed = OnRealJoin;
                AffrimManager.Instance.WarningWords = StringManagerParser.instance().GetStaticStringVal("activity_affirm_join_pve");
            }
            
            GameUIManager.instance.ShowWindow("PAF_Affirm", true);
        }
    }

    /// <summary>
    /// Cancelling sends the request, resets the button text, raises GECancleTeamPvE and clears the
    /// flag locally. Joining only sends the request, and the flag is set later by the manager's
    /// GEApplyTeamPvEOK handler.
    /// </summary>
    void OnRealJoin()
    {
        if (TeamPvEManager.Instance.IsMatching(mPveDb.GetSheetId()))
        {

            T3MsgHandle.MsgActivity.SendCancleTeamPvE(mPveDb.GetSheetId());

            SetBtnText(StringManagerParser.instance().GetStaticStringVal("pve_join"));
            
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GECancleTeamPvE);
                ClientEventManager.Instance.PushEvent(clientEvent);
            }
            TeamPvEManager.Instance.SetMatching(mPveDb.GetSheetId(), false);
        }
        else
        {
            T3MsgHandle.MsgMission.SendJoinActivity(mPveDb.GetSheetId());
        }
    }
    /// <summary>
    /// Keeps the button state and the normal and disabled objects in step, with the two objects
    /// always in opposite visibility.
    /// </summary>
    void SetNormal(bool state)
    {
        if (mButtonJoin != null)
        {
            mButtonJoin.disable = !state;
        }

        if (mNormalObj != null)
        {
            mNormalObj.SetActive(state);
        }

        if (mDisObj != null)
        {
            mDisObj.SetActive(!state);
        }    
    }

    /// <summary>
    /// Sorts by ascending open level; for example, level 30 against 50 returns -1, and equal levels
    /// return 0.
    /// </summary>
    public override int CompareTo(object rhs)
    {
        UITeamPveItem cmp = (UITeamPveItem)rhs;
        if (cmp == null)
        {
            return 0;
        }
        if (this.mPveDb.GetOpenLevel() > cmp.mPveDb.GetOpenLevel())
        {
            return 1;
        }
        else if (this.mPveDb.GetOpenLevel() == cmp.mPveDb.GetOpenLevel())
        {
            return 0;
        }

        return -1;
    }
};
