/*
 * Drives a three-slot medicine shortcut bar in which the it5, it6 and it7 children are tied to
 * shortcut positions 6, 7 and 8 and to the Six, Seven and Eight hot keys. Awake finds the child
 * widgets, attaches a drag-locked ShorttcutButton to each slot, hides the effects and forbid
 * markers, and subscribes five client-event handlers that OnRemove later unsubscribes.
 * RefreshWindow shows the window and rebinds the buttons while a dungeon is playing, and clears
 * them and hides the window otherwise. Count events show the quick-buy and price widgets when a
 * count drops to zero, and low-HP/MP events start or stop scale tweens, with the combined slot
 * pulsing while either flag is set.
 */
using UnityEngine;

using Common;
using FenteDex;

public class UIMedicinePanel : GameUIPanelBase
{
    /// <summary>
    /// Static, so these low-stat flags are shared by every instance of the panel;
    /// OnUserHpOrMpTooLow writes one at a time and reads both to drive the combined slot.
    /// </summary>
    public static bool mHpFlash = false;
    public static bool mMpFlash = false;

    private GameObject mWindow = null;

    private UILabel mHpNumLbl = null;
    private UILabel mMpNumLbl = null;
    private UILabel mHpMpNumLbl = null;

    private UISlicedSprite mHpSprite = null;
    private UISlicedSprite mMpSprite = null;
    private UISlicedSprite mHpMpSprite = null;

    private UISlicedSprite mHpForbid = null; //禁止使用状态的物品格
    private UISlicedSprite mMpForbid = null; //禁止使用状态的物品格
    private GameObject mHpMpForbid = null; //禁止使用状态的物品格

    private GameObject mHpLowEffect = null;
    private UILabel mHpPriceLabel = null;
    private GameObject mQuickHpBuyObj = null;
    private GameObject mMpLowEffect = null;
    private GameObject mMpPrice = null;
    private GameObject mQuickMpBuyObj = null;
    private GameObject mHpMpLowEffect = null;
    private GameObject mHpMpPrice = null;
    private GameObject mQuickHpMpBuyObj = null;
    private TweenScale mHpTweenScale = null;
    private TweenScale mMpTweenScale = null;
    private TweenScale mHpMpTweenScale = null;

    /// <summary>
    /// Index 0 is the HP slot (position 6, key Six), 1 the MP slot (position 7, key Seven), 2 the
    /// combined slot (position 8, key Eight); an entry stays null when its child object is missing,
    /// so every use checks for null.
    /// </summary>
    private ShorttcutButton[] mShortcutButtons = new ShorttcutButton[3];

    void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        GameObject obj;
        obj = ObjectCommon.GetChild(mWindow, "it5");
        if (obj != null)
        {
            // Stored by index so RefreshWindow, OnUseKeyBoard and the dungeon-exit clearing can
            // reach this slot's button.
            ShorttcutButton stcb = obj.AddComponent<ShorttcutButton>();
            stcb.SetDragLock(true);
            mShortcutButtons[0] = stcb;

            mHpNumLbl = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");

            mHpSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss3");
            // The tween sits on the same ss3 child as the sprite and is disabled here so the icon
            // stays still until a low-HP event enables it.
            mHpTweenScale = ObjectCommon.GetChildComponent<TweenScale>(obj, "ss3");
            if (null != mHpTweenScale)
                mHpTweenScale.enabled = false;

            if (null == mHpNumLbl)
            {
                Common.DebugLog.Log("hp num control miss!");
            }

            mHpLowEffect = ObjectCommon.GetChild(obj, "effect");
            if (mHpLowEffect != null)
                mHpLowEffect.SetActive(false);

            mQuickHpBuyObj = ObjectCommon.GetChild(obj, "ss5");

            mHpForbid = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "jinzhi");
            if (null == mHpForbid)
                ShowHintCommon.Warning("mHpForbid is null");
            else
                mHpForbid.gameObject.SetActive(false);

            // The whole HP slot starts inactive; the it7 block below leaves its slot in whatever
            // active state it already had.
            obj.SetActive(false);
        }

        obj = ObjectCommon.GetChild(mWindow, "it6");
        if (obj != null)
        {
            ShorttcutButton stcb = obj.AddComponent<ShorttcutButton>();
            stcb.SetDragLock(true);
            mShortcutButtons[1] = stcb;

            mMpNumLbl = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");

            mMpSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss3");
            mMpTweenScale = ObjectCommon.GetChildComponent<TweenScale>(obj, "ss3");
            if (null != mMpTweenScale)
                mMpTweenScale.enabled = false;

            if (null == mMpNumLbl)
            {
                DebugLog.Log("mp num control miss!");
            }

            mMpLowEffect = ObjectCommon.GetChild(obj, "effect");
            if (mMpLowEffect != null)
                mMpLowEffect.SetActive(false);

            mMpPrice = ObjectCommon.GetChild(obj, "l2");
            mQuickMpBuyObj = ObjectCommon.GetChild(obj, "ss5");

            mMpForbid = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "jinzhi");
            if (null == mMpForbid)
                ShowHintCommon.Warning("mMpForbid is null");
            else
                mMpForbid.gameObject.SetActive(false);

            obj.SetActive(false);
        }

        obj = ObjectCommon.GetChild(mWindow, "it7");
        if (obj != null)
        {
            ShorttcutButton stcb = obj.AddComponent<ShorttcutButton>();
            stcb.SetDragLock(true);
            mShortcutButtons[2] = stcb;

            mHpMpNumLbl = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");

            mHpMpSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss3");
            mHpMpTweenScale = ObjectCommon.GetChildComponent<TweenScale>(obj, "ss3");
            if (null != mHpMpTweenScale)
                mHpMpTweenScale.enabled = false;

            if (null == mHpMpNumLbl)
            {
                DebugLog.Log("mp num control miss!");
            }

            mHpMpLowEffect = ObjectCommon.GetChild(obj, "effect");
            if (mHpMpLowEffect != null)
                mHpMpLowEffect.SetActive(false);

            // This price label is read from the combined slot's l2 child, not from it5, so OnShow
            // and OnRecoverMedicinePriceChanged write the recover-medicine price into the it7
            // slot.
            mHpPriceLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l2");

            mHpMpPrice = ObjectCommon.GetChild(obj, "l2");
            mQuickHpMpBuyObj = ObjectCommon.GetChild(obj, "ss5");

            // Unlike the HP and MP markers, this forbid marker is kept as a GameObject and toggled
            // through ObjectCommon.SetObjActive; RefreshWindow turns it on in PvP dungeons.
            mHpMpForbid = ObjectCommon.GetChild(obj, "jinzhi");
            if (null != mHpMpForbid)
            {
                ObjectCommon.SetObjActive(mHpMpForbid, false);
            }
        }

        // Each handler added here has a matching RemoveProcessFunction call in OnRemove; adding a
        // subscription without its removal leaves the manager holding a handler for a removed
        // panel.
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUseHotKeyBoard, OnUseKeyBoard);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEShortCutNumChanged, OnNumChanged);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUserHpOrMpTooLow, OnUserHpOrMpTooLow);
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GERecoverMedicinePriceChanged, OnRecoverMedicinePriceChanged);
    }

    public override void OnClose()
    {
    }

    public override void OnShow()
    {
        // Runs first so the window visibility and button bindings are settled before the counts
        // and buy widgets are written.
        RefreshWindow();

        if (null != mHpNumLbl)
        {
            mHpNumLbl.text = ShortcutManager.Instance.mHpNum.ToString();
            // The price and quick-buy widgets appear only for an empty stack: mHpNum 0 activates
            // both, while mHpNum 3 hides both.
            if (mHpPriceLabel != null && mQuickHpBuyObj != null)
            {
                bool numIsZero = (ShortcutManager.Instance.mHpNum == 0);
                mHpPriceLabel.gameObject.SetActive(numIsZero);
                mQuickHpBuyObj.SetActive(numIsZero);
            }
        }

        if (null != mMpNumLbl)
        {
            mMpNumLbl.text = ShortcutManager.Instance.mMpNum.ToString();
            if (mMpPrice != null && mQuickMpBuyObj != null)
            {
                bool numIsZero = (ShortcutManager.Instance.mMpNum == 0);
                mMpPrice.SetActive(numIsZero);
                mQuickMpBuyObj.SetActive(numIsZero);
            }
        }

        // Runs after the HP block, so if mHpPriceLabel and mHpMpPrice resolve to the same l2 child
        // of it7, the combined count decides its final state: mHpNum 0 with mHpMpNum 2 leaves it
        // hidden.
        if (null != mHpMpNumLbl)
        {
            mHpMpNumLbl.text = ShortcutManager.Instance.mHpMpNum.ToString();
            if (mHpMpPrice != null && mQuickHpMpBuyObj != null)
            {
                bool numIsZero = (ShortcutManager.Instance.mHpMpNum == 0);
                mHpMpPrice.SetActive(numIsZero);
                mQuickHpMpBuyObj.SetActive(numIsZero);
            }
        }

        // Without a user entity the price label keeps its previous text.
        UserEntity user = EntityManager.Instance.GetUserEntity();
        if (user != null && mHpPriceLabel != null)
        {
            mHpPriceLabel.text = user.GetRecoverMedicinePrice().ToString();
        }
    }

    public override void OnRemove()
    {
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUseHotKeyBoard, OnUseKeyBoard);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEShortCutNumChanged, OnNumChanged);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GEUserHpOrMpTooLow, OnUserHpOrMpTooLow);
        ClientEventManager.Instance.RemoveProcessFunction(GameEventID.GERecoverMedicinePriceChanged, OnRecoverMedicinePriceChanged);
    }

    /// <summary>
    /// Only the no-dungeon branch and the HideShortCut flag decide the final window state; when a
    /// dungeon is playing but has no sheet, the method returns before touching the window or
    /// buttons, which keep their earlier state.
    /// </summary>
    private void RefreshWindow()
    {
        bool play = DungeonManager.Instance.DungeonPlaying();

        if (mWindow != null)
        {
            if (play)
            {
                T3Sheets.DungeonSheet dungeonSheet = DungeonManager.Instance.GetCurrentDungeonSheet();
                if (null == dungeonSheet)
                    return;

                if (mShortcutButtons.Length >= 3)
                {
                    // Rebinds each slot to the shortcut at its fixed position, so the buttons
                    // follow any change in the stored shortcuts each time a dungeon starts or
                    // changes.
                    if (mShortcutButtons[0] != null)
                        mShortcutButtons[0].Reset(ShortcutManager.Instance.GetShotcut(6));

                    if (mShortcutButtons[1] != null)
                        mShortcutButtons[1].Reset(ShortcutManager.Instance.GetShotcut(7));

                    if (mShortcutButtons[2] != null)
                        mShortcutButtons[2].Reset(ShortcutManager.Instance.GetShotcut(8));
                }

                // On map 257 only this block is skipped, i.e. the PvP forbid toggle; the window is
                // still made active below unless the dungeon sheet hides shortcuts.
                if (GameClient.Instance.MapID != 257)
                {
                    mWindow.SetActive(true);

                    bool pvp = DungeonManager.Instance.GetPvP();
                    // Only the combined slot's marker follows the PvP state; the HP and MP forbid
                    // markers are not changed here.
                    if (!pvp)
                    {
                        ObjectCommon.SetObjActive(mHpMpForbid, false);
                    }
                    else
                    {
                        ObjectCommon.SetObjActive(mHpMpForbid, true);
                    }
                }

                // Evaluated after the activation above, so a sheet with HideShortCut hides the
                // window even on maps where it was just shown.
                if (dungeonSheet.HideShortCut)
                {
                    if (mWindow != null)
                        mWindow.SetActive(false);

                    return;
                }
                else
                {
                    if (mWindow != null)
                        mWindow.SetActive(true);

                    return;
                }
            }
            else
            {
                // Outside a dungeon the slots drop their items before the window is hidden, so the
                // next RefreshWindow inside a dungeon rebinds them from the shortcut manager.
                if (mShortcutButtons.Length >= 3)
                {
                    if (mShortcutButtons[0] != null)
                        mShortcutButtons[0].ClearItem();


                    if (mShortcutButtons[1] != null)
                        mShortcutButtons[1].ClearItem();

                    if (mShortcutButtons[2] != null)
                        mShortcutButtons[2].ClearItem();
                }

                mWindow.SetActive(false);
            }
        }
    }

    void OnDungeonRunChanged(ClientEvent eve)
    {
        RefreshWindow();
        return;
    }

    void OnUserHpOrMpTooLow(ClientEvent eve)
    {
        if (eve == null)
        {
            return;
        }

        // Defaults are used when a parameter is absent: with the type left at NB_SocresType
        // neither branch below runs, but the combined-slot logic still re-evaluates the existing
        // flags.
        bool hptoolow = false;
        ScoresType scortype = ScoresType.NB_SocresType;
        eve.GetParameter<bool>(ref hptoolow, 0);
        eve.GetParameter<ScoresType>(ref scortype, 1);

        if (scortype == ScoresType.HP)
        {
            mHpFlash = hptoolow;

            if (hptoolow)
            {
                if (mHpTweenScale != null)
                {
                    // Reset before enabling restarts the tween from its beginning instead of
                    // resuming mid-cycle.
                    mHpTweenScale.Reset();

                    mHpTweenScale.enabled = true;
                }
            }
            else
            {
                if (null != mHpTweenScale)
                    mHpTweenScale.enabled = false;
            }
        }
        else if (scortype == ScoresType.MP)
        {
            mMpFlash = hptoolow;

            if (hptoolow)
            {
                if (mMpTweenScale != null)
                {
                    mMpTweenScale.Reset();

                    mMpTweenScale.enabled = true;
                }
            }
            else
            {
                if (null != mMpTweenScale)
                    mMpTweenScale.enabled = false;
            }
        }

        // The combined slot pulses while either stat is low: HP low with MP fine enables it, and
        // it stops only after both flags have been cleared.
        if (mMpFlash || mHpFlash)
        {
            if (mHpMpTweenScale != null)
            {
                mHpMpTweenScale.Reset();

                mHpMpTweenScale.enabled = true;
            }
        }
        else
        {
            if (null != mHpMpTweenScale)
                mHpMpTweenScale.enabled = false;
        }

        // True unless both flags are set, so the combined label and sprite are reactivated when at
        // least one stat is not low; with both low they keep whatever state they had.
        if (!mHpFlash || !mMpFlash)
        {
            if (mHpMpNumLbl != null)
                mHpMpNumLbl.gameObject.SetActive(true);

            if (mHpMpSprite != null)
                mHpMpSprite.gameObject.SetActive(true);
        }

        // Nothing in this handler deactivates these objects; it only restores them when the
        // matching flag is clear.
        if (!mHpFlash)
        {
            if (mHpNumLbl != null)
                mHpNumLbl.gameObject.SetActive(true);

            if (mHpSprite != null)
                mHpSprite.gameObject.SetActive(true);
        }

        if (!mMpFlash)
        {
            if (mMpNumLbl != null)
                mMpNumLbl.gameObject.SetActive(true);

            if (mMpSprite != null)
                mMpSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Updates only the label taken from the combined slot's l2 child; the price text is otherwise
    /// set just in OnShow.
    /// </summary>
    void OnRecoverMedicinePriceChanged(ClientEvent eve)
    {
        UserEntity user = EntityManager.Instance.GetUserEntity();
        if (user != null && mHpPriceLabel != null)
        {
            mHpPriceLabel.text = user.GetRecoverMedicinePrice().ToString();
        }
    }

    void OnUseKeyBoard(ClientEvent eve)
    {
        // Stays Undefine when the event carries no key, so no slot is triggered.
        ECustomEvent key = ECustomEvent.Undefine;
        eve.GetParameter<ECustomEvent>(ref key, 0);

        if (key == ECustomEvent.Six)
        {
            if (mShortcutButtons[0] != null)
                mShortcutButtons[0].OnSpring();
        }
        else if (key == ECustomEvent.Seven)
        {
            if (mShortcutButtons[1] != null)
                mShortcutButtons[1].OnSpring();
        }
        else if (key == ECustomEvent.Eight)
        {
            if (mShortcutButtons[2] != null)
                mShortcutButtons[2].OnSpring();
        }
    }

    void OnNumChanged(ClientEvent eve)
    {
        // Parameter 0 is the shortcut position and 1 the new count; positions other than 6, 7 and
        // 8 are ignored.
        short position = 0;
        short itemNum = 0;
        eve.GetParameter<short>(ref position, 0);
        eve.GetParameter<short>(ref itemNum, 1);

        // For the HP slot only the quick-buy object follows the zero count; its price visibility
        // is set only in OnShow.
        if (position == 6 && mHpNumLbl != null)
        {
            mHpNumLbl.text = itemNum.ToString();
            if (null != mQuickHpBuyObj)
                mQuickHpBuyObj.SetActive(itemNum == 0);
        }
        else if (position == 7 && mMpNumLbl != null)
        {
            mMpNumLbl.text = itemNum.ToString();
            if (null != mQuickMpBuyObj)
                mQuickMpBuyObj.SetActive(itemNum == 0);
            // A count of 0 shows the MP price and quick-buy widgets, and any positive count hides
            // both.
            if (null != mMpPrice)
                mMpPrice.SetActive(itemNum == 0);
        }
        else if (position == 8 && mHpMpNumLbl != null)
        {
            if(mHpMpNumLbl!=null)
                mHpMpNumLbl.text = itemNum.ToString();
        
            if (null != mQuickHpMpBuyObj)
                mQuickHpMpBuyObj.SetActive(itemNum == 0);
            if (null != mHpMpPrice)
                mHpMpPrice.SetActive(itemNum == 0);
        }
    }
}
