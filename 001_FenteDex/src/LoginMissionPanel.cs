/*
 * Daily login reward page of the award window (dailyaward): a row for each login mission of LoginMissionManager not yet
 * committed, in the list lv1/sv/ExUIGrid/ExUIDragPanelContents/mission (rows as the other reward missions: rewards,
 * claim item/b_ok, done s1). A claim sends MsgMission.SendCommitLoginMission; GEGiftStateChange takes committed rows
 * out.
 */
using UnityEngine;
using FenteDex;
using Common;
using T3MsgHandle;

internal class LoginMissionPanel : MissionPanel
{
    void Awake()
    {
        mUIMissionList = ObjectCommon.GetChildComponent<ExUIListViewTest>(gameObject, "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission");
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEGiftStateChange, OnRemoveCommitItem);
    }

    public override void OnShow()
    {
        LoginMissionManager.GetInstance().Load();
        if (mUIMissionList == null)
        {
            return;
        }
        mUIMissionList.Clear();
        for (int i = 0; i < LoginMissionManager.GetInstance().GetMissionCount(); ++i)
        {
            MissionBase mission = LoginMissionManager.GetInstance().GetMissionByIndex(i);
            if (mission == null || mission.GetMissionId() == 0 || mission.GetState() == TMissionState.Commited)
            {
                continue;
            }
            UILoginMissionItem item = mUIMissionList.AddElmToList<UILoginMissionItem>();
            if (item != null)
            {
                item.SetMission(mission);
            }
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEGiftStateChange, OnRemoveCommitItem);
    }
}

internal class UILoginMissionItem : UIMissionListItem
{
    public UILoginMissionItem()
    {
        mMaxRewards = MissionManager.REWARD_COUNT;
    }

    protected override void OnButtonClicked()
    {
        if (mMission != null && mMission.GetState() == TMissionState.CanCommit)
        {
            MsgMission.SendCommitLoginMission(mMission.GetMissionId());
        }
    }
}
