/*
 * Recharge reward page of the award window: one item per recharge mission that is set and not
 * yet committed, filled one per frame when the page shows; committed missions leave the list.
 */
using UnityEngine;
using System.Collections;
using FenteDex;
using Common;

internal class RechargeMissionPanel : MissionPanel
{
    private class UIRechargeMissionItem : UIMissionListItem
    {
        public UIRechargeMissionItem()
        {
            // FillData calls RechargeMissionManager.GetInstance before adding any item, so the
            // constructor has already set this count.
            mMaxRewards = MissionManager.REWARD_COUNT;
        }
    }

    void Awake()
    {
        mUIMissionList = ObjectCommon.GetChildComponent<ExUIListViewTest>(this.gameObject, "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission");
        // OnRemove removes this handler again, so a removed panel gets no further mission state
        // changes.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERechargeMissionStateChange, OnRemoveCommitItem);
    }

    public override void OnShow()
    {
        // Each show restarts the fill, which clears the list first, so repeated shows rebuild the
        // list instead of adding to it.
        StartCoroutine("FillData");
    }

    IEnumerator FillData()
    {
        if (mUIMissionList == null)
        {
            yield break;
        }
        mUIMissionList.Clear();
        byte maxCount = (byte)RechargeMissionManager.GetInstance().GetMissionCount();
        for (byte index = 0; index < maxCount; index++)
        {
            // Unset and committed slots are skipped.
            if (!RechargeMissionManager.GetInstance().CanAddItem(index))
            {
                continue;
            }

            UIRechargeMissionItem item = mUIMissionList.AddElmToList<UIRechargeMissionItem>();
            if (item != null)
            {
                item.SetMission(RechargeMissionManager.GetInstance().GetMissionByIndex(index));
                // Waits one frame after each added item to spread the build over frames; skipped
                // slots cost no frame.
                yield return 0;
            }
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERechargeMissionStateChange, OnRemoveCommitItem);
    }
}
