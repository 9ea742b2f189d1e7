/*
 * Lists grow-up missions. Awake finds the list view and subscribes OnRemoveCommitItem to
 * GEGrowUpMissionStateChange, and OnRemove unsubscribes it. OnShow starts FillData, which clears
 * the list and adds one row per frame for each slot that CanAddItem accepts.
 */
using UnityEngine;
using System.Collections;
using T3MsgHandle;
using FenteDex;
using System.Collections.Generic;
using T3Sheets;
using Common;

internal class GrowUpMissionPanel : MissionPanel
{
    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        mUIMissionList = ObjectCommon.GetChildComponent<ExUIListViewTest>(this.gameObject, "lv1/sv/ExUIGrid/ExUIDragPanelContents/mission");
        //注册成长任务状态改变
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEGrowUpMissionStateChange, OnRemoveCommitItem);
    }

    /// <summary>
    /// 显示时
    /// </summary>
    public override void OnShow()
    {
        StartCoroutine("FillData");
    }

    /// <summary>
    /// 每帧填一个任务
    /// </summary>
    /// <returns></returns>
    IEnumerator FillData()
    {
        if (mUIMissionList == null)
        {
            yield break;
        }
        mUIMissionList.Clear();
        byte index = 0;
        // The count is cast to byte, so a count above 255 wraps; a frame is yielded only after a
        // row is added, so rejected slots cost no frame.
        byte maxCount = (byte)GrowUpMissionManager.GetInstance().GetMissionCount();
        for (; index < maxCount; index++)
        {
            if (!GrowUpMissionManager.GetInstance().CanAddItem(index))
            {
                continue;
            }

            UIGrowUpMissionItem item = mUIMissionList.AddElmToList<UIGrowUpMissionItem>();
            if (item != null)
            {
                item.SetMission(GrowUpMissionManager.GetInstance().GetMissionByIndex(index));
                yield return 0;
            }
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEGrowUpMissionStateChange, OnRemoveCommitItem);
    }
}
