/*
 * Achievement page of the award window (target), added to the page by the award window's tab; each time the page is
 * shown it lists the achievements of AchievementManager (sorted: claimable first, then those under way, then the done
 * ones) in lv1/sv/ExUIGrid/ExUIDragPanelContents/goal. A row shows the achievement's description (l1) and goal (rl1),
 * texts the server names by id, its reward (rl2) and its claim button (item/b_ok, off until the goal is achieved;
 * hidden, and the done mark s1 shown, once the reward is taken). A claim sends MsgMission.SendCommitAchievement;
 * GEAhievementStateChange refreshes the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using Common;

/// <summary>
/// Each call of OnShow rebuilds the whole list. State changes only re-flush the rows already built,
/// so the order set by the sort holds until the next rebuild.
/// </summary>
public class UIAchievementPanel : GameUIPanelBase
{
    private ExUIListViewTest mGoalList;

    void Awake()
    {
        mGoalList = ObjectCommon.GetChildComponent<ExUIListViewTest>(gameObject, "lv1/sv/ExUIGrid/ExUIDragPanelContents/goal");
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEAhievementStateChange, OnAchievementStateChanged);
    }

    /// <summary>
    /// Rebuilds each time the page becomes active, which is how the tab gets a fresh list.
    /// </summary>
    void OnEnable()
    {
        OnShow();
    }

    public override void OnShow()
    {
        if (mGoalList == null)
        {
            return;
        }
        Singleton<AchievementManager>.GetInstance().Load();
        mGoalList.Clear();
        List<Goal> goals = new List<Goal>();
        foreach (Goal goal in Singleton<AchievementManager>.GetInstance().mGoals)
        {
            // Goals whose mission id is 0 are left out of the list.
            if (goal.GetMissionId() != 0)
            {
                goals.Add(goal);
            }
        }
        // Uses Goal's own comparison to produce the claimable, under way, done order.
        goals.Sort();
        foreach (Goal goal in goals)
        {
            UIAchievementItem item = mGoalList.AddElmToList<UIAchievementItem>();
            if (item != null)
            {
                item.SetGoal(goal);
            }
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEAhievementStateChange, OnAchievementStateChanged);
        if (mGoalList != null)
        {
            mGoalList.Clear();
        }
    }

    private void OnAchievementStateChanged(ClientEvent eve)
    {
        if (mGoalList == null)
        {
            return;
        }
        // Updates each existing row's reward and state in place; it neither adds nor re-sorts
        // rows.
        for (int i = 0; i < mGoalList.GetCount(); ++i)
        {
            UIAchievementItem item = mGoalList.GetElmBySlot(i) as UIAchievementItem;
            if (item != null)
            {
                item.Flush();
            }
        }
    }
}

/// <summary>
/// One achievement row. The description and goal texts arrive by string id through
/// onStringAvailable, while the reward and state are read from the Goal on each Flush.
/// </summary>
internal class UIAchievementItem : EXUIListItemTest, GalsaTix.IStringWaitCallback
{
    private Goal mGoal;
    private UILabel mDescLabel;
    private ExUIRichLabel mTargetLabel;
    private ExUIRichLabel mRewardLabel;
    private ExUIButton mCommitButton;
    private GameObject mDoneObj;
    /// <summary>
    /// The ids are kept so that an arriving string can be matched to the label it belongs to.
    /// </summary>
    private uint mDescId;
    private uint mTargetId;

    public override void Init(GameObject obj)
    {
        base.Init(obj);
        mDescLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
        mTargetLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
        mRewardLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl2");
        mCommitButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "item/b_ok");
        if (mCommitButton != null)
        {
            mCommitButton.OnButtonClick = OnCommitClicked;
        }
        mDoneObj = ObjectCommon.GetChild(obj, "s1", true);
    }

    public void SetGoal(Goal goal)
    {
        mGoal = goal;
        mDescId = goal.GetDescid();
        mTargetId = goal.GetTargetStrId();
        // waitString takes the waiter by ref, so it needs a variable rather than this.
        GalsaTix.IStringWaitCallback callback = this;
        GalsaTix.StringManagerClient.instance().waitString(mDescId, ref callback);
        GalsaTix.StringManagerClient.instance().waitString(mTargetId, ref callback);
        Flush();
    }

    public void Flush()
    {
        if (mGoal == null)
        {
            return;
        }
        if (mRewardLabel != null)
        {
            mRewardLabel.text = mGoal.GetRewards();
        }
        // Done shows the mark and hides the button. Achieved shows an enabled button. Any other
        // state shows the button disabled.
        AchieveState state = mGoal.GetState();
        if (mDoneObj != null)
        {
            mDoneObj.SetActive(state == AchieveState.Done);
        }
        if (mCommitButton != null)
        {
            mCommitButton.gameObject.SetActive(state != AchieveState.Done);
            mCommitButton.disable = state != AchieveState.Achieved;
        }
    }

    public void onStringAvailable(uint stringId, ref string str)
    {
        // Checked separately, so if the two ids are equal both labels get the same text.
        if (stringId == mDescId && mDescLabel != null)
        {
            mDescLabel.text = str;
        }
        if (stringId == mTargetId && mTargetLabel != null)
        {
            mTargetLabel.text = str;
        }
    }

    public void onDynStringAvailable(uint stringId, ref string str)
    {
    }

    private void OnCommitClicked()
    {
        // Checks the state again at click time, so a row still showing an enabled button after its
        // state has changed sends nothing.
        if (mGoal != null && mGoal.GetState() == AchieveState.Achieved)
        {
            T3MsgHandle.MsgMission.SendCommitAchievement(mGoal.GetMissionId());
        }
    }

    public override void Release()
    {
        // Unregisters this row so late strings no longer write to a released row.
        GalsaTix.StringManagerClient.instance().removeStringWaiter(this);
        if (mCommitButton != null)
        {
            mCommitButton.OnButtonClick = null;
        }
        mCommitButton = null;
        mGoal = null;
        base.Release();
    }
}
