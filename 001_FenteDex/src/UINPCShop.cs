//----------------------------------------------
// 功能：商多面板
//----------------------------------------------
using UnityEngine;
using System.Collections;
using System.Text;
using FenteDex;
using Common;
using T3Sheets;
using ZenraLix;
using T3MsgHandle;
using GalsaTix;
/// <summary>
/// Shop window with a fixed pool of 30 goods rows. The rows are filled from the database branch of
/// the shop chosen by the static mWantShopType. A detail label shows the selected row's tooltip,
/// and the buy button opens the buy panel.
/// </summary>
public class UINPCShop : GameUIPanelBase
{
	/// <summary>
	/// Rows are created once in Awake. Shops with fewer goods hide the unused rows in
	/// UIGoodsEx.Flush.
	/// </summary>
	const int cItemMaxCount = 30;
	/// <summary>
	/// One past the last slot, used to mean that no row is selected.
	/// </summary>
	const int InvalidIndex = cItemMaxCount;
	/// <summary>
	/// FlushGoods yields when i % 2 == 1, that is after rows 1, 3, 5 and so on, so 30 rows refresh
	/// over 15 frames.
	/// </summary>
	const int mDelta = 2;

	/// <summary>
	/// The shop that is currently built. ShopCount lies outside the valid range, so the first
	/// BuildShop after Awake always rebinds the rows.
	/// </summary>
	public static ShopType mShopType = ShopType.ShopCount;
	/// <summary>
	/// Set by other panels before this one is shown, as the NPC panel does for its shop entry.
	/// </summary>
	public static ShopType mWantShopType = ShopType.ShopBegin;
	private UILabel mShopNameLabel;
	private ExUIRichLabel mGoodsDetailLabel;
	private ExUIListViewTest mUIGoodsList = null;
	private int mSelectedIndex = InvalidIndex;
 
	public override void OnRemove()
	{
		// Removes the two event handlers that Awake registered.
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUINpcShopFill, OnGoodsChanged);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIRECEIVESHOPNAME, OnShopNameChanged);
	}

	void Awake()
	{
		GameObject tWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
		if (null == tWindow)
		{
			return;
		}
		mShopNameLabel = ObjectCommon.GetChildComponent<UILabel>(tWindow, "$l1");

		ExUIButton tButtonBuy = ObjectCommon.GetChildComponent<ExUIButton>(tWindow, "b5");
		if (null != tButtonBuy)
		{
			tButtonBuy.OnButtonClick += OnButtonBuyClicked;
		}
		ExUIButton tButtonClose = ObjectCommon.GetChildComponent<ExUIButton>(tWindow, "b6");
		if (null != tButtonClose)
		{
			tButtonClose.OnButtonClick += OnCloseClicked;
		}
		mGoodsDetailLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(tWindow, "rl30");

		mUIGoodsList = ObjectCommon.GetChildComponent<ExUIListViewTest>(tWindow, "sv/ExUIGrid/ExUIDragPanelContents/list_acc");

		if (null != mUIGoodsList)
        {
			for (int i = 0; i < cItemMaxCount; ++i)
			{
				// Each row keeps its slot index and passes it back on click, so selection works by
				// slot.
				UIGoodsEx _Item = mUIGoodsList.AddElmToList<UIGoodsEx>();
				_Item.SetIndex(i);
				_Item.OnClicked += OnGoodsClicked;
			}
        }

		GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_1);
		// These handlers stay registered while the panel is hidden, so the handlers themselves
		// check the shop type and whether the panel is active.
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUINpcShopFill, OnGoodsChanged);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIRECEIVESHOPNAME, OnShopNameChanged);

		// Resets both statics so that the next BuildShop rebinds the rows.
		mShopType = ShopType.ShopCount;
		mWantShopType = ShopType.ShopBegin;
	}

    // 关闭时
    public override void OnClose()
    {
    }

	// 显示时
    public override void OnShow()
    {
		BuildShop();
    }

	//面板失效时
	void OnDisable()
	{
		if(null == mUIGoodsList)
        {
			return;
        }
		// Hiding the panel drops the highlight, the selection and the detail text, so reopening
		// starts with nothing selected.
		UIGoodsEx SelectedGoodsEx = mUIGoodsList.GetElmBySlot(mSelectedIndex) as UIGoodsEx;
		if (null != SelectedGoodsEx && null != SelectedGoodsEx.mSelectSprite)
		{
			SelectedGoodsEx.mSelectSprite.spriteName = "none";
		}

		mSelectedIndex = InvalidIndex;
		if(null != mGoodsDetailLabel)
        {
			mGoodsDetailLabel.text = string.Empty;
        }
	}

	// 点击金币、绑金购买时
	void OnGoodsClicked(int index)
	{
		if(null == mUIGoodsList)
        {
			return;
        }
		//Click same
		if (mSelectedIndex == index && mSelectedIndex != InvalidIndex)
		{
			OnButtonBuyClicked();
		}
		else
		{
			//Set click select sprite
			UIGoodsEx GoodsEx = mUIGoodsList.GetElmBySlot(index) as UIGoodsEx;
			if (null != GoodsEx && null != GoodsEx.mSelectSprite)
			{
				GoodsEx.mSelectSprite.spriteName = "bg_tab_p";
				// Clears the highlight on every other row, so only one row is highlighted at a
				// time.
				for (int i = 0; i < mUIGoodsList.GetCount(); i++)
				{
					if (i == index)
					{
						continue;
					}
					UIGoodsEx _SelectedGoodsEx = mUIGoodsList.GetElmBySlot(i) as UIGoodsEx;
					if (null != _SelectedGoodsEx && null != _SelectedGoodsEx.mSelectSprite)
					{
						_SelectedGoodsEx.mSelectSprite.spriteName = "none";
					}
				}
			}
			mSelectedIndex = index;

			if (mSelectedIndex != InvalidIndex && null != mGoodsDetailLabel && null != GoodsEx)
			{
				// The tooltip comes from the row's item sheet and is empty until Flush has found a
				// sheet.
				mGoodsDetailLabel.text = GoodsEx.GetToolTip();
			}
		}
	}
	
	public void BuildShop()
	{
		// A type outside the range ShopBegin to ShopCount - 1 leaves the panel unchanged.
		if (mWantShopType < ShopType.ShopBegin || mWantShopType >= ShopType.ShopCount)
		{
			return ;
		}
		// Row branches are rebound only when the shop type changes. Reopening the same shop only
		// refreshes the name and the rows.
		if (mWantShopType != mShopType)
		{
			mShopType = mWantShopType;//and mShopType Inited = ShopType.ShopCount;

			int _ShopBranch = Singleton<TradeManager>.GetInstance().mShopBranch[(byte)mShopType];

			if (null == mUIGoodsList)
			{
				return;
			}
			for (int i = 0; i != cItemMaxCount; ++i)
			{
				// Each row's branch is the child named by its slot number, 0 to 29, under the shop
				// branch.
				int _GoodsBranch = RSingleton<DBRoot>.GetInstance().GetBranch(_ShopBranch, i.ToString());

				UIGoodsEx _Item = mUIGoodsList.GetElmBySlot(i) as UIGoodsEx;
				if (null != _Item)
                {
					_Item.Build(_GoodsBranch);
                }
			}
		}
		SetName(Singleton<TradeManager>.GetInstance().mShopName[(byte)mShopType]);
		
        // Stopping first means a second BuildShop during a refresh restarts it, instead of running
        // two refreshes at once.
        StopCoroutine("FlushGoods");
        StartCoroutine("FlushGoods");
	}	
	
    void SetName(string name)
    {
        if (null != mShopNameLabel)
        {
            mShopNameLabel.text = name;
        }
    }
	public int GetSelectedIndex()
	{
		return mSelectedIndex;
	}
	void OnButtonBuyClicked()
	{
        // Opens the buy panel only when a row is selected, and hands over the shop type through a
        // static.
        if (mSelectedIndex != InvalidIndex)
		{
            UIBuyPanel.mShopType = mShopType;
            GameUIManager.instance.ShowWindow("PBu_Buy", true);
        }
    }
	void OnCloseClicked()
	{
        GameUIManager.instance.ShowWindow("PNS_NPCShop", false);
    }
	
	void OnGoodsChanged(ClientEvent eve)
	{
		ShopType tShopType = ShopType.ShopCount;
		// Parameter 0 carries the shop type. Updates for any other shop are ignored.
		eve.GetParameter<ShopType>(ref tShopType, 0);
		if (mShopType != tShopType)
		{
			return ;		
		}
		//Can't init with OnShow
        if (gameObject.activeInHierarchy)
		{
			//So research flush here
            StopCoroutine("FlushGoods");
            // Unity cannot start a coroutine on an inactive object. A hidden panel gets its
            // refresh from BuildShop when OnShow runs.
            StartCoroutine("FlushGoods");
        }
	}
	
	
	IEnumerator FlushGoods()
	{
		if (null != mShopNameLabel)
		{
			mShopNameLabel.text = Singleton<TradeManager>.GetInstance().mShopName[(byte)mShopType];
		}
		if(null == mUIGoodsList)
        {
			yield break;
        }
		for (int i = 0; i < cItemMaxCount; i++)
		{
			UIGoodsEx goodsEx = mUIGoodsList.GetElmBySlot(i) as UIGoodsEx;
			// Rows are flushed in slot order, and the yields below spread the work over several
			// frames.
			goodsEx.Flush();
			if (i % mDelta == 1)
			{
				yield return 0;
			}
		}
	}
	
	void OnShopNameChanged(ClientEvent eve)
	{
		ShopType ParamShopType = ShopType.ShopCount;
		// Parameter 0 is the shop type and parameter 1 is the new name.
		eve.GetParameter<ShopType>(ref ParamShopType, 0);
        if (ParamShopType != mShopType)
        {
            return;
        }
		
		string ParamShopName = string.Empty;
		eve.GetParameter<string>(ref ParamShopName, 1);		
		if (null != mShopNameLabel)
		{
			mShopNameLabel.text = ParamShopName;
		}
	}
}


/// <summary>
/// One goods row. Build stores the row's database branch; Flush reads the item id, sheet, price
/// type and price from that branch and updates the visuals.
/// </summary>
internal class UIGoodsEx : EXUIListItemTest
{
	public delegate void OnClick(int index);
	public OnClick OnClicked;
	private ExUIButton mTab;
	private UILabel mNameLable;
	private ExUIRichLabel mPriceRichLabel;
	private SimpleIcon mIcon;
	private UISlicedSprite mQualitySprite;
	private ItemSheet mItemSheet = null;
	private int mIndex;
	private ulong mGoodsId;
	private int mRootBranch;
	private static StringBuilder sStrBuilder = new StringBuilder(32);
	public UISlicedSprite mSelectSprite;

	public void SetIndex(int i)
	{
        mIndex = i;
    }
	
	public override void Init(GameObject obj)
    {
		base.Init(obj);
        mTab = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b1"); //bg_choice 父对象点击无效
		if (null != mTab)
        {
            mTab.OnButtonClick = OnGoodClicked;
        }
        mNameLable = ObjectCommon.GetChildComponent<UILabel>(obj, "rl1");
		mPriceRichLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl2");
		mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "ss2");
        mIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss2");
		mQualitySprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss3");
		mSelectSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss0");
		if (null != mSelectSprite)
		{
			// Raises the selection sprite one depth level so it draws above siblings at its old
			// depth.
			mSelectSprite.depth = mSelectSprite.depth + 1;
		}
	}

	public string GetToolTip()
	{
		if(null == mItemSheet)
        {
			return string.Empty;
        }
		return mItemSheet.GetDefaultToolTip();
	}

	public void Build(int branch)
	{
		// Only stores the branch. Nothing is shown until Flush runs.
		mRootBranch = branch;
	}
	public void Flush()
	{
		if (null == mObj)
        {
			return;
        }
		mGoodsId = (ulong)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":ITEMID");
		// Item id 0 marks an empty shop slot and hides the row.
		if (mGoodsId == 0)
		{
			mObj.SetActive(false);
			return;
		}
		mObj.SetActive(true);
		uint sheetId = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":SHEET");
        mItemSheet = SheetManager.GetInstance().GetItemSheet(sheetId);
		// With no item sheet, the row stays visible with its previous name, icon and price, and
		// GetToolTip returns empty.
		if (mItemSheet == null)
		{
			return;
		}
		if(null != mNameLable)
		{
			mNameLable.text = mItemSheet.m_Name;
		}
		mIcon.SetIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon);
		mQualitySprite.atlas = UIIconBase.DefaultQualityAtlas;
        mQualitySprite.spriteName = UIIconBase.GetQualitySpriteName(mItemSheet.ItemClass);

		uint priceType = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":PRICETYPE");
		ItemSheet moneySheet = SheetManager.GetInstance().GetItemSheet(priceType);
		// With no currency sheet, the price label keeps its previous text.
		if (null == moneySheet)
		{
			return;
		}
		int Price = (int)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":PRICE");
		sStrBuilder.Length = 0;
		sStrBuilder.AppendFormat("{0}" + "<I=100,25,25,0>#{1}:{2}</I>", Price, moneySheet.m_Atlas, moneySheet.m_SmallIcon);
		if (null != mPriceRichLabel)
		{
			mPriceRichLabel.text = sStrBuilder.ToString();
		}

	}

	public void OnGoodClicked()
    {
        if (OnClicked != null)
        {
            OnClicked(mIndex);
        }
    }

	/// <summary>
	/// Valid after Flush, and 0 for an empty slot.
	/// </summary>
	public ulong GetGoodsId()
	{
		return mGoodsId;
	}
	
	public  ItemSheet GetGoodsSheet()
	{
		return mItemSheet;
	}
}
