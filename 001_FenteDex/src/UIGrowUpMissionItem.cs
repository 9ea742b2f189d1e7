/*
 * Grow-up mission row: caps its rewards at REWARD_COUNT and, when clicked, sends a commit for its
 * mission.
 */
using UnityEngine;
using T3Sheets;
using FenteDex;
using T3MsgHandle;


internal class UIGrowUpMissionItem : UIMissionListItem
{
    public UIGrowUpMissionItem()
    {
        mMaxRewards = MissionManager.REWARD_COUNT;
    }

    protected override void OnButtonClicked()
    {
        if (mMission != null)
        {
            MsgMission.SendCommitGrowUpMission(mMission.GetMissionId());
        }
    }
}
