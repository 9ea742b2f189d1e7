/*
 * Compensation page of the award window: one row per present waiting on the server, with the
 * activity name ("l1"), up to PresentRewardCount reward slots ("item/o_ic_1" ...) and a take
 * button ("item/b_ok") that asks the server for that present. OnShow asks for the list and fills
 * the rows again whenever the list changes.
 */
using UnityEngine;
using System.Text;
using FenteDex;
using T3MsgHandle;

public class UIPresent : MonoBehaviour
{
    /// <summary>
    /// Each row has exactly this many reward slots; a present with more items shows only the first
    /// six.
    /// </summary>
    public const int PresentRewardCount = 6;

    private class UIPresentItem : EXUIListItemTest
    {
        /// <summary>
        /// The present id that the take button sends.
        /// </summary>
        public uint mActiveId;
        private UILabel mNameLabel;
        private ExUIButton mTakeButton;
        private UISimpleReward[] mRewards = new UISimpleReward[PresentRewardCount];

        public override void Init(GameObject obj)
        {
            base.Init(obj);
            mNameLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
            mTakeButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "item/b_ok");
            if (mTakeButton != null)
            {
                mTakeButton.OnButtonClick = OnTakeClick;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < mRewards.Length; ++i)
            {
                sb.Length = 0;
                sb.AppendFormat("item/o_ic_{0}", i + 1);
                // This gives the slot paths "item/o_ic_1" to "item/o_ic_6".
                mRewards[i] = new UISimpleReward(ObjectCommon.GetChild(obj, sb.ToString(), true));
            }
        }

        public void SetPresent(PresentManager.SActivePresent present)
        {
            mActiveId = present.ActiveId;
            if (mNameLabel != null)
            {
                mNameLabel.text = Singleton<PresentManager>.GetInstance().GetActivityNameById(present.ActiveId);
            }
            for (int i = 0; i < mRewards.Length; ++i)
            {
                // Slots past the end of ActiveItems, or all slots when it is null, are flushed
                // with (null, 0). For example, 2 items empty slots 3 to 6.
                if (present.ActiveItems != null && i < present.ActiveItems.Length)
                {
                    mRewards[i].Flush(present.ActiveItems[i].itemSheet, present.ActiveItems[i].ItemCount);
                }
                else
                {
                    mRewards[i].Flush(null, 0);
                }
            }
        }

        private void OnTakeClick()
        {
            // Only the id is sent. The row stays until the present list changes and FillList
            // rebuilds it.
            MsgPresent.SendGetPresent(mActiveId);
        }

        public override void Release()
        {
            if (mTakeButton != null)
            {
                // This drops the callback so a released row no longer sends a request.
                mTakeButton.OnButtonClick = null;
            }
            base.Release();
        }
    }

    private ExUIListViewTest mPresentList;

    void Awake()
    {
        mPresentList = ObjectCommon.GetChildComponent<ExUIListViewTest>(gameObject, "lv1/sv/ExUIGrid/ExUIDragPanelContents/present");
    }

    public void OnShow()
    {
        // Removing FillList before adding it means a second OnShow does not add a second
        // registration.
        Singleton<PresentManager>.GetInstance().UnRegisterPresentListChangedHandle(FillList);
        Singleton<PresentManager>.GetInstance().RegisterPresentListChangedHandle(FillList);
        Singleton<PresentManager>.GetInstance().WantGetPresentListFromServer();
        // This fills the rows at once from the list already held, before the server answers the
        // request above.
        FillList();
    }

    public void OnClose()
    {
        Singleton<PresentManager>.GetInstance().UnRegisterPresentListChangedHandle(FillList);
    }

    public void OnRemove()
    {
        // Removal first stops the list updates, then empties the rows.
        OnClose();
        if (mPresentList != null)
        {
            mPresentList.Clear();
        }
    }

    private void FillList()
    {
        if (mPresentList == null)
        {
            return;
        }

        // Every row is thrown away and built again; rows are never updated in place.
        mPresentList.Clear();
        PresentManager manager = Singleton<PresentManager>.GetInstance();
        for (int i = 0; i < manager.GetPresentListCount(); ++i)
        {
            PresentManager.SActivePresent present = manager.GetPresent(i);
            // Null entries are skipped, so there can be fewer rows than GetPresentListCount.
            if (present == null)
            {
                continue;
            }
            UIPresentItem item = mPresentList.AddElmToList<UIPresentItem>();
            item.SetPresent(present);
        }
    }
}
