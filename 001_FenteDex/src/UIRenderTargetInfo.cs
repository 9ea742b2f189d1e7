/*
 * Target information window (PTI_TargetInfo): the name and the HP bar of the target that GEUIChangeRenderTarget names
 * (parameters: its slot, its short name), kept in step with the target's bars while the window shows.
 */
using UnityEngine;
using FenteDex;
using Common;

public class UIRenderTargetInfo : GameUIPanelBase
{
    private UILabel mNameLabel;
    private ExUIProgressBar mHpBar;
    /// <summary>
    /// -1 means no target; GetEntity(-1) is looked up and UpdateHp then returns early unless it
    /// yields a CharacterEntity.
    /// </summary>
    private int mSlot = -1;
    /// <summary>
    /// Last HP and max drawn; -1 never matches real bars, so it forces the next UpdateHp to redraw.
    /// </summary>
    private int mShownHp = -1;
    private int mShownMaxHp = -1;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        mNameLabel = ObjectCommon.GetChildComponent<UILabel>(window, "l1");
        mHpBar = ObjectCommon.GetChildComponent<ExUIProgressBar>(window, "pb1");
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIChangeRenderTarget, OnChangeRenderTarget);
        // the first selection's event came while the window loaded: it shows the user's selection
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        EntityCL target = user != null ? Singleton<EntityManager>.GetInstance().GetEntity(user.Selection) : null;
        if (target != null && mNameLabel != null)
        {
            mSlot = user.Selection;
            mNameLabel.text = target.GetShortName();
        }
    }

    private void OnChangeRenderTarget(ClientEvent eve)
    {
        int slot = -1;
        string name = string.Empty;
        eve.GetParameter(ref slot, 0);
        eve.GetParameter(ref name, 1);
        mSlot = slot;
        // Clearing the cache makes the new target's bar redraw even if its HP equals the previous
        // target's.
        mShownHp = mShownMaxHp = -1;
        if (mNameLabel != null)
        {
            mNameLabel.text = name;
        }
        UpdateHp();
    }

    void Update()
    {
        UpdateHp();
    }

    private void UpdateHp()
    {
        // Runs every frame from Update. A slot that is not a CharacterEntity leaves the bar as
        // last drawn.
        CharacterEntity target = Singleton<EntityManager>.GetInstance().GetEntity(mSlot) as CharacterEntity;
        if (target == null || mHpBar == null)
        {
            return;
        }
        EntityBars bars = target.GetBars();
        if (bars.mHP == mShownHp && bars.mMaxHP == mShownMaxHp)
        {
            return;
        }
        mShownHp = bars.mHP;
        mShownMaxHp = bars.mMaxHP;
        if (mHpBar.centerLabel != null)
        {
            // Example: mHP 30 and mMaxHP 120 give the label "30/120" and slider 0.25. mHP -5 gives
            // "0/120" and a slider clamped to 0. mMaxHP 0 gives slider 0 and avoids dividing by
            // zero.
            mHpBar.centerLabel.text = string.Format("{0}/{1}", Mathf.Max(0, bars.mHP), bars.mMaxHP);
        }
        mHpBar.sliderValue = bars.mMaxHP > 0 ? Mathf.Clamp01((float)bars.mHP / bars.mMaxHP) : 0f;
    }

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // The handler is removed here, not in OnDestroy. The nulled bar makes later UpdateHp calls
        // return early.
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIChangeRenderTarget, OnChangeRenderTarget);
        mNameLabel = null;
        mHpBar = null;
        mSlot = -1;
    }
}
