/*
 * Pet food choice window (PMS_MagicSelect). mSelectedFoods holds the ids of the pets chosen as
 * food; the upgrade window takes them out one by one into its food slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicWeaponSelectPanel : GameUIPanelBase
{
    public static List<ulong> mSelectedFoods = new List<ulong>();

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
