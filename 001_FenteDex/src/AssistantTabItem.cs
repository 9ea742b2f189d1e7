/*
 * Pooled tab entry for the assistant panel: Awake turns off the tab's label colour change and
 * caches child label l2, which SetTabLabelInfo fills with the tab title or, if it is missing, logs
 * an error.
 */
using UnityEngine;
using Common;

/// <summary>
/// icon item
/// </summary>
public class AssistantTabItem : UIIconBase
{
    UILabel mTabLabel;

    void Awake()
    {
        ExUITab tabComp = gameObject.GetComponent<ExUITab>();
        if (tabComp != null)
        {
            tabComp.IsChangeLabelColor = false;
        }
        mTabLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l2");
    }

    public void SetTabLabelInfo(string tabTitel)
    {
        if (mTabLabel != null)
        {
            mTabLabel.text =tabTitel;
        }
        else
        {
            DebugLog.LogError("mTabLabel is not exsit");
        }
    }
}
