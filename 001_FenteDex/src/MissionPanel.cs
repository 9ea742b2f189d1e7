/*
 * Base of the reward mission pages: a list of mission items in mUIMissionList. When a mission
 * changes state, OnRemoveCommitItem takes the items whose mission has been committed out of the
 * list. Removing the page empties the list.
 */
using UnityEngine;
using FenteDex;
using Common;

public class MissionPanel : GameUIPanelBase
{
    protected ExUIListViewTest mUIMissionList;

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        if (mUIMissionList != null)
        {
            mUIMissionList.Clear();
        }
    }

    protected void OnRemoveCommitItem(ClientEvent eve)
    {
        if (mUIMissionList == null)
        {
            return;
        }

        for (int i = mUIMissionList.GetCount() - 1; i >= 0; --i)
        {
            UIMissionListItem item = mUIMissionList.GetElmBySlot(i) as UIMissionListItem;
            if (item != null && item.mMission != null && item.mMission.GetState() == TMissionState.Commited)
            {
                mUIMissionList.RemoveElmBySlot(i);
            }
        }
    }
}
