/*
 * Pet house window (PPH_PetHouse): PetHouseManager opens it with the pet radar while the pet house runs (leaving is the
 * pet help panel's). It lists the house's pets (PetHouseManager.mPetList: name and level rl1, fighting or the hatching
 * time left l1; rows are clones of lv1/item), a second at a time. A pet tapped in the house (GESHOWPETMENU,
 * PetHouseManager.PetId) gets the menu: its name rl1, its hatching time or what the fighting pet would come to by
 * eating it (the swallow preview UserController asked for) l1, feed b1 (MAGIC_WEAPON:SWALLOW into the fighting pet),
 * hatch now b2 (KILL_HATCH_CD); the player moving closes it (GECLOSEPETMENU), a hatched egg renews it
 * (GECHANGEPETHATCHMENU).
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using Common;
using T3Sheets;
using GalsaTix;

/// <summary>
/// The panel keeps no pet of its own: the list is rebuilt from PetHouseManager on show and on each
/// refresh tick, and the menu reads PetHouseManager.PetId again every time FillMenu runs.
/// </summary>
public class PetHousePanel : GameUIPanelBase
{
    private GameObject mList;
    private GameObject mTemplate;
    /// <summary>
    /// These are clones of mTemplate, and row i shows mPetList[i]; Fill grows or trims the list so
    /// its length matches the pet list.
    /// </summary>
    private readonly List<GameObject> mRows = new List<GameObject>();
    private GameObject mMenu;
    private ExUIRichLabel mMenuName;
    private UILabel mMenuInfo;
    private ExUIButton mFeed;
    private ExUIButton mHatch;
    /// <summary>
    /// Set by a swallow preview event and cleared when a new pet is tapped, so the feed preview
    /// only shows numbers that arrived after the current tap.
    /// </summary>
    private bool mPreview;
    /// <summary>
    /// Seconds left until the next redraw. It starts at 0, so the first Update redraws at once, and
    /// each redraw sets it back to one second.
    /// </summary>
    private float mRefresh;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mList = ObjectCommon.GetChild(window, "lv1", true);
        mTemplate = ObjectCommon.GetChild(mList, "item", true);
        // The template stays hidden and only its active clones are shown, so it never appears as
        // an extra row.
        if (mTemplate != null)
        {
            mTemplate.SetActive(false);
        }
        mMenu = ObjectCommon.GetChild(window, "menu", true);
        mMenuName = ObjectCommon.GetChildComponent<ExUIRichLabel>(mMenu, "rl1");
        mMenuInfo = ObjectCommon.GetChildComponent<UILabel>(mMenu, "l1");
        mFeed = ObjectCommon.GetChildComponent<ExUIButton>(mMenu, "b1");
        if (mFeed != null)
        {
            mFeed.OnButtonClick = OnFeedClicked;
        }
        mHatch = ObjectCommon.GetChildComponent<ExUIButton>(mMenu, "b2");
        if (mHatch != null)
        {
            mHatch.OnButtonClick = OnHatchClicked;
        }
        // These handlers stay registered while the panel is hidden; OnRemove removes the same
        // four, so any handler added here needs its removal there too.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GESHOWPETMENU, OnShowPetMenu);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GECLOSEPETMENU, OnClosePetMenu);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GECHANGEPETHATCHMENU, OnPetHatched);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEMWSwallowPreview, OnSwallowPreview);
    }

    public override void OnShow()
    {
        ShowMenu(false);
        Fill();
    }

    public override void OnClose()
    {
        ShowMenu(false);
        ClearRows();
    }

    public override void OnRemove()
    {
        ClearRows();
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GESHOWPETMENU, OnShowPetMenu);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GECLOSEPETMENU, OnClosePetMenu);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GECHANGEPETHATCHMENU, OnPetHatched);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEMWSwallowPreview, OnSwallowPreview);
    }

    void Update()
    {
        // Time is summed from deltaTime, so redraws come about once a second at any frame rate; a
        // single 1.5 s frame still gives one redraw and resets the counter to 1.
        mRefresh -= Time.deltaTime;
        if (mRefresh > 0f)
        {
            return;
        }
        mRefresh = 1f;
        Fill();
        if (mMenu != null && mMenu.activeSelf)
        {
            FillMenu();
        }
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

    // The state of a pet: fighting, or the seconds its egg still needs.
    static string StateText(PetInfo pet)
    {
        if (pet.PetState == PetState.BornActive)
        {
            return StringManagerParser.instance().GetStaticStringVal("pet_fighting");
        }
        if (pet.PetState == PetState.Hatch)
        {
            // Time below zero shows as 0 and fractions round up: 2.1 s gives 3 and -0.5 s gives 0.
            // The count is the first argument of the localized pet_hatching format.
            return string.Format(StringManagerParser.instance().GetStaticStringVal("pet_hatching"), Mathf.CeilToInt(Mathf.Max(0f, pet.PetHatchTimeLeft)));
        }
        // Any other state, such as a resting born pet, leaves the label empty.
        return string.Empty;
    }

    void Fill()
    {
        if (mTemplate == null)
        {
            return;
        }
        PetHouseManager house = Singleton<PetHouseManager>.GetInstance();
        // Surplus rows are trimmed from the end. With 5 rows and 3 pets, rows 4 and 3 are
        // destroyed and rows 0 to 2 are reused for the pets now in those places.
        while (mRows.Count > house.mPetList.Count)
        {
            Object.Destroy(mRows[mRows.Count - 1]);
            mRows.RemoveAt(mRows.Count - 1);
        }
        for (int i = 0; i < house.mPetList.Count; i++)
        {
            // A row is cloned only when i reaches the row count. Going from 2 rows to 4 pets
            // clones rows 2 and 3 in order, so mRows stays indexed like mPetList.
            if (i == mRows.Count)
            {
                GameObject added = NGUITools.AddChild(mList, mTemplate);
                added.SetActive(true);
                mRows.Add(added);
            }
            PetInfo pet = house.mPetList[i];
            GameObject row = mRows[i];
            ExUIRichLabel name = ObjectCommon.GetChildComponent<ExUIRichLabel>(row, "rl1");
            if (name != null)
            {
                name.text = house.GetPetNameStr(house.GetPetSheet(pet.PetSheetId), pet);
            }
            UILabel state = ObjectCommon.GetChildComponent<UILabel>(row, "l1");
            if (state != null)
            {
                state.text = StateText(pet);
            }
        }
    }

    void ShowMenu(bool show)
    {
        if (mMenu != null)
        {
            mMenu.SetActive(show);
        }
    }

    void OnShowPetMenu(ClientEvent eve)
    {
        // A new tap drops any earlier preview, which may belong to another pet, until the next
        // GEMWSwallowPreview arrives.
        mPreview = false;
        ShowMenu(true);
        FillMenu();
    }

    void OnClosePetMenu(ClientEvent eve)
    {
        ShowMenu(false);
    }

    void OnPetHatched(ClientEvent eve)
    {
        ulong id = 0;
        // Parameter 0 carries the hatched pet's id; if the event has none, id stays 0. The list
        // always refreshes, but the menu refreshes only when it shows that pet.
        eve.GetParameter<ulong>(ref id, 0);
        Fill();
        if (mMenu != null && mMenu.activeSelf && id == Singleton<PetHouseManager>.GetInstance().PetId)
        {
            FillMenu();
        }
    }

    void OnSwallowPreview(ClientEvent eve)
    {
        mPreview = true;
        if (mMenu != null && mMenu.activeSelf)
        {
            FillMenu();
        }
    }

    // The tapped pet: its hatching time (hatch now), or, for a resting born pet, the swallow preview (feed).
    void FillMenu()
    {
        PetHouseManager house = Singleton<PetHouseManager>.GetInstance();
        PetInfo pet = house.GetPet(house.PetId);
        // The menu's pet may have left the house since the tap, for example after being fed, so
        // the menu closes instead of showing old data.
        if (pet == null)
        {
            ShowMenu(false);
            return;
        }
        if (mMenuName != null)
        {
            mMenuName.text = house.GetPetNameStr(house.GetPetSheet(pet.PetSheetId), pet);
        }
        // Feeding needs a resting born pet and an active magic weapon; an active id of 0 counts as
        // none, the same test OnFeedClicked makes.
        bool canFeed = pet.PetState == PetState.BornDeactive && Singleton<MagicWeaponManager>.GetInstance().GetActiveMagicWeaponId() != 0;
        if (mMenuInfo != null)
        {
            MagicWeaponManager manager = Singleton<MagicWeaponManager>.GetInstance();
            // With no preview, or for a pet that can not be fed, the info line shows the same
            // state text as the pet's list row.
            if (canFeed && mPreview)
            {
                mMenuInfo.text = string.Format(StringManagerParser.instance().GetStaticStringVal("pet_feed_preview"), manager.mLevelPreview, manager.mPreViewExp, manager.mPreViewMaxExp, manager.mPreViewMoneyNeed);
            }
            else
            {
                mMenuInfo.text = StateText(pet);
            }
        }
        if (mFeed != null)
        {
            mFeed.gameObject.SetActive(canFeed);
        }
        if (mHatch != null)
        {
            mHatch.gameObject.SetActive(pet.PetState == PetState.Hatch);
        }
    }

    void OnFeedClicked()
    {
        PetHouseManager house = Singleton<PetHouseManager>.GetInstance();
        ulong active = Singleton<MagicWeaponManager>.GetInstance().GetActiveMagicWeaponId();
        // The state is checked again at click time because up to a second may have passed since
        // FillMenu set the buttons.
        if (active == 0 || house.GetPetStateByPetId(house.PetId) != PetState.BornDeactive)
        {
            return;
        }
        // SendSwallow takes a six-entry food array; only entry 0 is set, to this pet, and the
        // other entries stay 0.
        ulong[] food = new ulong[6];
        food[0] = house.PetId;
        T3MsgHandle.MsgMagicWeapon.SendSwallow(active, food);
        ShowMenu(false);
    }

    void OnHatchClicked()
    {
        PetHouseManager house = Singleton<PetHouseManager>.GetInstance();
        if (house.GetPetStateByPetId(house.PetId) == PetState.Hatch)
        {
            T3MsgHandle.MsgMagicWeapon.SendKillHatchCDTime(house.PetId);
        }
    }
}
