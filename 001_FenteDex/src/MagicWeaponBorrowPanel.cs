/*
 * Shows the offline magic weapons held in MagicWeaponManager.mOffLineMWList as a list of UIFakePet
 * rows, rebuilding it each time the panel is shown. When a GESelectBorrowPet event arrives, it
 * sends an enter-dungeon request for the current dungeon and then calls ShowWindow on
 * "PBP_BorrowPet" with false, which is also what the quit button does. Awake wires the quit button
 * and registers the event handler, and OnRemove clears both, so the two must stay paired.
 */
using UnityEngine;
using FenteDex;

class MagicWeaponBorrowPanel : GameUIPanelBase
{
    ExUIListViewTest mPetList;
    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_2);
        GameObject panelWnd = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(panelWnd, "b1");
        if (null != button)
        {
            button.OnButtonClick = OnQuitClicked;
        }
        mPetList = ObjectCommon.GetChildComponent<ExUIListViewTest>(panelWnd, "sv/ExUIGrid/ExUIDragPanelContents/lv1");
        
        // This registration is undone in OnRemove with the same event ID and method; if either
        // side changes, the other must change with it.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GESelectBorrowPet, OnBorrowPetSelected);
    }

    public override void OnRemove()
    {
        GameObject panelWnd = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(panelWnd, "b1");
        if (null != button)
        {
            button.OnButtonClick = null;
        }
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GESelectBorrowPet, OnBorrowPetSelected);
    }

    public override void OnClose()
    {
    }

    public override void OnShow()
    {
        BuildBorrowList();
    }

    private void OnBorrowPetSelected(ClientEvent eve)
    {
        // petId stays 0 if no parameter is read. Parameter 0 is the _CharId that
        // UIFakePet.OnRealBorrowClicked adds to the event.
        ulong petId = 0;
        eve.GetParameter<ulong>(ref petId, 0);

        T3MsgHandle.MsgDungeon.SendEnterDungeon(
            FenteDex.Singleton<DungeonManager>.GetInstance().GetCurrentDungeonDetail().StaticSheet.sheetID.ID,
            0, petId);
        GameUIManager.instance.ShowWindow("PBP_BorrowPet", false, null);
    }

    void BuildBorrowList()
    {
        if(null == mPetList)
        {
            return;
        }
        // Clearing first keeps repeated OnShow calls from stacking duplicate rows.
        mPetList.Clear();

        // Rows are added in list order, so slot 0 holds the first entry of mOffLineMWList.
        for(int i = 0; i < Singleton<MagicWeaponManager>.GetInstance().mOffLineMWList.Count; i ++)
        {
            UIFakePet infoObj = mPetList.AddElmToList<UIFakePet>();
            infoObj.fill(Singleton<MagicWeaponManager>.GetInstance().mOffLineMWList[i]);
        }
    }

    private void OnQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PBP_BorrowPet", false, null);
    }

    public GameObject GetDefaultObj()
    {
        // Returns the first row's t1 button object, or null when that slot holds no UIFakePet, for
        // example when the list is empty.
        UIFakePet obj = mPetList.GetElmBySlot(0) as UIFakePet;
        if(null == obj)
        {
            return null;
        }
        return obj.mButtonObj;
    }
}
