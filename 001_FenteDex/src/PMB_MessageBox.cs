/*
 * Two UI panels share this code. UIMoneyPanel fills currency, ZhenQi, PvP honor, LingQi,
 * friend-point and line labels found under "Anchor/Window/money" in Awake and OnShow. It keeps
 * them current through ClientEventManager events and a MoneyManger delegate, both registered in
 * Awake and removed in OnRemove. Some amounts of 100000 or more are shown divided by 10000 with
 * the "Myriad" string appended. MessageBox reads its title, content, button texts and callbacks
 * from the MessageBoxManager singleton on each OnShow, and clears that manager in OnClose.
 */
using System;
using System.Text;
using UnityEngine;
using FenteDex;
using GalsaTix;
using Common;

public class UIMoneyPanel : GameUIPanelBase
{
    /// <summary>
    /// Root under which every label of this panel is looked up; it is null until Awake runs and
    /// again after OnRemove.
    /// </summary>
    GameObject mWindow = null;





    UILabel mYuanBaoLabel = null;
    UILabel mYinLiangLabel = null;
    UILabel mBangdingYuanBaoLabel = null;
    UILabel mZhenQiLabel = null;	
    UILabel mPvPHonorLbl = null;
    UILabel mLingQiLabel = null;
    UILabel mFriendPointLabel = null;
    /// <summary>
    /// Suffix for shortened amounts, appended after the value has been divided by 10000; it is
    /// empty until Awake fills it.
    /// </summary>
    StringBuilder moneytext = new StringBuilder();
    /// <summary>
    /// Static line number shown before the "Line" string; the label reads it only in Awake and
    /// OnShow, so a change appears the next time the panel is shown.
    /// </summary>
    public static byte S_LineNum = 1;

    UILabel mCurrentChannelLabel = null;

    void Awake()
    {
        GameObject exsellbtn = null;
        // Handlers are registered before the labels are found, so every handler checks its label
        // for null.
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEZhenQiChanged, OnZhenQiChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEPvPHonorChanged, OnPvPHonorChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEPvPScoreChanged, OnPvPScoreChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);

        // The method group binds to whichever OnUpdateMoney overload fits the delegate type
        // AddMoneyDelegate takes; RemoveMoneyDelegate in OnRemove resolves the same way.
        MoneyManger.GetInstance().AddMoneyDelegate(OnUpdateMoney);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        mYuanBaoLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/rl1");
        if (mYuanBaoLabel != null)
        {
            mYuanBaoLabel.text = string.Empty;
        }

        mYinLiangLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/rl2");
        if (mYinLiangLabel != null)
        {
            mYinLiangLabel.text = string.Empty;
        }

        mBangdingYuanBaoLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/rl3");
        if (mBangdingYuanBaoLabel != null)
        {
            mBangdingYuanBaoLabel.text = string.Empty;
        }

        mZhenQiLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/rl8");
        if (mZhenQiLabel != null)
        {
            mZhenQiLabel.text = string.Empty;
        }

        mLingQiLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/rl4");
        if (mLingQiLabel != null)
        {
            // Here LingQi is written unshortened, while OnRichesChanged shortens it from 100000
            // up, so the label shows the full number until a GERichesChanged event arrives.
            mLingQiLabel.text = Singleton<Riches>.GetInstance().GetRiches(TRichesType.LingQi).ToString();
        }

        mFriendPointLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/rl9");
        if (mFriendPointLabel != null)
        {
            mFriendPointLabel.text = Singleton<Riches>.GetInstance().GetRiches(TRichesType.FriendPoint).ToString();
        }

        mPvPHonorLbl = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/rl6");
        if (mPvPHonorLbl != null)
        {
            mPvPHonorLbl.text = string.Empty;
        }



        mCurrentChannelLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "money/l1");
        if (mCurrentChannelLabel != null)
            mCurrentChannelLabel.text = string.Format("{0}{1}", S_LineNum, StringManagerParser.instance().GetStaticStringVal("Line"));

        exsellbtn = ObjectCommon.GetChild(mWindow, "money/fenxianbox");

        // Resetting Length empties the builder; this must come before OnUpdateMoney below so the
        // shortened silver amount already carries the suffix.
        moneytext.Length = 0;
        moneytext.AppendFormat(StringManagerParser.instance().GetStaticStringVal("Myriad"));

        //由于面板显示绑定元宝等信息有可能此时策划名字资料数据还没有下载下来而无法显示
        //所以在每次打开这个界面时再次更新一下
        OnUpdateMoney();

        UserEntity ue = EntityManager.GetInstance().GetUserEntity();
        // The ZhenQi value is written in full here; OnShow and OnZhenQiChanged write it shortened.
        if (ue != null && mZhenQiLabel != null)
            mZhenQiLabel.text = ue.GetZhenQiValue().ToString();
    }

    public override void OnClose()
    {

    }

    public override void OnShow()
    {
        // The entity-based labels are refreshed only when a user entity exists, but the money
        // labels are refreshed at the end in every case.
        UserEntity ue = EntityManager.GetInstance().GetUserEntity();
        if (ue != null)
        {
            
            if (mZhenQiLabel != null)
            {
                long v = ue.GetZhenQiValue();
                // Values of 100000 or more are divided by 10000 with integer division, e.g. 123456
                // becomes "12" plus the suffix, while 99999 is shown whole; a shortened value is
                // therefore never below 10.
                if (v >= 100000)
                {
                    v = v / 10000;
                    mZhenQiLabel.text = string.Format("{0}{1}", v.ToString(), moneytext);
                }
                else
                {
                    mZhenQiLabel.text = v.ToString();
                }
            }


            if (null != mPvPHonorLbl)
            {
                // Honor is read straight from the entity field, not from an event.
                uint val = ue.mPvPHonor;
                mPvPHonorLbl.text = val.ToString();
            }

            if (mLingQiLabel != null)
            {
                mLingQiLabel.text = Singleton<Riches>.GetInstance().GetRiches(TRichesType.LingQi).ToString();
            }

            if (mFriendPointLabel != null)
            {
                mFriendPointLabel.text = Singleton<Riches>.GetInstance().GetRiches(TRichesType.FriendPoint).ToString();
            }

            if (mCurrentChannelLabel != null)
            {
                mCurrentChannelLabel.text = string.Format("{0}{1}", S_LineNum, StringManagerParser.instance().GetStaticStringVal("Line"));
            }
        }

        OnUpdateMoney();
    }


    public override void OnRemove()
    {
        // These removals mirror the registrations in Awake; without them the singletons would keep
        // calling into this panel after it is removed.
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEZhenQiChanged, OnZhenQiChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEPvPHonorChanged, OnPvPHonorChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEPvPScoreChanged, OnPvPScoreChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);

        MoneyManger.GetInstance().RemoveMoneyDelegate(OnUpdateMoney);

        mWindow = null;
        mYuanBaoLabel = null;
        mYinLiangLabel = null;
        mBangdingYuanBaoLabel = null;
        mZhenQiLabel = null;
        mPvPHonorLbl = null;
        mCurrentChannelLabel = null;
    }

    void Update()
    {

    }

    /// <summary>
    /// Maps the changed money type to its label; any other type leaves the label null and the
    /// method returns without writing.
    /// </summary>
    void OnUpdateMoney( T3MoneyType moneyType, int newNumber, int oldNumber ) 
    {
        UILabel label = null;
        string v = string.Empty;
        switch (moneyType)
        {
            case T3MoneyType.UNBOUND_YUANBAO:
                label = mYuanBaoLabel;
                v = newNumber.ToString();
                break;
            case T3MoneyType.BOUND_YUANBAO:
                label = mBangdingYuanBaoLabel;
                v = newNumber.ToString();
                break;
            case T3MoneyType.UNBOUND_MONEY:
                label = mYinLiangLabel;
                if (newNumber >= 100000)
                {
                    // For instance 250000 silver becomes 25 followed by the suffix; bound and
                    // unbound yuanbao are never shortened.
                    newNumber = newNumber / 10000;
                    v = string.Format("{0}{1}", newNumber.ToString(), moneytext);
                }
                else
                {
                    v = newNumber.ToString();
                }
                break;
            default:
                break;
        }

        if (label == null)
            return;

        label.text = v;
    }

    /// <summary>
    /// Full refresh that pulls all three money values from MoneyManger instead of waiting for a
    /// change; Awake and OnShow use it.
    /// </summary>
    void OnUpdateMoney()
    {
        if (mYuanBaoLabel != null)
        {
            int num = MoneyManger.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_YUANBAO);
            mYuanBaoLabel.text = num.ToString();
        }

        if (mYinLiangLabel != null)
        {
            int num = MoneyManger.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_MONEY);
            if (num >= 100000)
            {
                num = num / 10000;
                mYinLiangLabel.text = string.Format("{0}{1}", num.ToString(), moneytext);
            }
            else
            {
                mYinLiangLabel.text = num.ToString();
            }
        }

        if (mBangdingYuanBaoLabel != null)
        {
            int num = MoneyManger.GetInstance().GetMoneyValue(T3MoneyType.BOUND_YUANBAO);
            mBangdingYuanBaoLabel.text = num.ToString();
        }
    }

    void OnZhenQiChanged(ClientEvent eve)
    {
        long zq = 0;
        // The new ZhenQi total is taken from parameter 0 of the event as a long.
        eve.GetParameter<long>(ref zq, 0);
        if (mZhenQiLabel != null)
        {
            if (zq >= 100000)
            {
                zq = zq / 10000;
                mZhenQiLabel.text = string.Format("{0}{1}", zq.ToString(), moneytext);
            }
            else
            {
                mZhenQiLabel.text = zq.ToString();
            }
        }
    }

    void OnRichesChanged(ClientEvent eve)
    {
        TRichesType richesType = TRichesType.LingQi;
        // Parameter 0 names which riches changed, and only that label is refreshed; the value
        // itself is read again from the Riches singleton.
        eve.GetParameter<TRichesType>(ref richesType, 0);
        switch (richesType)
        {
            case TRichesType.LingQi: //灵气
                int sum = Singleton<Riches>.GetInstance().GetRiches(TRichesType.LingQi);

                if (mLingQiLabel != null)
                {
                    if (sum >= 100000)
                    {
                        sum = sum / 10000;
                        mLingQiLabel.text = string.Format("{0}{1}", sum.ToString(), moneytext);
                    }
                    else
                    {
                        mLingQiLabel.text = sum.ToString();
                    }
                }
                break;
            case TRichesType.FriendPoint: //友好度
                if (mFriendPointLabel != null)
                {
                    // Friend points are always shown whole, unlike LingQi in the case above.
                    mFriendPointLabel.text = Singleton<Riches>.GetInstance().GetRiches(TRichesType.FriendPoint).ToString();
                }
                break;
            default:
                break;
        }
    }

    void OnPvPHonorChanged(ClientEvent eve)
    {
        UInt32 val = 0;
        // The new honor value is carried in the event as parameter 0, so no lookup on the entity
        // is needed.
        eve.GetParameter<UInt32>(ref val, 0);

        if (mPvPHonorLbl != null)
        {
            mPvPHonorLbl.text = val.ToString();
        }
    }

    void OnPvPScoreChanged(ClientEvent eve)
    {
        int gain = 0;
        eve.GetParameter<int>(ref gain, 0);
    }
}


/// <summary>
/// Confirmation window with no state of its own: every text and callback it shows comes from
/// MessageBoxManager when the window is shown.
/// </summary>
public class MessageBox : GameUIPanelBase {
    ExUIRichLabel mContentLabel;
    UILabel mTitleLabel;

    ExUIRichLabel mSingleBtnLabel;
    ExUIRichLabel mDoubleBtnEnsureLabel;
    ExUIRichLabel mDoubleBtnCancelLabel;

    ExUIButton mSingleBtn;
    ExUIButton mDoubleEnsureBtn;
    ExUIButton mDoubleCancelBtn;

    GameObject mDoubleBtnObj;

    void Awake() {
        // The window is placed on the highest UI layer level so that it sits above other panels.
        GameUIManager.SetUILayer(gameObject, UILayerLevel.MaxLevel);

        GameObject windowObj = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        mTitleLabel = ObjectCommon.GetChildComponent<UILabel>(windowObj, "l1");
        mContentLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowObj, "rl1");

        mSingleBtnLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowObj, "b1/$l1");
        mDoubleBtnEnsureLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowObj, "lv1/b2/$l1");
        mDoubleBtnCancelLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowObj, "lv1/b3/$l1");

        // "lv1" holds the ensure and cancel pair, so OnShow can show or hide both with one call.
        mDoubleBtnObj = ObjectCommon.GetChild(windowObj, "lv1");

        mSingleBtn = ObjectCommon.GetChildComponent<ExUIButton>(windowObj, "b1");
        if (mSingleBtn != null)
            mSingleBtn.OnButtonClick = OnEntureButtonClicked;

        mDoubleEnsureBtn = ObjectCommon.GetChildComponent<ExUIButton>(windowObj, "lv1/b2");
        if (mDoubleEnsureBtn != null)
            mDoubleEnsureBtn.OnButtonClick = OnEntureButtonClicked;

        mDoubleCancelBtn = ObjectCommon.GetChildComponent<ExUIButton>(windowObj, "lv1/b3");
        if (mDoubleCancelBtn != null)
            mDoubleCancelBtn.OnButtonClick = OnCancelButtonClicked;
    }

    public override void OnRemove() {
        mContentLabel = null;
        mTitleLabel = null;

        mSingleBtnLabel = null;
        mDoubleBtnEnsureLabel = null;
        mDoubleBtnCancelLabel = null;

        mSingleBtn = null;
        mDoubleEnsureBtn = null;
        mDoubleCancelBtn = null;

        mDoubleBtnObj = null;

    }

    public override void OnShow() {
        MessageBoxManager mbMgr = Singleton<MessageBoxManager>.GetInstance();
        // An empty or null cancel text picks the one-button layout; otherwise the pair is shown
        // and the single button is hidden.
        if (string.IsNullOrEmpty(mbMgr.cancelBtnText))
        {
            ObjectCommon.SetObjActive(mDoubleBtnObj, false);

            if (mSingleBtn != null)
            {
                ObjectCommon.SetObjActive(mSingleBtn.gameObject, true);
            }
            if (mSingleBtnLabel != null)
            {
                // Button texts are keys looked up in StringManagerParser, while the title and
                // content are shown as they are stored.
                mSingleBtnLabel.text = StringManagerParser.instance().GetStaticStringVal(mbMgr.ensureBtnText);
            }				
        }
        else
        {
            ObjectCommon.SetObjActive(mDoubleBtnObj, true);


            if (mSingleBtn != null)
            {
                ObjectCommon.SetObjActive(mSingleBtn.gameObject, false);
            }

            if (mDoubleBtnEnsureLabel != null)
            {
                mDoubleBtnEnsureLabel.text = StringManagerParser.instance().GetStaticStringVal(mbMgr.ensureBtnText);
            }

            if (mDoubleBtnCancelLabel != null)
            {
                mDoubleBtnCancelLabel.text = StringManagerParser.instance().GetStaticStringVal(mbMgr.cancelBtnText);
            }
        }
        if (mTitleLabel != null)
        {
            mTitleLabel.text = Singleton<MessageBoxManager>.GetInstance().title;
        }
        if (mContentLabel != null)
        {
            mContentLabel.text = Singleton<MessageBoxManager>.GetInstance().content;
        }
    }

    public override void OnClose()
    {
        // Clearing the manager here means each message has to be set again before the window is
        // next shown.
        Singleton<MessageBoxManager>.GetInstance().Clear();
    }

    void OnEntureButtonClicked()
    {
        // The callback is copied before the window is hidden, so the call uses the value held at
        // click time even if the manager is cleared afterward, as OnClose does.
        Common.VoidDelegate cb = Singleton<MessageBoxManager>.GetInstance().OnEnsureBtnClick;
        GameUIManager.instance.ShowWindow("PMB_MessageBox", false, null);
        if (cb != null)
        {
            cb();
            cb = null;
        }
    }

    void OnCancelButtonClicked()
    {
        // Same order as the ensure handler: the callback is read first, then the window is hidden,
        // then the callback runs.
        Common.VoidDelegate cb = Singleton<MessageBoxManager>.GetInstance().OnCanceleBtnClick;
        GameUIManager.instance.ShowWindow("PMB_MessageBox", false, null);
        if (cb != null)
        {
            cb();
            cb = null;
        }
    }
}
