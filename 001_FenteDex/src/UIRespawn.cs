/*
 * Runs the respawn dialog, which offers three choices indexed by TRespawnType: point respawn, paid
 * respawn and giving up the dungeon. Awake maps each type to its handler and binds the buttons
 * found at the per-index paths, along with the labels. It also subscribes to countdown and
 * respawned events. OnShow calls FlushUI, which enables or disables the buttons and fills in costs
 * from UserEntity.UserRespawnInfo. mPayButtonClicked records that a paid respawn was requested, so
 * OnUserRespawned can show a message. The flag is cleared by point respawn, by input elsewhere in
 * Update, and on close.
 */
using UnityEngine;

using FenteDex;
using Common;
using T3Sheets;

public class UIRespawn : GameUIPanelBase
{
    public UIRespawn()
    {
    }


    void BtnPointRespawnClicked()
    {
        if (user != null)
        {
            user.WantPointRespawn();
            // Clears the paid flag so the respawn that follows does not show the paid-respawn
            // message.
            mPayButtonClicked = false;
        }
    }

    void BtnPayRespawnClicked()
    {
        // Payment goes through VItemManager using the respawn info's money amount. The paid
        // respawn request and the flag are both set only inside the callback, so they happen only
        // if that callback is invoked.
        VItemManager.GetInstance().WantConsume(TConsumeFunction.Respawn,
            UserEntity.UserRespawnInfo.moneyCount, delegate()
            {
                if (user != null)
                {
                    user.WantPayRespawn();
                    mPayButtonClicked = true;
                }
            }, null, null);
    }

    void BtnGiveUpDungeonRespawn()
    {
        if (user != null)
        {
            user.GiveUpDungeonRespawn();
        }
    }

    void BtnCloseClicked()
    {
        CloseMe();
    }

    void CloseMe()
    {
        GameUIManager.instance.ShowWindow("PRI_Resurrection", false);
    }

    void FlushCountDown(ClientEvent eve)
    {
        // A zero pointRespawnInfo means point respawn is unavailable, so the countdown text is
        // blanked and the event value is ignored.
        if (UserEntity.UserRespawnInfo.pointRespawnInfo == 0)
        {
            if (mLabRespawnCountDown != null)
                mLabRespawnCountDown.text = string.Empty;
            return;
        }

        if (mLabRespawnCountDown != null
            && eve != null)
        {
            float curMillionTime = 0.0f;
            // The time from the event is formatted by CountDownManager and wrapped in
            // styCountDown's green style tag.
            eve.GetParameter(ref curMillionTime, 0);

            string fastTimeStr = string.Format(styCountDown,
                CountDownManager.GetInstance().GetSecondMinuteStr(curMillionTime));
            mLabRespawnCountDown.text = fastTimeStr;
        }
    }

    void OnUserRespawned(ClientEvent eve)
    {
        // Respawn events that arrive while this component is disabled are ignored, so the window
        // is not closed in that case.
        if (this.enabled == false)
        {
            return;
        }

        // The message appears only after a paid respawn, and the flag is reset so it shows once.
        if (mPayButtonClicked)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("I_NEVER_GIVE_UP");
            mPayButtonClicked = false;
        }
        CloseMe();
    }

    private void Awake()
    {
        // Builds the delegate table by type index. Any type without a case keeps a null entry, and
        // adding a null handler later has no effect.
        for (int i = 0; i < (int)TRespawnType.MaxRespawnTypes; ++i)
        {
            switch ((TRespawnType)i)
            {
                case TRespawnType.PayRespawn:
                    respawnDels[i] = this.BtnPayRespawnClicked;
                    break;
                case TRespawnType.PointRespawn:
                    respawnDels[i] = this.BtnPointRespawnClicked;
                    break;
                case TRespawnType.GiveUpDungeonRespawn:
                    respawnDels[i] = this.BtnGiveUpDungeonRespawn;
                    break;
                default:
                    break;
            }
        }

        // The allow and deny texts are looked up once here and reused by FlushUI.
        staticPRAllow = GalsaTix.StringManagerParser.instance().GetStaticStringVal("PRAllow");
        staticPRDeny = GalsaTix.StringManagerParser.instance().GetStaticStringVal("PRDeny");

        user = EntityManager.GetInstance().GetUserEntity();

        // If "Window" is missing, Awake returns before binding anything and before subscribing to
        // events, so no countdown or respawn handlers run.
        GameObject window = ObjectCommon.GetChild(this.gameObject, "Window");
        if (window == null)
        {
            return;
        }

        // btnClose is reused below as a scratch variable for the other child lookups.
        GameObject btnClose = ObjectCommon.GetChild(window, "lv1/b_quit");
        if (btnClose != null)
        {
            mBtnClose = btnClose.GetComponent<ExUIButton>();
            if (mBtnClose != null)
            {
                mBtnClose.OnButtonClick += this.BtnCloseClicked;
            }
        }

        for (int i = 0; i < (int)TRespawnType.MaxRespawnTypes; ++i)
        {
            // The length check keeps i inside btnRespawn. Both arrays are sized to
            // MaxRespawnTypes.
            if (btnRespawn != null && btnRespawn.Length > i)
            {
                // For example, i = 1 gives the path "lv1/respawn1/b_ok_1".
                btnClose = ObjectCommon.GetChild(window, string.Format("lv1/respawn{0}/b_ok_{0}", i));
                if (btnClose != null)
                {
                    btnRespawn[i] = btnClose.GetComponent<ExUIButton>();
                    if (btnRespawn[i] != null)
                    {
                        btnRespawn[i].OnButtonClick += respawnDels[i];
                    }
                }
            }
        }

        btnClose = ObjectCommon.GetChild(window, "lv1/respawn0/$r_res_auto");
        if (btnClose != null)
        {
            mLabRespawnCountDown = btnClose.GetComponent<ExUIRichLabel>();
        }

        btnClose = ObjectCommon.GetChild(window, "lv1/respawn0/$l1");
        if (btnClose != null)
        {
            mPRLabelInfo = btnClose.GetComponent<UILabel>();
        }

        btnClose = ObjectCommon.GetChild(window, "lv1/respawn1/number");
        if (btnClose != null)
        {
            mLabCost = btnClose.GetComponent<UILabel>();
        }

        btnClose = ObjectCommon.GetChild(window, "lv1/respawn1/it1/l3");
        if (btnClose != null)
        {
            mMoneyCost = btnClose.GetComponent<UILabel>();
        }

        mRemainTimes = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/respawn1/l1");

        mMoneyIcon = ObjectCommon.GetChild(window, "lv1/respawn1/it1/ss5");

        mLabTip = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "lv1/l1");
        if (mLabTip != null)
        {
            mLabTip.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("respawn_tip");
        }

        btnClose = ObjectCommon.GetChild(window, "lv1/respawn1/it1");
        if (btnClose != null)
        {
            // Adds a new UISheetItem to this child each time Awake runs, and FlushUI then fills it
            // from the cost sheet.
            mRespawnItem = btnClose.AddComponent<UISheetItem>();
        }

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERespawnCountDownChanged,
            this.FlushCountDown);

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUserRespawned,
            this.OnUserRespawned);
    }

    void Update()
    {
        // Any key press, or a touch that is not on the pay button, clears the flag. The respawned
        // message therefore only shows if paying was the last interaction.
        if (Input.anyKeyDown || Input.touchCount > 0)
        {
            if (UICamera.currentTouch != null && btnRespawn[(int)TRespawnType.PayRespawn] != null
                && UICamera.currentTouch.current != btnRespawn[(int)TRespawnType.PayRespawn].gameObject)
            {
                mPayButtonClicked = false;
            }
        }
    }

    void Reset()
    {

    }

    void FlushUI()
    {
        RespawnInfo ri = UserEntity.UserRespawnInfo;
        if (mLabRespawnCountDown != null)
        {
            mLabRespawnCountDown.text = string.Empty;
        }

        // Zero disables the point-respawn button and shows the deny text. Any other value enables
        // it and shows the allow text.
        if (ri.pointRespawnInfo == 0)
        {
            if (btnRespawn[(int)TRespawnType.PointRespawn] != null)
                btnRespawn[(int)TRespawnType.PointRespawn].disable = true;
            if (mPRLabelInfo != null)
                mPRLabelInfo.text = staticPRDeny;
        }
        else
        {
            if (btnRespawn[(int)TRespawnType.PointRespawn] != null)
                btnRespawn[(int)TRespawnType.PointRespawn].disable = false;
            if (mPRLabelInfo != null)
                mPRLabelInfo.text = staticPRAllow;
        }

        ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(ri.costSheetID);
        if (sheet != null && mRespawnItem != null)
        {
            mRespawnItem.ResetItemInfo(sheet);
        }

        // For example, totalTime 3 and payedTime 1 give 2 remaining payments. Paid respawn is
        // enabled only when both this count and costCount are positive.
        int leftTimes = ri.totalTime - ri.payedTime;
        if (ri.costCount > 0 && leftTimes > 0)
        {
            if (btnRespawn[(int)TRespawnType.PayRespawn] != null)
                btnRespawn[(int)TRespawnType.PayRespawn].disable = false;

            if (mRemainTimes != null)
            {
                mRemainTimes.text = leftTimes.ToString();
            }

            // For example, holding 1 item with costCount 2 shows "1/2" in red and reveals the
            // money icon and price. Holding 2 shows "2/2" in green and hides the money parts.
            uint itemNum = InventoriesManager.instance.GetItemCountBySheet(sheet);
            if (mLabCost != null)
            {
                mLabCost.text = string.Format("{0}/{1}", itemNum, ri.costCount);
            }

            if (itemNum >= ri.costCount)
            {
                mLabCost.color = Color.green;

                if (mMoneyIcon != null)
                {
                    mMoneyIcon.SetActive(false);
                }

                if (mMoneyCost != null)
                {
                    mMoneyCost.gameObject.SetActive(false);
                }
            }
            else
            {
                mLabCost.color = Color.red;

                if (mMoneyIcon != null)
                {
                    mMoneyIcon.SetActive(true);
                }

                if (mMoneyCost != null)
                {
                    mMoneyCost.gameObject.SetActive(true);
                    mMoneyCost.text = ri.moneyCount.ToString();
                }
            }
        }
        else
        {
            // The remaining count is still shown here and can be zero or negative. For example, 3
            // - 3 displays "0".
            if (btnRespawn[(int)TRespawnType.PayRespawn] != null)
                btnRespawn[(int)TRespawnType.PayRespawn].disable = true;

            if (mLabCost != null)
            {
                mLabCost.text = string.Empty;
            }

            if (mRemainTimes != null)
            {
                mRemainTimes.text = leftTimes.ToString();
            }
        }
    }

    public override void OnRemove()
    {
        // Resets the cached texts, references and flag, then removes the two event handlers that
        // Awake added.
        staticPRAllow = string.Empty;
        staticPRDeny = string.Empty;

        mBtnClose = null;
        mPRLabelInfo = null;
        mLabCost = null;
        mMoneyCost = null;
        mRemainTimes = null;
        mMoneyIcon = null;
        mLabRespawnCountDown = null;
        mRespawnItem = null;

        btnRespawn = null;
        respawnDels = null;
        user = null;
        mPayButtonClicked = false;
        
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERespawnCountDownChanged,
            this.FlushCountDown);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUserRespawned,
            this.OnUserRespawned);
    }

    public override void OnShow()
    {
        // Fetches the user again in case Awake found none.
        if (user == null)
            user = EntityManager.GetInstance().GetUserEntity();

        FlushUI();
    }

    public override void OnClose()
    {
        // Resets the flag so a later respawn does not show the paid-respawn message.
        mPayButtonClicked = false;
    }

    public override void OnImpulsePanelMsg(string msg)
    {

    }

    private ExUIButton mBtnClose;
    private UILabel mPRLabelInfo;
    private UILabel mLabCost;
    private UILabel mMoneyCost;
    private UILabel mRemainTimes;
    private GameObject mMoneyIcon;
    private ExUIRichLabel mLabTip;
    private ExUIRichLabel mLabRespawnCountDown;
    private UISheetItem mRespawnItem;

    private string staticPRAllow = string.Empty;
    private string staticPRDeny = string.Empty;

    /// <summary>
    /// Both arrays are indexed by casting TRespawnType to int.
    /// </summary>
    private ExUIButton[] btnRespawn = new ExUIButton[(int)TRespawnType.MaxRespawnTypes];
    private TmUiEvent[] respawnDels = new TmUiEvent[(int)TRespawnType.MaxRespawnTypes];

    private UserEntity user = null;
    private bool mPayButtonClicked = false;
    /// <summary>
    /// Wraps the countdown text in a green style tag for ExUIRichLabel.
    /// </summary>
    const string styCountDown = "<S=TextGreen>{0}</S>";

}
