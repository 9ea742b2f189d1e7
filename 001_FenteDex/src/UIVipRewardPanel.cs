/*
 * Shows the player's VIP status and a scrolling list of per-level VIP reward rows. Awake builds
 * one row per VIP level by cloning a hidden template under the grid and wraps each row in a
 * VipRewardItem. It also subscribes to VIP experience and level change events, which OnRemove
 * unsubscribes. OnShow fills the header (name, level, head icon, experience bar) from the user
 * entity and binds each allowed row to its VIP mission. A bound row redraws itself through the
 * mission's delegate, so mission state changes reach the row without the panel polling.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

class UIVipRewardPanel : GameUIPanelBase
{
    private SimpleIcon mHeadIcon;

    private UILabel mVipNameLabel;
    private UILabel mVipLevelLabel;

    private UILabel mVipExpValueLabel;
    private ExUIRichLabel mVipRechargeLabel;
    private ExUIProgressBar mVipExpBar;

    GameObject mPrefabObj;

    List<VipRewardItem> mVipRewardItemList;

    private UICenterOnChildEx mUICenterOnChild;

    /// <summary>
    /// Wraps one cloned reward row. InitItem must run with a non-null row before SetMission,
    /// because Flush writes through the reward slots that InitItem creates.
    /// </summary>
    class VipRewardItem
    {
        StringBuilder mStrBuilder = new StringBuilder();

        /// <summary>
        /// There is one slot per reward a mission can carry; each entry stays null until InitItem
        /// fills it.
        /// </summary>
        UISimpleReward[] mSimpleRewards = new UISimpleReward[MissionManager.REWARD_COUNT];

        ExUIButton mStateButton;
        ExUIButton mChargeBtn;

        GameObject mParentObj;
        ExUIRichLabel mDescriptionLabel;
        UILabel mVipLevelLabel;

        GameObject mDoneObj;

        MissionBase mVipMission;

        public MissionBase GetMission()
        {
            return mVipMission;
        }

        /// <summary>
        /// The mission must not be null, as its delegate is set before any check. Replacing the
        /// delegate makes the row redraw whenever the mission invokes it, and the direct Flush call
        /// draws the current state at once.
        /// </summary>
        public void SetMission(MissionBase mission)
        {
            mVipMission = mission;
            mVipMission.mDelegate = Flush;
            Flush();
        }

        private void Flush()
        {
            if (mVipMission == null)
            {
                return;
            }

            // The done marker and the state button are exclusive. Committed shows the marker and
            // hides the button, CannotCommit shows a disabled button, and any other state shows an
            // enabled one.
            Common.TMissionState state = mVipMission.GetState();

            if (mDoneObj != null)
            {
                mDoneObj.SetActive(state == Common.TMissionState.Commited);
            }

            if (mStateButton != null)
            {
                mStateButton.gameObject.SetActive(state != Common.TMissionState.Commited);
                mStateButton.disable = (state == Common.TMissionState.CannotCommit);
            }

            // Each reward index from 0 to REWARD_COUNT - 1 is looked up in the item sheet and
            // drawn with its quantity.
            for (byte i = 0; i < mSimpleRewards.Length; ++i)
            {
                uint itemId = mVipMission.GetRewardItemSheetId(i);
                T3Sheets.ItemSheet item = SheetManager.GetInstance().GetItemSheet(itemId);

                uint quantity = mVipMission.GetRewardQuantity(i);

                mSimpleRewards[i].Flush(item, quantity);
            }
        }

        public void InitItem(GameObject parentObj)
        {
            if (parentObj == null)
            {
                return;
            }

            mParentObj = parentObj;
            mDescriptionLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(parentObj, "rl1");
            mVipLevelLabel = ObjectCommon.GetChildComponent<UILabel>(parentObj, "$l1");
            for (byte i = 0; i < mSimpleRewards.Length; ++i)
            {
                // The builder is reused, so it is cleared on each turn; slot names are 1-based,
                // for example i = 0 gives "item/o_ic_1".
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat(@"item/o_ic_{0}", i + 1);
                GameObject rewardObj = ObjectCommon.GetChild(parentObj, mStrBuilder.ToString(), true);
                // A UISimpleReward is created even when the child is not found, so every slot is
                // non-null after this loop.
                mSimpleRewards[i] = new UISimpleReward(rewardObj);
            }

            mStateButton = ObjectCommon.GetChildComponent<ExUIButton>(parentObj, "item/b_ok");
            if (mStateButton != null)
            {
                mStateButton.OnButtonClick = OnButtonClicked;
            }

            mDoneObj = ObjectCommon.GetChild(parentObj, "s1", true);
            mChargeBtn = ObjectCommon.GetChildComponent<ExUIButton>(parentObj, "rechange");
            if (null != mChargeBtn)
            {
                mChargeBtn.OnButtonClick = OnClickCharge;
            }
        }

        public void SetDescLabelText(string str,int vipLvl)
        {
            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.text = str;
            }
            if (mVipLevelLabel != null)
            {
                // For example, vipLvl 3 shows "VIP3".
                mVipLevelLabel.text = "VIP" + vipLvl.ToString();
            }
        }

        void OnButtonClicked()
        {
            if (mVipMission != null)
            {
                // Only a commit request is sent here; the row itself stays as it is until Flush
                // runs again.
                T3MsgHandle.MsgMission.SendCommitVipMission(mVipMission.GetMissionId());
            }
        }

        void OnClickCharge()
        {
            FenteDex.Singleton<ChargeManager>.GetInstance().Go2Charge();
            // After starting the charge flow, it makes the same ShowWindow call as the panel's
            // close button.
            GameUIManager.instance.ShowWindow("PVP_Vip", false, null);
        }

        public GameObject GetParentObj()
        {
            return mParentObj;
        }
    }

    void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_1);

        GameObject root = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);

        ExUIButton closeBtn = ObjectCommon.GetChildComponent<ExUIButton>(root, "lv1/b_quit");
        if (closeBtn != null)
        {
            closeBtn.OnButtonClick = OnCloseBtnClick;
        }

        mVipNameLabel = ObjectCommon.GetChildComponent<UILabel>(root, "lv2/l2");
        mVipLevelLabel = ObjectCommon.GetChildComponent<UILabel>(root, "lv2/l1");
        mVipExpBar = ObjectCommon.GetChildComponent<ExUIProgressBar>(root, "lv2/pb2");
        mVipExpValueLabel = ObjectCommon.GetChildComponent<UILabel>(root, "lv2/pb2/l1");

        mVipRechargeLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(root, "lv2/rl1");

        mHeadIcon = ObjectCommon.AddChildComponent<SimpleIcon>(root, "lv2/head");
        if (mHeadIcon != null)
        {
            mHeadIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(root, "lv2/head");
        }

        mUICenterOnChild = ObjectCommon.GetChildComponent<UICenterOnChildEx>(root, "growup/lv1/sv/ExUIGrid");
        GameObject gridObj = ObjectCommon.GetChild(root, "growup/lv1/sv/ExUIGrid", true);
        // The template row is hidden so that only its clones appear in the grid.
        mPrefabObj = ObjectCommon.GetChild(root, "growup/lv1/sv/ExUIGrid/vip", true);
        if (mPrefabObj != null)
        {
            mPrefabObj.SetActive(false);
        }

        string[] descArray = FenteDex.Singleton<VipManager>.GetInstance().GetDescriptionArray();
        int max = FenteDex.Singleton<VipManager>.GetInstance().GetVipMaxLevel();
        // Row i serves VIP level i + 1; a level without a description entry keeps the template's
        // text.
        mVipRewardItemList = new List<VipRewardItem>(max);
        for (int i = 0; i < max; ++i)
        {
            // NGUITools.AddChild clones the hidden template under the grid, so each clone is
            // switched on explicitly.
            GameObject obj = NGUITools.AddChild(gridObj, mPrefabObj);
            if (obj != null)
            {
                obj.SetActive(true);
                VipRewardItem item = new VipRewardItem();
                item.InitItem(obj);
                if (i < descArray.Length)
                {
                    item.SetDescLabelText(descArray[i],i+1);
                }
                mVipRewardItemList.Add(item);
            }
        }
        // Paging is set up after all rows exist, and then the grid lays them out.
        if (mUICenterOnChild != null)
            mUICenterOnChild.SetPage();

        ExUIGrid grid = ObjectCommon.GetChildComponent<ExUIGrid>(root, "growup/lv1/sv/ExUIGrid");
        if (grid != null)
        {
            grid.Reposition();
        }

        // These handlers stay registered from Awake until OnRemove.
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEVipExpChanged, OnVipExpChanged);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEVipLevelChanged, OnVipLevelChanged);
    }

    public override void OnShow()
    {
        FenteDex.UserEntity userEntity = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
        if (userEntity != null)
        {
            SetVipExpValue();

            if (mVipNameLabel != null)
            {
                mVipNameLabel.text = userEntity.GetShortName();
            }
            if (mVipLevelLabel != null)
            {
                mVipLevelLabel.text = userEntity.GetVipLevelValue().ToString();
            }
            if (mHeadIcon != null)
            {
                string iconName = string.Empty;
                string atlasName = string.Empty;
                FenteDex.Singleton<PlayerHeadIconConf>.GetInstance().GetIcon(userEntity.mPlayerRole, userEntity.mPlayerSex, out iconName, out atlasName);
                mHeadIcon.SetIcon(iconName, atlasName);
            }
        }
        if (mVipRewardItemList != null)
        {
            // Rows are bound only up to the list size and at most the first 20. A row for which
            // CanAddItem is false keeps whatever mission it had before.
            for (int i = 0,imax = mVipRewardItemList.Count; i < imax && i < 20; ++i)
            {
                if (!VipMissionManager.GetInstance().CanAddItem((byte)i))
                {
                    continue;
                }
                VipRewardItem item = mVipRewardItemList[i];
                if (item != null)
                    item.SetMission(VipMissionManager.GetInstance().GetMissionByIndex(i));
            }
        }
    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        // After this the list is null, so a later OnShow skips the rows entirely.
        mVipRewardItemList.Clear();
        mVipRewardItemList = null;
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEVipExpChanged, OnVipExpChanged);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEVipLevelChanged, OnVipLevelChanged);
    }

    protected void OnCloseBtnClick()
    {
        GameUIManager.instance.ShowWindow("PVP_Vip", false, null);
    }

    void SetVipExpValue()
    {
        FenteDex.UserEntity userEntity = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
        if (userEntity != null)
        {
            byte curLvl = userEntity.GetVipLevelValue();
            int maxLvl = FenteDex.Singleton<VipManager>.GetInstance().GetVipMaxLevel();

            long curExp = userEntity.GetVipExpValue();

            int maxExp = 0;
            
            // Below the top level, the bar aims at the next level's figure. For example, level 2
            // with GetVipExpByLvl(3) = 1000 and 400 exp gives the text "400/1000", a recharge tip
            // formatted with 600 and 3, and a bar of 0.4.
            if (curLvl < maxLvl)
            {
                maxExp = FenteDex.Singleton<VipManager>.GetInstance().GetVipExpByLvl(curLvl + 1);
                if (mVipRechargeLabel != null)
                {
                    mVipRechargeLabel.text = string.Format(GalsaTix.StringManagerParser.instance().GetStaticStringVal("vip_recharge_tip"), maxExp - curExp, curLvl + 1);
                }
            }
            else 
            {
                // At the top level, the current level's figure is used and the tip switches to the
                // max-level string.
                maxExp = FenteDex.Singleton<VipManager>.GetInstance().GetVipExpByLvl(curLvl);

                if (mVipRechargeLabel != null)
                {
                    mVipRechargeLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("vip_max_level");
                }
            }
         
            if (mVipExpValueLabel != null)
            {
                mVipExpValueLabel.text = string.Format("{0}/{1}", curExp, maxExp);
            }
            // A zero target leaves the bar empty instead of dividing by zero.
            if (mVipExpBar != null
                && maxExp != 0
                )
            {
                mVipExpBar.sliderValue = (float)((float)curExp / maxExp);
            }
            else if (mVipExpBar != null)
            {
                mVipExpBar.sliderValue = 0;
            }
        }
    }

    void OnVipExpChanged(ClientEvent eve)
    {
        SetVipExpValue();
    }

    /// <summary>
    /// Only the level label is updated here; the experience text, recharge tip and reward rows are
    /// left as they are.
    /// </summary>
    void OnVipLevelChanged(ClientEvent eve)
    {
        FenteDex.UserEntity userEntity = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
        if (userEntity != null)
        {
            if (mVipLevelLabel != null)
            {
                mVipLevelLabel.text = userEntity.GetVipLevelValue().ToString();
            }
        }
    }
}
