/*
 * Shows a bag item tooltip of one to three side-by-side panels, with buttons that change with the
 * item's inventory. Awake finds the child objects, hides the template panel and makes two hidden
 * copies of it. OnShow reads texts and item data from the UIBagTooltipManager singleton, sizes
 * every panel to the tallest text, sets the button labels, lays out the copies and calls
 * SetTooltipPos to place the window on screen. Update hides the window once the selected object is
 * no longer the hovered one, and the button handlers send actions to the manager before hiding the
 * window.
 */
using UnityEngine;
using System;
using Common;
using FenteDex;

public class UIBagAdaptiveTooltipPanel : GameUIPanelBase
{
	private GameObject mWindow;
	private Transform mTrans;
	private Transform mBgTrans;
	private Transform mToolTipObjTrans;
	private Vector3 mPos;
	private Vector3 mSize;
	private Vector3 mOriginalSize;
	private GameObject mHoverObject;
	private GameObject mSellButton;
	private GameObject mUseButton;
	private GameObject mButtonsObj;
	private GameObject mTooltipObj;
	private ExUIRichLabel mSellButtonLabel;
	private ExUIRichLabel mUseButtonLabel;
	private ExUIRichLabel mTooltipLabel;

	private int mTipNum;
	private UIRoot mUIRoot;
	
	/// <summary>
	/// One copied tooltip panel: its root, its text label and its background transform, which
	/// OnShow scales and positions.
	/// </summary>
	private class CloneTooltip
	{
		public GameObject rootObj;
		public ExUIRichLabel toolTipLabel;
		public Transform bgTrans;
	}
	/// <summary>
	/// Two copies plus the template give at most three panels, which is why OnShow rejects more
	/// than three tips.
	/// </summary>
	private CloneTooltip[] mCloneTooltipArray = new CloneTooltip[2];

	/// <summary>
	/// The template and its button row are hidden, and its own lv0/Label is switched off, before
	/// copying. Each copy therefore starts inactive and needs only its label switched back on and
	/// its b1 close button hidden.
	/// </summary>
	private void Awake()
	{
		mUIRoot = GameUIManager.instance.uiRootComponent;
		
		mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
		if (mWindow != null)
			mTrans = mWindow.transform;
		if (mTrans != null)
			mPos = mTrans.localPosition;
		
		GameObject obj = ObjectCommon.GetChild(mWindow, "Object/lv0/ss1");
		if (obj != null)
		{
			mBgTrans = obj.transform;
			mOriginalSize = mBgTrans.localScale;
		}
		
		mTooltipObj = ObjectCommon.GetChild(mWindow, "Object");
		if (mTooltipObj != null)
		{
			mTooltipObj.SetActive(false);
		}
		if (mTooltipObj != null)
		{
			mToolTipObjTrans = mTooltipObj.transform;
		}
		
		mTooltipLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mTooltipObj, "ob/rl1");
		
		mButtonsObj = ObjectCommon.GetChild(mTooltipObj, "lv1");
		if(mButtonsObj != null) 
		{
			mButtonsObj.SetActive(false);
		}
		
		obj = ObjectCommon.GetChild(mWindow, "Object/lv0/Label");
		if (obj != null)
		{
			obj.SetActive(false);
		}
		
		// Copies are made before any UIEventListener is attached below, so only the template's
		// close, use and sell buttons get click handlers.
		for (int i = 0, count = mCloneTooltipArray.Length; i < count; ++i)
		{
			CloneTooltip cloneTooltip = new CloneTooltip();
			mCloneTooltipArray[i] = cloneTooltip;
			
			GameObject go = NGUITools.AddChild(mWindow, mTooltipObj);
			cloneTooltip.rootObj = go;
			
			cloneTooltip.toolTipLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(go, "ob/rl1");
			
			GameObject subObj = ObjectCommon.GetChild(go, "lv0/ss1");
			if (subObj != null)
			{
				cloneTooltip.bgTrans = subObj.transform;
			}
			
			subObj = ObjectCommon.GetChild(go, "lv0/Label");
			if (subObj != null)
			{
				subObj.SetActive(true);
			}
			
			subObj = ObjectCommon.GetChild(go, "lv0/b1");
			if(subObj != null) 
			{
				subObj.SetActive(false);
			}
			
			if(go != null) 
			{
				go.SetActive(false);
			}
		}
		
		obj = ObjectCommon.GetChild(mWindow, "Object/lv0/b1");
		if(obj != null) 
		{
			UIEventListener _listener = UIEventListener.Get(obj);
			_listener.onClick = OnCloseBtnClick;
		}
		
		mUseButtonLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "Object/lv1/b2/rl");
		mUseButton = ObjectCommon.GetChild(mWindow, "Object/lv1/b2");
		if(mUseButton != null) 
		{
			UIEventListener _listener = UIEventListener.Get(mUseButton);
			_listener.onClick = OnUseBtnClick;
		}
		
		mSellButtonLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "Object/lv1/b3/rl");
		mSellButton = ObjectCommon.GetChild(mWindow, "Object/lv1/b3");
		if(mSellButton != null) 
		{
			UIEventListener _listener = UIEventListener.Get(mSellButton);
			_listener.onClick = OnSellBtnClick;
		}
	}
	
	/// <summary>
	/// Stops early when a needed transform or label is missing, or when the manager has no usable
	/// first text.
	/// </summary>
	public override void OnShow()
	{
		if (mBgTrans == null || mTooltipLabel == null || mToolTipObjTrans == null)
			return;

		UIBagTooltipManager tooltipManager = Singleton<UIBagTooltipManager>.GetInstance();

		if (tooltipManager.mTextList.Count < 1 || string.IsNullOrEmpty(tooltipManager.mTextList[0]))
			return;

		GalsaTix.StringManagerParser szManager = GalsaTix.StringManagerParser.instance();
		
		if (mTooltipObj != null)
		{
			mTooltipObj.SetActive(true);
		}

		// mSize starts from the original background scale each time, so width and height from an
		// earlier show do not carry over.
		mSize = mOriginalSize;
		int iMaxHeight = 0;
		// Each text is put into the label in turn only to measure its rendered height. The tallest
		// one sets the height shared by every panel.
		for (int i = 0; i < tooltipManager.mTextList.Count; ++i)
		{
			mTooltipLabel.text = tooltipManager.mTextList[i];
			ExUIRichLineList rlManager = mTooltipLabel.GetRichLineList();
			if (iMaxHeight < rlManager.GetHeight(0, rlManager.GetLineCount() - 1))
				iMaxHeight = rlManager.GetHeight(0, rlManager.GetLineCount() - 1);
		}
		
		// With a tallest text of 200, the background y scale becomes 350 and the button row moves
		// to y = -250, so the buttons sit below the text.
		mSize.y = iMaxHeight + 150;
		mSize.z = 1;
		mBgTrans.localScale = mSize;
		
		Vector3 pos = mButtonsObj.transform.localPosition;
		pos.y = 0 - iMaxHeight - 50;
		mButtonsObj.transform.localPosition = pos;
		
		// The label ends up holding the last measured text, so the first text is put back for the
		// template panel.
		mTooltipLabel.text = tooltipManager.mTextList[0];
		ObjectCommon.SetObjActive(mButtonsObj, true);
		
		// The inventory decides which buttons show. Bag items get Sell plus PutOn or Use.
		// Equipment, or an inventory value of 0, gets GetOff with no sell. The work bags get
		// OperIn, with the disintegrate bag also showing a sell button labelled from the item's
		// class value. Any other inventory hides the whole button row.
		if (tooltipManager.mItemInven == TInventory.Bag)
		{
			if (InventoriesManager.instance.IsEquip(tooltipManager.mGameItem))
			{
				if (mUseButtonLabel != null)
				{
					mUseButtonLabel.text = szManager.GetStaticStringVal("PutOn");
				}
			}
			else
			{
				if (mUseButtonLabel != null)
				{
					mUseButtonLabel.text = szManager.GetStaticStringVal("Use");
				}
			}
			
			if(mSellButton != null) 
			{
				mSellButton.SetActive(true);
			}
			if(mSellButtonLabel != null)
			{
				mSellButtonLabel.text = szManager.GetStaticStringVal("Sell");
			}
			
		}
		else if (tooltipManager.mItemInven == TInventory.Equipment || tooltipManager.mItemInven == 0)
		{
			if(mUseButtonLabel != null)
			{
				mUseButtonLabel.text = szManager.GetStaticStringVal("GetOff");
			}
			
			if(mSellButton != null) 
			{
				mSellButton.SetActive(false);
			}
			if(mSellButtonLabel != null)
			{
				mSellButtonLabel.text = szManager.GetStaticStringVal("Sell");
			}
		}
		else if (tooltipManager.mItemInven == TInventory.Vitalize_Bag
		        || tooltipManager.mItemInven == TInventory.Enchant_Bag
		       	|| tooltipManager.mItemInven == TInventory.Evaluate_Bag
		        || tooltipManager.mItemInven == TInventory.Disintegrate_Bag
		        || tooltipManager.mItemInven == TInventory.Combine_Bag
		        || tooltipManager.mItemInven == TInventory.Legacy_Bag)
		{
			if(mSellButton != null) 
			{
				mSellButton.SetActive(false);
			}
			
			if(mUseButtonLabel != null) 
			{
				mUseButtonLabel.text = szManager.GetStaticStringVal("OperIn");
			}

			if (tooltipManager.mItemInven == TInventory.Disintegrate_Bag)
			{
				if(mSellButton != null) 
				{
					mSellButton.SetActive(true);
				}
				mSellButtonLabel.text = szManager.GetStaticStringVal(string.Format("OperInAll{0}", tooltipManager.mGameItem.baseItem.itemClassValue));
			}
		}
		else
		{
			ObjectCommon.SetObjActive(mButtonsObj, false);
		}

		mTipNum = tooltipManager.mItemClassList.Count;
		// Shows a warning and skips layout unless the item class list and the text list have the
		// same count and it is between 1 and 3.
		if (mTipNum != tooltipManager.mTextList.Count || mTipNum < 1 || mTipNum > 3)
		{
			Debug.LogWarning("@@@@@@@Show Tooltip Error!");
			return;
		}

		// The total width grows with the number of panels, so three panels 300 wide count as 900
		// when SetTooltipPos centers the window.
		mSize.x *= mTipNum;
		SetTooltipPos(tooltipManager.hoverGameObject);

		for (int i = 0, count = mCloneTooltipArray.Length; i < count; ++i)
		{
			CloneTooltip cloneTooltip = mCloneTooltipArray[i];
			
			// Copy i shows text i+1 and sits (i+1) original widths to the right of the template.
			// This relies on SetTooltipPos having reset the template to the origin. Copies not
			// needed are hidden.
			if (i < mTipNum - 1)
			{
				if (cloneTooltip != null)
				{
					pos = mToolTipObjTrans.localPosition;
					pos.x += (i + 1) * mOriginalSize.x;
					if (cloneTooltip.rootObj != null)
					{
						cloneTooltip.rootObj.transform.localPosition = pos;
						cloneTooltip.rootObj.SetActive(true);
					}
					if (cloneTooltip.bgTrans != null)
					{
						cloneTooltip.bgTrans.localScale = mBgTrans.localScale;
					}
					if (cloneTooltip.toolTipLabel != null && i + 1 < tooltipManager.mTextList.Count)
					{
						cloneTooltip.toolTipLabel.text = tooltipManager.mTextList[i + 1];
					}
				}
			}
			else
			{
				if (cloneTooltip != null && cloneTooltip.rootObj != null)
				{
					cloneTooltip.rootObj.SetActive(false);
				}
			}
		}

		// Swaps the template with the last visible copy. With three tips, the template (text 0)
		// moves to 2w, copy 1 (text 2) takes 0, and copy 0 (text 1) stays at w.
		if (mTipNum > 1 && mTipNum - 2 >= 0 && mTipNum - 2 < mCloneTooltipArray.Length)
		{
			Vector3 exchangePos = mToolTipObjTrans.localPosition;
			mToolTipObjTrans.localPosition = mCloneTooltipArray[mTipNum - 2].rootObj.transform.localPosition;
			mCloneTooltipArray[mTipNum - 2].rootObj.transform.localPosition = exchangePos;
		}
	}
	
	/// <summary>
	/// mHoverObject is set only when a hovered button was found in SetTooltipPos. Whenever the UI
	/// selection differs from it, the panel is hidden.
	/// </summary>
	void Update()
	{
		if (UICamera.selectedObject == mHoverObject)
			return;
		
		GameUIManager.instance.HideDefocusPanel("PBT_BagTips");
	}
	
	public override void OnRemove()
	{
		mWindow = null;
		mTrans = null;
		mBgTrans = null;
		mToolTipObjTrans = null;
		mHoverObject = null;
		mSellButton = null;
		mUseButton = null;
		mButtonsObj = null;
		mTooltipObj = null;

		mSellButtonLabel = null;
		mUseButtonLabel = null;
		mTooltipLabel = null;

		mTipNum = 0;
		mUIRoot = null;
		mCloneTooltipArray = null;
	}
	
	/// <summary>
	/// Clears the manager's stored tooltip data when the window closes.
	/// </summary>
	public override void OnClose()
	{
		UIBagTooltipManager tooltipManager = Singleton<UIBagTooltipManager>.GetInstance();
		tooltipManager.Clear();
	}
	
	private void OnCloseBtnClick(GameObject go) 
	{
		GameUIManager.instance.ShowWindow("PBT_BagTips", false);
	}
	
	private void OnUseBtnClick(GameObject go)
	{
		UIBagTooltipManager tooltipManager = Singleton<UIBagTooltipManager>.GetInstance();
		tooltipManager.UseGoods();
		GameUIManager.instance.ShowWindow("PBT_BagTips", false);
	}
	
	private void OnSellBtnClick(GameObject go)
	{
		UIBagTooltipManager tooltipManager = Singleton<UIBagTooltipManager>.GetInstance();
		tooltipManager.Try2SellGoods();
		GameUIManager.instance.ShowWindow("PBT_BagTips", false);
	}

	/// <summary>
	/// Sets the screen position of the window's top-left corner, then turns it into a world or
	/// local position. Resetting the template to zero first gives the copy offsets in OnShow a
	/// fixed origin.
	/// </summary>
	private void SetTooltipPos(GameObject hoveredObj = null)
	{
		mToolTipObjTrans.localPosition = Vector3.zero;

		if (UICamera.currentCamera != null)
		{
			if (hoveredObj == null)
			{
				hoveredObj = UICamera.selectedObject;
			}
				
			Vector3 pos = Vector3.zero;
			Vector2 hoverObejctSize = Vector2.zero;
			
			if (null != hoveredObj && null != hoveredObj.GetComponent<ExUIButton>() && null != mTrans)
			{
				ExUIButton button = hoveredObj.GetComponent<ExUIButton>();
				
				mHoverObject = hoveredObj;
				
				// The button's half size is the offset from its center, which WorldToScreenPoint
				// returns, to its edges.
				hoverObejctSize = button.size;
				hoverObejctSize.x = hoverObejctSize.x / 2;
				hoverObejctSize.y = hoverObejctSize.y / 2;
				
				pos = UICamera.currentCamera.WorldToScreenPoint(hoveredObj.transform.position);
				
				// When the root is not automatic, the button size and mSize are divided by
				// UIRoot.mScale before they are compared with Screen sizes.
				if (mUIRoot != null && !mUIRoot.automatic)
				{
					hoverObejctSize /= UIRoot.mScale;
					mSize.x /= UIRoot.mScale;
					mSize.y /= UIRoot.mScale;
				}

				// Several panels are centered horizontally: on a 1280 wide screen with width 900,
				// x = 190.
				if (mTipNum > 1)
				{
					pos.x =(Screen.width - mSize.x) / 2;
				}
				else if (mTipNum == 1)
				{
					// A single panel goes right of the button if it fits, else left of it, else at
					// the screen's left edge. With a button centered at x 1000 and half width 50,
					// a 300 wide tip on a 1280 screen has only 230 to the right, so x = 1000 - 50
					// - 300 = 650.
					if(Screen.width - pos.x - hoverObejctSize.x >= mSize.x)
					{
						pos.x = pos.x + hoverObejctSize.x;
					}
					else if(pos.x - hoverObejctSize.x - mSize.x >= 0)
					{
						pos.x = pos.x - hoverObejctSize.x - mSize.x;
					}
					else
					{
						pos.x = 0;
					}
				}

				// Screen y grows upward and pos.y is the top edge, so (height + size.y) / 2
				// centers the panel vertically. A single panel tries the button's top edge first,
				// then a position shifted up by its own height, then the center.
				if (mTipNum > 1)
				{
					pos.y = (Screen.height + mSize.y) / 2;
				}
				else if (mTipNum == 1)
				{
					if(pos.y + hoverObejctSize.y >= mSize.y)
					{
						pos.y = pos.y + hoverObejctSize.y;
					}
					else if(Screen.height - pos.y + hoverObejctSize.y >= mSize.y)
					{
						pos.y = pos.y - hoverObejctSize.y + mSize.y;
					}
					else
					{
						pos.y = (Screen.height + mSize.y)/ 2;
					}
				}
			}
			else
			{
				if (mUIRoot != null && !mUIRoot.automatic)
				{
					hoverObejctSize /= UIRoot.mScale;
					mSize.x /= UIRoot.mScale;
					mSize.y /= UIRoot.mScale;
				}
				
				pos.x =(Screen.width - mSize.x)/2;
				pos.y = (Screen.height + mSize.y)/ 2;
			}
			
			// Local x and y are rounded to whole units, and z is set to -300.
			mTrans.position = UICamera.currentCamera.ScreenToWorldPoint(pos);
			mPos = mTrans.localPosition;
			mPos.x = Mathf.Round(mPos.x);
			mPos.y = Mathf.Round(mPos.y);
			mPos.z = -300.0f;
			mTrans.localPosition = mPos;
		}
		else
		{
			// With no UI camera the mouse position is used and clamped so the window fits the
			// right and bottom edges, then shifted to center-origin coordinates. On a 1280x720
			// screen, mouse (1200, 100) with size (300, 350) gives (980, 350) and then (340, -10).
			mPos = Input.mousePosition;
			
			if (mPos.x + mSize.x > Screen.width)
			{
				mPos.x = Screen.width - mSize.x;
			}
			
			if (mPos.y - mSize.y < 0f)
			{
				mPos.y = mSize.y;
			}
			
			mPos.x -= Screen.width * 0.5f;
			mPos.y -= Screen.height * 0.5f;
			mTrans.localPosition = mPos;
		}
	}
}
