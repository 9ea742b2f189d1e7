/*
 * One row of the shop goods list, showing a goods entry's name, price, icon and quality frame,
 * with a tab that works as a radio-style selection. Init finds the child widgets and subscribes to
 * GESelectGoods. Fill loads the row from a CSuperGoods and its item sheets. Clicking the tab
 * pushes GESelectGoods with the row's goods id. Every subscribed row holding a different id then
 * releases its pressed tab, and the shop panel uses the same event to record the selection.
 * Release unhooks the tab and the event handler and clears the row's references.
 */
using UnityEngine;
using System.Text;
using T3Sheets;
using FenteDex;



class SuperGoodsItem : EXUIListItemTest
{
    /// <summary>
    /// Static, so all rows share one builder. Each Fill empties it before formatting.
    /// </summary>
    private static StringBuilder mStrBuilder = new StringBuilder(32);

    ExUITab mTab;

    ExUIRichLabel mRLabelName;
    ExUIRichLabel mRLabelPrice;

    SimpleIcon mIcon;
    SimpleIcon mQuality;

    /// <summary>
    /// Goods id this row stands for. It is sent on tab click and compared in OnGoodsSelect, and
    /// stays 0 until a Fill gets past the sheet lookups.
    /// </summary>
    int mKey = 0;
    bool mInitLized = false;

    public override void Init(UnityEngine.GameObject obj)
    {
        base.Init(obj);

        mTab = ObjectCommon.GetChildComponent<ExUITab>(obj, "b1");
        if (mTab == null)
        {
            return;
        }

        mRLabelName = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
        mRLabelPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl2");
        if (mRLabelPrice == null)
        {
            return;
        }

        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "ss3");

        mQuality = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "ss1");
        if (mQuality != null)
        {
            mQuality.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss1");

            // Places the quality frame at the item icon's x and y, with z set to -7.
            mQuality.gameObject.transform.position = new Vector3(mIcon.transform.position.x, mIcon.transform.position.y, -7f);
        }

        mTab.OnClickHandler = OnTabClicked;

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GESelectGoods, OnGoodsSelect);

        mInitLized = true;
    }

    public void Fill(CSuperGoods goods)
    {
        if (goods == null)
        {
            return;
        }

        if (!mInitLized)
        {
            return;
        }

        if (mTab != null)
        {
            // The tab is released here, before the row shows new contents.
            mTab.pressed = false;
        }

        ItemSheet iSheet = SheetManager.GetInstance().GetItemSheet(goods._GoodsSheet);
        if (iSheet == null)
        {
            return;
        }

        ItemSheet pSheet = SheetManager.GetInstance().GetItemSheet(goods._PriceSheet);
        if (pSheet == null)
        {
            return;
        }

        // The key changes only when both sheets exist. Otherwise the row keeps its previous key
        // and contents.
        mKey = goods._ID;

        if (mRLabelName != null)
        {
            mRLabelName.text = iSheet.GetNameWithColor();
        }

        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("{0}<I=100,25,25,0>#{1}:{2}</I>", goods._Price.ToString(), pSheet.m_Atlas, pSheet.m_SmallIcon);
        mRLabelPrice.text = mStrBuilder.ToString();

        mIcon.SetIcon(iSheet.m_Atlas, iSheet.m_Icon);

        if (mQuality != null)
        {
            // The quality frame's sprite comes from the "icon_ui" atlas, under the name the item
            // sheet gives for its quality.
            mQuality.SetIcon("icon_ui", iSheet.GetItemQualitySprite());
        }
    }

    public override void Reset(GameObject parent)
    {
        if (mIcon != null)
        {
            mIcon.ClearIcon();
        }

        if (mQuality != null)
        {
            mQuality.ClearIcon();
        }

        // Subscribes to GESelectGoods here as well as in Init.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GESelectGoods, OnGoodsSelect);

        base.Reset(parent);
    }

    public override void Release()
    {
        if (mIcon != null)
        {
            mIcon.ClearIcon();
        }

        if (mQuality != null)
        {
            mQuality.ClearIcon();
        }

        mIcon = null;
        mQuality = null;


        if (mTab != null)
        {
            mTab.OnClickHandler = null;
        }

        mTab = null;
        mRLabelName = null;
        mRLabelPrice = null;

        mKey = 0;
        mInitLized = false;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GESelectGoods, OnGoodsSelect);

        base.Release();
    }

    void OnTabClicked()
    {
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(Common.GameEventID.GESelectGoods);
            eve.AddParameter(mKey);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    /// <summary>
    /// Releases this row's tab when a different id is selected. The row whose id matches keeps the
    /// state its tab set.
    /// </summary>
    void OnGoodsSelect(ClientEvent eve)
    {
        int key = 0;
        eve.GetParameter<int>(ref key, 0);

        if (key != mKey && mTab.pressed)
        {
            mTab.pressed = false;
        }
    }
}
