/*
 * Drives one equipment row of the gem window: an equipment icon, or the slot's name when nothing
 * is equipped, plus four gem sockets. Awake attaches a UIOtherCharItem to the icon and a
 * UIOtherCharacterGemSlot to each socket child. Each time the row is enabled, it reloads the other
 * character's parallel lists from the game client and refreshes both parts. FlushEuipIcon maps the
 * row's TGemSlotType to an inventory and reference slot, and FlushGem fills each socket from the
 * slot lists. mGemSlotType must be set before the row is enabled, because OnEnable uses it.
 */
using System.Collections.Generic;
using Common;
using T3Sheets;
using UnityEngine;

internal class UIOtherGemEquip : MonoBehaviour
{
	private void Awake()
	{
		this.mLabel1 = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "TweenObj/it1/l1");
		this.goIcon = ObjectCommon.GetChild(base.gameObject, "TweenObj/it1", true);
		if (this.goIcon != null)
		{
			this.equipts = this.goIcon.AddComponent<UIOtherCharItem>();
			if (this.equipts != null)
			{
				// ss3 under it1 is required here, because its sprite becomes the equipment icon.
				GameObject child = ObjectCommon.GetChild(base.gameObject, "TweenObj/it1/ss3", true);
				this.equipts.spirteIcon = child.GetComponent<UISlicedSprite>();
			}
		}
		this.InitList();
		for (byte gemIndex = 0; gemIndex < 4; gemIndex += 1)
		{
			// Socket n (0 to 3) lives at TweenObj/it{n+2}, so the sockets are it2 to it5; a
			// missing child leaves that entry null.
			string strPath = string.Format("TweenObj/it{0}", gemIndex + 2);
			GameObject gemSlotObj = ObjectCommon.GetChild(base.gameObject, strPath, true);
			if (!(gemSlotObj == null))
			{
				this.mUIGemSlotList[gemIndex] = gemSlotObj.AddComponent<UIOtherCharacterGemSlot>();
			}
		}
	}

	private void OnEnable()
	{
		// Reloads the lists on every enable, so reactivating a row reads them again before
		// drawing.
		this.InitList();
		this.FlushIcon();
	}

	private void OnDisable()
	{
		// The equipment icon stays empty after disable until the next OnEnable refills it.
		this.equipts.ClearItem();
		this.equipts.Clear();
	}

	public void FlushEuipIcon()
	{
		TGemSlotType tgemSlotType = this.mGemSlotType;
		bool iconFound = false;
		if (this.equipts != null)
		{
			// -1 means no mapping. A type outside the switch matches neither branch below, so the
			// label falls back to GetSlotName, which returns an empty string for such a type.
			int targetRefSlot = -1;
			int targetInventoryId = -1;
			switch (tgemSlotType)
			{
			case TGemSlotType.GemSlotWeapon:
				targetRefSlot = 0;
				targetInventoryId = 0;
				break;
			case TGemSlotType.GemSlotHead:
				targetRefSlot = 1;
				// GemSlotHead uses inventory 2 with reference slot 1, while GemSlotShield uses
				// inventory 0 with the same reference slot 1.
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotShield:
				targetRefSlot = 1;
				targetInventoryId = 0;
				break;
			case TGemSlotType.GemSlotNecklace:
				targetRefSlot = 5;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotChest:
				targetRefSlot = 6;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotArms:
				targetRefSlot = 7;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotWristL:
				targetRefSlot = 8;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotWristR:
				targetRefSlot = 9;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotFingerL:
				targetRefSlot = 13;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotFingerR:
				targetRefSlot = 14;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotLegs:
				targetRefSlot = 15;
				targetInventoryId = 2;
				break;
			case TGemSlotType.GemSlotFeet:
				targetRefSlot = 18;
				targetInventoryId = 2;
				break;
			}
			if (this.equipts == null)
			{
				return;
			}
			// The icon and label are cleared first, so the row shows only what this search finds.
			this.equipts.ClearItem();
			this.mLabel1.text = string.Empty;
			if (targetInventoryId == 0)
			{
				for (int i = 0; i < 2; i++)
				{
					// inventoryId, refSlot and itemSheetId are parallel lists in which entry j
					// describes one item, so refSlot and itemSheetId need at least
					// inventoryId.Count entries.
					for (int j = 0; j < this.inventoryId.Count; j++)
					{
						if (this.inventoryId[j] == (uint)targetInventoryId && this.refSlot[j] == (uint)targetRefSlot)
						{
							ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(this.itemSheetId[j]);
							// A sheet ID with no sheet ends the method with the icon cleared and
							// the label empty.
							if (itemSheet == null || this.equipts == null)
							{
								return;
							}
							this.equipts.FlushItemIcon(itemSheet.m_Atlas, itemSheet.m_Icon, false);
							iconFound = true;
							break;
						}
					}
				}
			}
			else if (targetInventoryId == 2)
			{
				for (int k = 0; k < 23; k++)
				{
					for (int l = 0; l < this.inventoryId.Count; l++)
					{
						if (this.inventoryId[l] == (uint)targetInventoryId && this.refSlot[l] == (uint)targetRefSlot)
						{
							ItemSheet itemSheet2 = SheetManager.GetInstance().GetItemSheet(this.itemSheetId[l]);
							if (itemSheet2 == null || this.equipts == null)
							{
								return;
							}
							this.equipts.FlushItemIcon(itemSheet2.m_Atlas, itemSheet2.m_Icon, false);
							iconFound = true;
							break;
						}
					}
				}
			}
			// When no item matches, the row shows the slot's localized name instead of an icon.
			if (!iconFound)
			{
				this.mLabel1.text = this.GetSlotName();
			}
		}
	}

	public TGemSlotType gemSlotType
	{
		get
		{
			return this.mGemSlotType;
		}
		set
		{
			this.mGemSlotType = value;
		}
	}

	/// <summary>
	/// Pulls every other-character list from the game client singleton; vecSize is the entry count
	/// FlushGem scans in the slot lists.
	/// </summary>
	private void InitList()
	{
		this.inventoryId = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.inventoryId;
		this.refSlot = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.refSlot;
		this.itemSheetId = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.itemSheetId;
		this.slot = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.slot;
		this.vitalizeLevel = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.vitalizeLevel;
		this.vecSize = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.vecSize;
		this.slotType = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.slotType;
		this.slotIndex = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.slotIndex;
		this.slotEnable = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.slotEnable;
		this.slotSheet = FenteDex.Singleton<FenteDex.GameClient>.GetInstance().otherchar.slotSheet;
	}

	protected string GetSlotName()
	{
		// Each of the twelve slot types looks up a string key of the same name; any other type
		// gives an empty string.
		switch (this.mGemSlotType)
		{
		case TGemSlotType.GemSlotWeapon:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotWeapon");
		case TGemSlotType.GemSlotHead:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotHead");
		case TGemSlotType.GemSlotShield:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotShield");
		case TGemSlotType.GemSlotNecklace:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotNecklace");
		case TGemSlotType.GemSlotChest:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotChest");
		case TGemSlotType.GemSlotArms:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotArms");
		case TGemSlotType.GemSlotWristL:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotWristL");
		case TGemSlotType.GemSlotWristR:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotWristR");
		case TGemSlotType.GemSlotFingerL:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotFingerL");
		case TGemSlotType.GemSlotFingerR:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotFingerR");
		case TGemSlotType.GemSlotLegs:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotLegs");
		case TGemSlotType.GemSlotFeet:
			return GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemSlotFeet");
		default:
			return string.Empty;
		}
	}

	public void FlushGem()
	{
		TGemSlotType tgemSlotType = this.mGemSlotType;
		if (this.equipts != null)
		{
			for (int i = 0; i < 4; i++)
			{
				// Scans the slot entries from last to first, so when a (type, index) pair appears
				// twice the later entry wins. With vecSize 0, the unsigned 0 - 1 wraps to
				// 4294967295, which the unchecked cast turns into -1, so the loop does not run.
				for (int j = (int)(this.vecSize - 1u); j >= 0; j--)
				{
					// slotType, slotIndex, slotEnable and slotSheet are parallel lists and need at
					// least vecSize entries.
					if (this.slotType[j] == (uint)tgemSlotType && this.slotIndex[j] == (uint)i && this.mUIGemSlotList[i] != null)
					{
						ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(this.slotSheet[j]);
						this.mUIGemSlotList[i].mGemSlotType = (TGemSlotType)this.slotType[j];
						this.mUIGemSlotList[i].mIndex = (byte)this.slotIndex[j];
						this.mUIGemSlotList[i].mEnable = this.slotEnable[j];
						if (itemSheet != null)
						{
							this.mUIGemSlotList[i].mItemSheet = itemSheet;
						}
						else
						{
							// A sheet ID with no sheet leaves mItemSheet null, so the socket draws
							// as empty and is left out of the panel totals.
							this.mUIGemSlotList[i].mItemSheet = null;
						}
						this.mUIGemSlotList[i].mSheetID = this.slotSheet[j];
						this.mUIGemSlotList[i].FlushGemIcon();
						break;
					}
					// Each non-matching entry shows the lock marker on socket i before the scan
					// goes on; a later match redraws the socket through FlushGemIcon.
					if (this.mUIGemSlotList[i] != null)
					{
						this.mUIGemSlotList[i].FlushLockIcon();
					}
				}
			}
		}
	}

	public void FlushIcon()
	{
		// The equipment icon is refreshed first, then the sockets; both steps do nothing when
		// equipts is null.
		this.FlushEuipIcon();
		this.FlushGem();
	}

	public UIOtherCharacterGemSlot GetGemSlot(byte index)
	{
		// Index 4 or above returns null, which callers such as FlushProperty skip.
		if (index < 4)
		{
			return this.mUIGemSlotList[index];
		}
		return null;
	}

	public TGemSlotType mGemSlotType;

	public UIOtherCharacterGemPanel mGemPanel;

	private UILabel mLabel1;

	private UIOtherCharItem equipts;

	public List<uint> inventoryId;

	public List<uint> refSlot;

	public List<uint> itemSheetId;

	public List<uint> slot;

	public List<uint> vitalizeLevel;

	public uint vecSize;

	public List<uint> slotType;

	public List<uint> slotIndex;

	public List<bool> slotEnable;

	public List<uint> slotSheet;

	private GameObject goIcon;

	private UIOtherCharacterGemSlot[] mUIGemSlotList = new UIOtherCharacterGemSlot[4];
}
