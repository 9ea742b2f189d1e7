/*
 * Pet choice window (PMS_MagicSelect). Its mode (MagicWeaponManager.mMWSelectMode) says what the choice is for: the
 * fighting pet (Active: the row's b1 sends MAGIC_WEAPON:ACTIVE), food for a swallow (SwollowSelect: rows are ticked,
 * OK hands their ids on in mSelectedFoods and pushes GEMWSwallowSelected, which the upgrade window takes them from),
 * the pet to advance (AdvanceSelect: the row becomes MagicWeaponManager.mSelcetMWId and GESelectAdvancePet follows) or
 * only a look (View). Each row's b2 shows the pet's tooltip (MagicWeaponManager.mToolTipId, PPT_PetTips).
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using Common;
using T3Sheets;
using GalsaTix;

/// <summary>
/// Each listed pet gets a clone of the hidden "item" template under lv1. The clones are rebuilt on
/// every show and destroyed on close or remove, while the template itself stays.
/// </summary>
public class MagicWeaponSelectPanel : GameUIPanelBase
{
    /// <summary>
    /// Cleared and refilled from mTicked just before GEMWSwallowSelected is pushed, so a handler
    /// sees only the latest confirmed choice.
    /// </summary>
    public static List<ulong> mSelectedFoods = new List<ulong>();

    private GameObject mList;
    private GameObject mTemplate;
    private UILabel mTitle;
    /// <summary>
    /// Row clones owned by this panel; only ClearRows destroys them.
    /// </summary>
    private readonly List<GameObject> mRows = new List<GameObject>();
    /// <summary>
    /// Ids ticked in swallow mode. Reset on every show, and never more entries than FreeFoodSlots
    /// allows at the time of a tick.
    /// </summary>
    private readonly List<ulong> mTicked = new List<ulong>();

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mList = ObjectCommon.GetChild(window, "lv1", true);
        mTemplate = ObjectCommon.GetChild(mList, "item", true);
        if (mTemplate != null)
        {
            mTemplate.SetActive(false);
        }
        mTitle = ObjectCommon.GetChildComponent<UILabel>(window, "l1");
        ExUIButton close = ObjectCommon.GetChildComponent<ExUIButton>(window, "b1");
        if (close != null)
        {
            close.OnButtonClick = OnCloseClicked;
        }
        ExUIButton ok = ObjectCommon.GetChildComponent<ExUIButton>(window, "b2");
        if (ok != null)
        {
            ok.OnButtonClick = OnOkClicked;
        }
    }

    public override void OnShow()
    {
        mTicked.Clear();
        Fill();
    }

    public override void OnClose()
    {
        ClearRows();
    }

    public override void OnRemove()
    {
        ClearRows();
    }

    void ClearRows()
    {
        foreach (GameObject row in mRows)
        {
            if (row != null)
            {
                Object.Destroy(row);
            }
        }
        mRows.Clear();
    }

    /// <summary>
    /// Read from the manager on every use, so Listed and OnRowChosen follow the mode as it is at
    /// that moment.
    /// </summary>
    TMWSelectMode Mode
    {
        get { return Singleton<MagicWeaponManager>.GetInstance().mMWSelectMode; }
    }

    // The pets the mode lets the player choose: born ones; food is neither the fighting pet, nor the one it feeds,
    // nor already in a food slot.
    bool Listed(MagicWeapon mw)
    {
        MagicWeaponManager manager = Singleton<MagicWeaponManager>.GetInstance();
        // Applies in every mode. It also keeps GetSheet non-null for Fill, which uses the sheet
        // without a further check.
        if (mw == null || mw.GetId() == 0 || mw.GetSheet() == null)
        {
            return false;
        }
        if (Mode == TMWSelectMode.View)
        {
            return true;
        }
        // Hatching pets are listed only in View mode.
        if (mw.GetStateFlag() == PetState.Hatch)
        {
            return false;
        }
        if (Mode == TMWSelectMode.SwollowSelect)
        {
            if (mw.GetId() == manager.GetActiveMagicWeaponId() || mw.GetId() == manager.mSelcetMWId)
            {
                return false;
            }
            foreach (ulong food in MagicWeaponUpGradePanel.mFoodIds)
            {
                if (food == mw.GetId())
                {
                    return false;
                }
            }
        }
        // Active mode falls through to true, so it lists every born pet, the fighting one
        // included.
        if (Mode == TMWSelectMode.AdvanceSelect)
        {
            return manager.GetMagicWeaponState(mw.GetId()) == TMagicWeaponState.CanAdvance;
        }
        return true;
    }

    void Fill()
    {
        ClearRows();
        if (mTitle != null)
        {
            // The key is built from the enum name, e.g. Active gives "pet_select_Active".
            mTitle.text = StringManagerParser.instance().GetStaticStringVal("pet_select_" + Mode.ToString());
        }
        if (mTemplate == null)
        {
            return;
        }
        MagicWeaponManager manager = Singleton<MagicWeaponManager>.GetInstance();
        foreach (MagicWeapon mw in manager.mMagicWeapons)
        {
            if (!Listed(mw))
            {
                continue;
            }
            MagicWeaponSheet sheet = mw.GetSheet();
            GameObject row = NGUITools.AddChild(mList, mTemplate);
            row.SetActive(true);
            mRows.Add(row);
            // Copied into a local per pet so each row's click handlers keep their own id.
            ulong id = mw.GetId();
            ExUIRichLabel name = ObjectCommon.GetChildComponent<ExUIRichLabel>(row, "rl1");
            if (name != null)
            {
                name.text = sheet.GetNameWithColor();
            }
            UILabel level = ObjectCommon.GetChildComponent<UILabel>(row, "l1");
            if (level != null)
            {
                // E.g. level 3 of a sheet maximum of 10 shows "Lv.3/10".
                level.text = string.Format("Lv.{0}/{1}", mw.GetLevel(), sheet.GetMaxLevel());
            }
            UILabel state = ObjectCommon.GetChildComponent<UILabel>(row, "l2");
            if (state != null)
            {
                state.text = id == manager.GetActiveMagicWeaponId() ? StringManagerParser.instance().GetStaticStringVal("pet_fighting") : string.Empty;
            }
            ExUIButton choose = ObjectCommon.GetChildComponent<ExUIButton>(row, "b1");
            if (choose != null)
            {
                UIEventListener.Get(choose.gameObject).onClick = go => OnRowChosen(id, choose);
                // In View mode the choose button is disabled; the info button b2 still works.
                choose.disable = Mode == TMWSelectMode.View;
            }
            GameObject info = ObjectCommon.GetChild(row, "b2");
            if (info != null)
            {
                UIEventListener.Get(info).onClick = go => OnRowInfo(id);
            }
        }
    }

    void OnRowChosen(ulong id, ExUIButton button)
    {
        MagicWeaponManager manager = Singleton<MagicWeaponManager>.GetInstance();
        switch (Mode)
        {
            case TMWSelectMode.Active:
                // Choosing the pet that already fights sends nothing but still closes the window.
                if (id != manager.GetActiveMagicWeaponId())
                {
                    T3MsgHandle.MsgMagicWeapon.SendActive(id);
                }
                GameUIManager.instance.ShowWindow("PMS_MagicSelect", false);
                break;
            case TMWSelectMode.SwollowSelect:
                // A second click unticks. The limit is the count of empty (0) entries in
                // MagicWeaponUpGradePanel.mFoodIds. Example: {12, 0, 0} leaves 2, so a third tick
                // shows PET_ADD_FULL and returns before the label changes.
                if (mTicked.Contains(id))
                {
                    mTicked.Remove(id);
                }
                else if (mTicked.Count < FreeFoodSlots())
                {
                    mTicked.Add(id);
                }
                else
                {
                    RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PET_ADD_FULL");
                    return;
                }
                // The label shows whether this row is now ticked.
                button.text = StringManagerParser.instance().GetStaticStringVal(mTicked.Contains(id) ? "pet_chosen" : "pet_choose");
                break;
            case TMWSelectMode.AdvanceSelect:
                // Set before the event is pushed, so its handlers read the new id.
                manager.mSelcetMWId = id;
                PushEvent(GameEventID.GESelectAdvancePet);
                GameUIManager.instance.ShowWindow("PMS_MagicSelect", false);
                break;
        }
    }

    int FreeFoodSlots()
    {
        int free = 0;
        foreach (ulong food in MagicWeaponUpGradePanel.mFoodIds)
        {
            if (food == 0)
            {
                free++;
            }
        }
        return free;
    }

    void OnRowInfo(ulong id)
    {
        Singleton<MagicWeaponManager>.GetInstance().mToolTipId = id;
        // Cleared before the tooltip window is shown.
        Singleton<MagicWeaponManager>.GetInstance().mBorrowPanel = false;
        GameUIManager.instance.ShowWindow("PPT_PetTips", true);
    }

    void OnOkClicked()
    {
        // Only swallow mode hands anything on at OK. The other modes act on the row click, and OK
        // just closes the window.
        if (Mode == TMWSelectMode.SwollowSelect)
        {
            mSelectedFoods.Clear();
            mSelectedFoods.AddRange(mTicked);
            PushEvent(GameEventID.GEMWSwallowSelected);
        }
        GameUIManager.instance.ShowWindow("PMS_MagicSelect", false);
    }

    void OnCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PMS_MagicSelect", false);
    }

    /// <summary>
    /// Nothing is sent when CreateEvent returns null.
    /// </summary>
    static void PushEvent(GameEventID id)
    {
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(id);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }
}
