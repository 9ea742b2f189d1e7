/*
 * A Unity UI component showing one equipment slot on the gem panel. It looks up the item equipped
 * in the slot chosen by mGemSlotType and shows that item's icon, or the localized slot name when
 * nothing is equipped. It also owns up to four child UIGemSlot components for the gems set into
 * that item. Awake binds child widgets by path and creates the child slots. Each enable replays a
 * slide-in tween staggered by slot type and refreshes the icon, whose atlas may arrive later
 * through OnTypeIconComplete. Tab clicks go to the shared UIGemPanel, and the button shows a
 * tooltip built from the child slots.
 */
using UnityEngine;
using System.Text;

class UIEquip_GemSlot : MonoBehaviour
{
	/// <summary>
	/// Awake copies this into every child UIGemSlot and uses it for the label and icon, so it must
	/// be set through gemSlotType before Awake runs. A later change does not reach the children
	/// already created.
	/// </summary>
	protected Common.TGemSlotType mGemSlotType;
	protected ExUITab mTab;
	protected UIGemPanel mGemPanel;
	protected ExUIButton mButton;
	protected UISlicedSprite mTypeIcon;
	UILabel mLabel1;
	
	protected string mAtlasName = null;
	protected string mSpriteName = null;
	
	protected TweenPosition mUITweener;
	
	/// <summary>
	/// Index i holds the component on child TweenObj/it{i+2}. An entry stays null when that child
	/// is missing, and every loop over the array skips nulls.
	/// </summary>
	UIGemSlot[] mUIGemSlotList = new UIGemSlot[4];
	public Common.TGemSlotType gemSlotType
	{
		get{ return mGemSlotType;}
		set{  mGemSlotType = value; }
	}
	public UIGemPanel gemPanel
	{
		set
		{
			// The children are repointed and FlushProperty is called only when a different panel
			// is assigned. Setting the same panel again does nothing.
			if (mGemPanel != value)
			{
				mGemPanel = value;
				for (byte i = 0; i < 4; i++)
				{
					if (mUIGemSlotList[i] != null)
					{
						mUIGemSlotList[i].mGemPanel = mGemPanel;
					}
				}
				this.mGemPanel.FlushProperty();
			}	
		}
	}
	void Awake()
	{
		mTab = ObjectCommon.GetChildComponent< ExUITab > (gameObject,"TweenObj/b1");
		if(mTab!=null)
		{
			mTab.OnClickHandler = OnTabClick;
		}
		
		mUITweener = ObjectCommon.GetChildComponent< TweenPosition> (gameObject,"TweenObj");
		
		if(mUITweener!=null)
		{
			// Parks the tween object at its start position and hides it, so nothing shows until
			// OnEnable plays the slide-in.
			mUITweener.gameObject.transform.localPosition = mUITweener.from;
			mUITweener.gameObject.SetActive(false);
		}
		
		mButton = ObjectCommon.GetChildComponent<ExUIButton>(gameObject,"TweenObj/it1/b1");
		if(mButton != null )
		{
			mButton.OnButtonClick = OnButtonClick;
		}
		
		mTypeIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject,"TweenObj/it1/ss3");
		mLabel1 = ObjectCommon.GetChildComponent<UILabel>(gameObject,"TweenObj/it1/l1");
		if( mLabel1 != null)
		{
			mLabel1.text = GetSlotName();
		}
		
		// Children it2 to it5 map to indices 0 to 3, while it1 is the equipment icon group bound
		// above.
		for (byte i = 0; i < 4; i++)
		{
			string childpath = string.Format("TweenObj/it{0}",i+2);
			GameObject mChild = ObjectCommon.GetChild(gameObject, childpath,true);
			if ( mChild == null )  continue;
			mUIGemSlotList[i] = mChild.AddComponent<UIGemSlot>();
			mUIGemSlotList[i].mEquipGemSlot = this;
			mUIGemSlotList[i].mGemSlotType = mGemSlotType;
			mUIGemSlotList[i].mIndex = i;
			mUIGemSlotList[i].mGemPanel = mGemPanel;
			mUIGemSlotList[i].InitGemSlot();
		}
		UpdateTypeIcon();
	}
	void OnEnable()
	{
		if(mUITweener!=null)
		{
			mUITweener.gameObject.SetActive(true);
			mUITweener.gameObject.transform.localPosition = mUITweener.from;
			
			// Staggers the slide-in by slot type. A slot whose enum value is 3 starts after 0.15
			// s, so the slots cascade in order.
			float _delay = (int)mGemSlotType * 0.05f;
			// Invoke finds the method by its name string, so renaming SetUITweenerBegin would
			// silently stop the tween.
			Invoke("SetUITweenerBegin",_delay);
		}
		UpdateTypeIcon();
	}
	void SetUITweenerBegin()
	{
		if(mUITweener!=null)
		{
			UITweener.Begin<TweenPosition>(mUITweener.gameObject, mUITweener.duration);
		}
	}
	void OnDisable()
	{
		// An atlas name is recorded only when SetEquipIconName found an equipped item. An empty
		// slot therefore has nothing to release.
		if(mTypeIcon == null 
			|| string.IsNullOrEmpty(mAtlasName))
		{
			return;
		}
		
		UIResourceManager.instance.ReduceAtlasCount(mTypeIcon, mAtlasName);
	}
	void OnDestroy()
	{
		if(mTab!=null)
		{
			mTab.OnClickHandler = null;
			mTab = null;
		}
	}
	
	/// <summary>
	/// Clears the icon and shows the slot-name label, then records the equipped item's atlas and
	/// sprite names. It returns false with both names cleared when the slot is empty, which leaves
	/// the label visible.
	/// </summary>
	bool SetEquipIconName()
	{
		if(mTypeIcon!=null)
		{
			mTypeIcon.atlas = null;
			mTypeIcon.spriteName = null;
		}
		
		if( mLabel1 != null)
		{
			mLabel1.gameObject.SetActive(true);
		}
		GameItem mItem = GetSlotEquip();
		if(mItem == null)
		{
			mAtlasName = null;
			mSpriteName = null;
			return false;
		}
		
		mAtlasName = mItem.baseItem.m_Atlas;
		mSpriteName = mItem.baseItem.m_Icon;
		return true;
	}
	
	void UpdateTypeIcon()
	{
		if(!SetEquipIconName())
			return;
		// The ss5 sprite is hidden only when an item is equipped, because the method returned
		// above otherwise.
		UISlicedSprite reSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject,"TweenObj/it1/ss5");
		if( reSprite != null)
		{
			reSprite.gameObject.SetActive(false);
		}
		
		// The atlas can come back null while it loads, and OnTypeIconComplete then finishes the
		// assignment. When it comes back at once, the icon is applied right here and the label
		// hidden.
		UIAtlas atlas = UIResourceManager.instance.GetAtlasResource(mAtlasName, 
																	mTypeIcon,
																	OnTypeIconComplete);
		
		if(atlas != null && mTypeIcon!=null)
		{
			mTypeIcon.atlas = atlas;
			mTypeIcon.spriteName = mSpriteName;
			if( mLabel1 != null)
			{
				mLabel1.gameObject.SetActive(false);
			}
		}
	}
	void OnTypeIconComplete(AssetCollectDepEx assetDep)
	{
		if( mTypeIcon == null)
			return;
		
		// Re-reads the equipped item only when a name is missing. If the slot is now empty, the
		// callback leaves the icon cleared.
		if(string.IsNullOrEmpty(mAtlasName) || string.IsNullOrEmpty(mSpriteName))
		{
			if(!SetEquipIconName())
				return;
		}
		// No callback is passed here, so this second lookup cannot schedule yet another completion
		// call.
		UIAtlas atlas = UIResourceManager.instance.GetAtlasResource(mAtlasName, 
																	mTypeIcon,
																	null);
		mTypeIcon.atlas = atlas;
		mTypeIcon.spriteName = mSpriteName;
		if( mLabel1 != null)
		{
			mLabel1.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Writes the tab state only when it differs from the current pressed state.
	/// </summary>
	public void SetTabPressed(bool pressed)
	{
		if( mTab != null && mTab.isPressed != pressed)
		{			
			mTab.pressed = pressed;
		}
	}
	void OnTabClick()
	{
		if(mGemPanel!=null)
		{	
			// The slot type, cast to a byte, is the tab id the panel receives.
			mGemPanel.SetTabClick((byte)mGemSlotType);
		}
	}
	void OnButtonClick()
	{
		GameUITooltip.ShowTextEx(GetEquipToolTip(), string.Empty , Common.TItemClass.White, null);
	}
	/// <summary>
	/// Indices 0 to 3 return the stored entry, which may be null if that child was missing. Any
	/// larger index returns null.
	/// </summary>
	public UIGemSlot GetGemSlot(byte index)
	{
		if(index <4)
		{
			return mUIGemSlotList[index] ;
		}
		else 
		{
			return null;
		}
	}
	
	
	/// <summary>
	/// Weapon and shield are read from the Handling inventory's right and left hand slots. Every
	/// other type is read from the Equipment inventory, and an unhandled type yields null.
	/// </summary>
	protected GameItem GetSlotEquip()
	{
		switch(mGemSlotType) {
		case Common.TGemSlotType.GemSlotWeapon://武器
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Handling, (int)SLOTTYPE.THandSlot.Right);
			}
		case Common.TGemSlotType.GemSlotHead://头盔
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Head);
			}
		case Common.TGemSlotType.GemSlotShield://盾
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Handling, (int)SLOTTYPE.THandSlot.Left);
			}
		case Common.TGemSlotType.GemSlotNecklace://项链
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Necklace);
			}
		case Common.TGemSlotType.GemSlotChest://盔甲
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Chest);
			}
		case Common.TGemSlotType.GemSlotArms://护肩
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Arms);
			}
		case Common.TGemSlotType.GemSlotWristL://左护腕
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristl);
			}
		case Common.TGemSlotType.GemSlotWristR://右护腕
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristr);
			}
		case Common.TGemSlotType.GemSlotFingerL://左戒指
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingel);
			}
		case Common.TGemSlotType.GemSlotFingerR://右戒指
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingerr);
			}
		case Common.TGemSlotType.GemSlotLegs://护腿
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Legs);
			}
		case Common.TGemSlotType.GemSlotFeet://靴子
			{
				return InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Feet);
			}
		default:
			{
				return null;
			}
		}
	}
	
	/// <summary>
	/// Each localized string key is spelled like the enum member it belongs to. An unhandled type
	/// yields an empty string, which Awake then puts in the label.
	/// </summary>
	protected string GetSlotName()
	{
		switch(mGemSlotType) 
		{
		case Common.TGemSlotType.GemSlotWeapon://武器
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotWeapon");
			}
		case Common.TGemSlotType.GemSlotHead://头盔
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotHead");
			}
		case Common.TGemSlotType.GemSlotShield://盾
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotShield");
			}
		case Common.TGemSlotType.GemSlotNecklace://项链
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotNecklace");
			}
		case Common.TGemSlotType.GemSlotChest://盔甲
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotChest");
			}
		case Common.TGemSlotType.GemSlotArms://护肩
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotArms");
			}
		case Common.TGemSlotType.GemSlotWristL://左护腕
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotWristL");
			}
		case Common.TGemSlotType.GemSlotWristR://右护腕
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotWristR");
			}
		case Common.TGemSlotType.GemSlotFingerL://左戒指
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotFingerL");
							}
		case Common.TGemSlotType.GemSlotFingerR://右戒指
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotFingerR");
							}
		case Common.TGemSlotType.GemSlotLegs://护腿
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotLegs");
			}
		case Common.TGemSlotType.GemSlotFeet://靴子
			{
				return GalsaTix.StringManagerParser.instance().
									GetStaticStringVal("GemSlotFeet");
			}
		default:
			{
				return string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Builds the tooltip in three parts: a yellow-tagged line pairing the "GemSlotName" caption
	/// with this slot's name, then the enchase header and one gem name per line, then the property
	/// header and one gem property per line. Null child slots are skipped in both lists.
	/// </summary>
	protected string GetEquipToolTip()
	{
		StringBuilder sb = new StringBuilder();
	
		sb.Length = 0;
		
		sb.AppendFormat("<S=TextYellow>{0}：{1}</S>\n ", 
						GalsaTix.StringManagerParser.instance().
							GetStaticStringVal("GemSlotName"),
						GetSlotName());
		
		sb.AppendFormat("\n{0}\n",
						GalsaTix.StringManagerParser.instance().
							GetStaticStringVal("GemEnchaseInfo"));

		for (int j = 0; j < mUIGemSlotList.Length; j++)
		{
			if ( mUIGemSlotList[j] == null) continue;
			sb.AppendFormat("{0}\n", mUIGemSlotList[j].GetGemName());
		}	

		sb.AppendFormat(" \n{0}\n",
						GalsaTix.StringManagerParser.instance().
							GetStaticStringVal("GemPropertyInfo"));
			
			
		for (int j = 0; j < mUIGemSlotList.Length; j++)
		{
			if ( mUIGemSlotList[j] == null) continue;
			sb.AppendFormat("{0}\n", mUIGemSlotList[j].GetGemProperty());
		}
		return sb.ToString();
	}
}
