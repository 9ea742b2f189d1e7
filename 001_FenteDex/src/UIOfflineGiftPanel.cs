/*
 * Offline gift page of the award window (offlineaward), shown and hidden by the award window's tab: the friend points
 * earned while offline (riches OfflineFriendPoint, the amount AwardPanel's badge counts) in "l2", read each time the
 * page shows.
 */
using UnityEngine;
using Common;

public class UIOfflineGiftPanel : GameUIPanelBase
{
    void OnEnable()
    {
        OnShow();
    }

    public override void OnShow()
    {
        UILabel pointLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l2");
        if (pointLabel != null)
        {
            pointLabel.text = Riches.GetInstance().GetRiches(TRichesType.OfflineFriendPoint).ToString();
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
