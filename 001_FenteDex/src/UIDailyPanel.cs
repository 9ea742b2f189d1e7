/*
 * Daily tasks (PDT_Dailytasks, and the activity page of PAT_Activity, to whose root ActivityExPanel joins it): the
 * list Anchor/Window/activity/sv/ExUIGrid/ExUIDragPanelContents/daily holds a row for each daily task of DailyManager,
 * sorted by state (claimable first). A row shows the task's title (l1) and goal (rl1), texts the server names by id,
 * its two rewards (rl2, rl3) and its claim button (b_ok, off until the task can be committed; hidden, and the done mark
 * s1 shown, once it is done). A claim sends MsgMission.SendCommitDaily; GEDailyStateChange refreshes the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using Common;

public class UIDailyPanel : GameUIPanelBase
{
    private ExUIListViewTest mDailyList;

    void Awake()
    {
        InitGameUIPanelBase();
        // The handler is added here and removed in OnRemove.
        mDailyList = ObjectCommon.GetChildComponent<ExUIListViewTest>(gameObject, "Anchor/Window/activity/sv/ExUIGrid/ExUIDragPanelContents/daily");
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEDailyStateChange, OnDailyStateChanged);
    }

    public override void OnShow()
    {
        if (mDailyList == null)
        {
            return;
        }
        // Called on every show, before mDailyList is read.
        Singleton<DailyManager>.GetInstance().Load();
        // The rows are rebuilt from scratch on each show.
        mDailyList.Clear();
        List<Daily> dailies = new List<Daily>();
        foreach (Daily daily in Singleton<DailyManager>.GetInstance().mDailyList)
        {
            // Entries with mission id 0 get no row.
            if (daily.GetMissionId() != 0)
            {
                dailies.Add(daily);
            }
        }
        // Only the copy is sorted; the manager's list keeps its own order.
        dailies.Sort();
        foreach (Daily daily in dailies)
        {
            UIDailyItem item = mDailyList.AddElmToList<UIDailyItem>();
            if (item != null)
            {
                item.SetDaily(daily);
            }
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEDailyStateChange, OnDailyStateChanged);
        if (mDailyList != null)
        {
            mDailyList.Clear();
        }
    }

    /// <summary>
    /// Redraws only the rewards and state of the existing rows; it adds, removes and re-sorts none,
    /// and the titles stay as they are.
    /// </summary>
    private void OnDailyStateChanged(ClientEvent eve)
    {
        if (mDailyList == null)
        {
            return;
        }
        for (int i = 0; i < mDailyList.GetCount(); ++i)
        {
            UIDailyItem item = mDailyList.GetElmBySlot(i) as UIDailyItem;
            if (item != null)
            {
                item.Flush();
            }
        }
    }
}

internal class UIDailyItem : EXUIListItemTest, GalsaTix.IStringWaitCallback
{
    private Daily mDaily;
    private UILabel mTitleLabel;
    private ExUIRichLabel mGoalLabel;
    /// <summary>
    /// Filled from rl2 and rl3; the array index is also the reward index passed to GetRewardStr.
    /// </summary>
    private ExUIRichLabel[] mRewardLabels = new ExUIRichLabel[2];
    private ExUIButton mCommitButton;
    private GameObject mDoneObj;
    /// <summary>
    /// The ids being waited for, which onStringAvailable uses to choose the label.
    /// </summary>
    private uint mTitleId;
    private uint mGoalId;

    public override void Init(GameObject obj)
    {
        base.Init(obj);
        mTitleLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
        mGoalLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
        mRewardLabels[0] = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl2");
        mRewardLabels[1] = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl3");
        mCommitButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b_ok");
        if (mCommitButton != null)
        {
            mCommitButton.OnButtonClick = OnCommitClicked;
        }
        mDoneObj = ObjectCommon.GetChild(obj, "s1", true);
    }

    public void SetDaily(Daily daily)
    {
        mDaily = daily;
        mTitleId = daily.GetTitleId();
        mGoalId = daily.GetTargetStrId();
        // A local of the interface type is needed because waitString takes it by ref.
        GalsaTix.IStringWaitCallback callback = this;
        // The title and goal texts are set in onStringAvailable, not in this method.
        GalsaTix.StringManagerClient.instance().waitString(mTitleId, ref callback);
        GalsaTix.StringManagerClient.instance().waitString(mGoalId, ref callback);
        Flush();
    }

    public void Flush()
    {
        if (mDaily == null)
        {
            return;
        }
        for (byte i = 0; i < mRewardLabels.Length; ++i)
        {
            if (mRewardLabels[i] != null)
            {
                mRewardLabels[i].text = mDaily.GetRewardStr(i);
            }
        }
        DailyState state = mDaily.GetState();
        if (mDoneObj != null)
        {
            mDoneObj.SetActive(state == DailyState.Done);
        }
        if (mCommitButton != null)
        {
            mCommitButton.gameObject.SetActive(state != DailyState.Done);
            // A task that is not done keeps its button visible, but the button is disabled until
            // the task can be committed.
            mCommitButton.disable = state != DailyState.CanCommit;
        }
    }

    public void onStringAvailable(uint stringId, ref string str)
    {
        // Both ids are checked separately, so when the title and goal share an id, both labels get
        // the text.
        if (stringId == mTitleId && mTitleLabel != null)
        {
            mTitleLabel.text = str;
        }
        if (stringId == mGoalId && mGoalLabel != null)
        {
            mGoalLabel.text = str;
        }
    }

    public void onDynStringAvailable(uint stringId, ref string str)
    {
    }

    private void OnCommitClicked()
    {
        // The state is checked again here, so a commit is sent only while the task can be
        // committed.
        if (mDaily != null && mDaily.GetState() == DailyState.CanCommit)
        {
            T3MsgHandle.MsgMission.SendCommitDaily(mDaily.GetMissionId());
        }
    }

    public override void Release()
    {
        // String callbacks are removed before the row is released.
        GalsaTix.StringManagerClient.instance().removeStringWaiter(this);
        if (mCommitButton != null)
        {
            mCommitButton.OnButtonClick = null;
        }
        mCommitButton = null;
        mDaily = null;
        base.Release();
    }
}
