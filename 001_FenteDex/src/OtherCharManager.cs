/*
 * Decodes another character's data from a bit stream and builds a 3D preview of that character.
 * Serial reads three 64-bit visual property words, a counted list of equipment records, identity,
 * level and score fields, and then property arrays whose sizes come from enum counts; SerialGem
 * reads a separate counted list of slot records. OnCharacterGenerate starts a PlayerSpawn from the
 * decoded visual properties. When loading completes, OnCharacterCreated parents the model, plays a
 * stand animation for the race, equips a weapon saved before the model existed and shows the
 * avatar preview in the character information window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZenraLix;
using Common;
using T3Sheets;
using FenteDex;

public class OtherCharManager
{
	/// <summary>
	/// Parallel lists filled by Serial: entry i of each list describes the same record.
	/// </summary>
	public List<uint> inventoryId;
	public List<uint> refSlot;
	public List<uint> itemSheetId;
	public List<uint> slot;
	public List<uint> vitalizeLevel;
	/// <summary>
	/// Raw visual property words read from the stream, then copied into the matching unions.
	/// </summary>
	public UInt64 vpaValue = 0;
	public UInt64 vpbValue = 0;
	public UInt64 vpcValue = 0;

	public UInt64 charId;
	public uint sheetId;
	public string charName;
	public uint roleType;
	public uint level;
	public uint battleScore;
	public uint[] characteristics;
	public uint[] characterScores;
	public uint[] characterBattlePro;
	public uint[] characterSpecialFroce;
	public uint[] characterSpecialResistent;

	public VisualPropertyInfo.UnionVPA VisualPropA = new VisualPropertyInfo.UnionVPA ();
	public VisualPropertyInfo.UnionVPB VisualPropB = new VisualPropertyInfo.UnionVPB ();
	public VisualPropertyInfo.UnionVPC VisualPropC = new VisualPropertyInfo.UnionVPC ();
	public VisualPropertyInfo vpInfo = new VisualPropertyInfo ();
	protected PlayerSpawn mCharacterSpawn;
	protected GameObject go;
	private ExStaticWeapon mWeapon;
	private ItemSheet mWeaponSheet;

	/// <summary>
	/// The read order must match the sender exactly, because the stream carries no field names;
	/// each call replaces the lists and arrays instead of appending to them.
	/// </summary>
	public void Serial (ref BitMemStream stream)
	{
		stream.SerialUInt64 (ref vpaValue);
		stream.SerialUInt64 (ref vpbValue);
		stream.SerialUInt64 (ref vpcValue);
		VisualPropA.VProperty64 = vpaValue;
		VisualPropB.VProperty64 = vpbValue;
		VisualPropC.VProperty64 = vpcValue;
		// The record count comes first; each record is five uint values, in the order inventory,
		// reference slot, item sheet, slot, vitalize level.
		uint invSize = 0;
		stream.Serial ( ref invSize );
		inventoryId = new List<uint> ();
		refSlot = new List<uint> ();
		itemSheetId = new List<uint> ();
		slot = new List<uint> ();
		vitalizeLevel = new List<uint> ();
		for (uint i = 0; i < invSize; i++)
		{
			uint inventoryTemp = 0;
			uint refSlotTemp = 0;
			uint itemSheetIdTemp = 0;
			uint slotTemp = 0;
			uint vitalizeLevelTemp = 0;

			stream.Serial (ref inventoryTemp);
			stream.Serial (ref refSlotTemp);
			stream.Serial (ref itemSheetIdTemp);
			stream.Serial (ref slotTemp);
			stream.Serial (ref vitalizeLevelTemp);

			inventoryId.Add (inventoryTemp);
			refSlot.Add (refSlotTemp);
			itemSheetId.Add (itemSheetIdTemp);
			slot.Add (slotTemp);
			vitalizeLevel.Add (vitalizeLevelTemp);
		}
		stream.SerialUInt64 (ref charId);
		stream.Serial (ref sheetId);
		stream.SerialUnicodeString ( ref charName );
		stream.Serial (ref roleType);
		stream.Serial (ref level);
		stream.Serial (ref battleScore);

		characteristics = new uint[(int)(TLargePropertyIndex.NB_LARGE_PROPERTY)];
		characterScores = new uint[(int)(TLargePropertyScoreIndex.NB_LARGE_PROPERTY_SCORE)];
		characterBattlePro = new uint[(int)(TDetailPropertyIndex.NB_DETAIL_PROPERTY)];
		// The special arrays hold only indices from Min up to NB_SPECIAL_PROPERTY, shifted down by
		// Min. Example: with Min 3 and a count of 10, seven values are read and index 3 is stored
		// at position 0.
		characterSpecialFroce = new uint[(int)(TSpecialPropertyIndex.NB_SPECIAL_PROPERTY) - (int)(TSpecialPropertyIndex.Min)];
		characterSpecialResistent = new uint[(int)(TSpecialPropertyIndex.NB_SPECIAL_PROPERTY) - (int)(TSpecialPropertyIndex.Min)];
		
        for (int i = 0; i < (int)(TLargePropertyIndex.NB_LARGE_PROPERTY); i++)
        {
            stream.Serial(ref characteristics[i]);
        }
        
        for (int i = 0; i < (int)(TLargePropertyScoreIndex.NB_LARGE_PROPERTY_SCORE); i++)
        {
            stream.Serial(ref characterScores[i]);
        }
        
        for (int i = 0; i < (int)(TDetailPropertyIndex.NB_DETAIL_PROPERTY); i++)
        {
            stream.Serial(ref characterBattlePro[i]);
        }
        
        int preSpecialPropOffset = (int)(TSpecialPropertyIndex.Min);
        for (int i = (int)(TSpecialPropertyIndex.Min); i < (int)(TSpecialPropertyIndex.NB_SPECIAL_PROPERTY); i++)
        {
            stream.Serial(ref characterSpecialFroce[i - preSpecialPropOffset]);
        }
        
        // Resistances use the same shift as the force values.
        preSpecialPropOffset = (int)(TSpecialPropertyIndex.Min);
        for (int i = (int)(TSpecialPropertyIndex.Min); i < (int)(TSpecialPropertyIndex.NB_SPECIAL_PROPERTY); i++)
        {
            stream.Serial(ref characterSpecialResistent[i - preSpecialPropOffset]);
        }
	}

	public uint vecSize = 0;

	public List<uint> slotType;
	public List<uint> slotIndex;
	public List<bool> slotEnable;
	public List<uint> slotSheet;

	/// <summary>
	/// Reads vecSize, then that many records of type, index, enable flag and sheet; the stream
	/// overwrites the defaults set before each read.
	/// </summary>
	public void SerialGem(ref BitMemStream stream)
	{
		slotType = new List<uint>();
		slotIndex = new List<uint>();
		slotEnable = new List<bool>();
		slotSheet = new List<uint>();
		
		stream.Serial( ref vecSize );
		
		for (int i = 0; i < vecSize; ++i)
		{
			uint m_SlotType = (uint)ItemDefine.SlotType.SLOT_TYPE_WAR;
			uint m_SlotIndex = (uint)ItemDefine.SlotIndex.SLOT_INDEX_WAR_GEM;
			bool m_Enable = false;
			uint m_SlotSheet = 0;
			
			stream.Serial( ref m_SlotType );
			stream.Serial( ref m_SlotIndex );
			stream.Serial( ref m_Enable );
			stream.Serial( ref m_SlotSheet );
			
			slotType.Add( m_SlotType );
			slotIndex.Add( m_SlotIndex );
			slotEnable.Add( m_Enable );
			slotSheet.Add( m_SlotSheet );
		}
	}

	/// <summary>
	/// Any earlier spawn is destroyed first. The callbacks are assigned before UpdateVPA and
	/// UpdateVPC run with the decoded unions and zeroed ones, so weapon changes reported during the
	/// updates reach ChangeWeaponInfo. Sex and race for the spawn come from VisualPropC.
	/// </summary>
	public void OnCharacterGenerate (CharacterSheet sheet)
	{
		if (mCharacterSpawn != null)
		{
			mCharacterSpawn.Destroy ();
			mCharacterSpawn.Reset ();
		}

		mCharacterSpawn = new PlayerSpawn ();
		// Registering before CreateWithConfig makes sure OnCharacterCreated runs when loading
		// completes.
		mCharacterSpawn.RegisterLoadCompleteEvent (OnCharacterCreated);
		VisualPropertyInfo.UnionVPA vpa;
		vpa = new VisualPropertyInfo.UnionVPA ();
		vpa.VProperty64 = 0;

		VisualPropertyInfo.UnionVPC vpc;
		vpc = new VisualPropertyInfo.UnionVPC ();
		vpc.VProperty64 = 0;

		vpInfo.OnChangeEquipmentInfo = ChangeEquipInfo;
		vpInfo.OnChangeWeaponInfo = ChangeWeaponInfo;
		vpInfo.OnUpdateShowInfo = UpdateShowInfo;

		vpInfo.UpdateVPA (VisualPropA, vpa, false);
		vpInfo.UpdateVPC (VisualPropC, vpc, true);

		mCharacterSpawn.CreateWithConfig ((ESex)VisualPropC.Sex, (ERace)VisualPropC.Race, vpInfo, EntityType.Player,
		                                  true, true, false, false);
	}

	/// <summary>
	/// Before the model exists, only the sheet is kept for OnCharacterCreated to equip; after that,
	/// the weapon is equipped at once. Each call replaces mWeapon.
	/// </summary>
	void ChangeWeaponInfo (ItemSheet itemSheet, ItemSheet.S_StaticFX fx)
	{
		mWeapon = new ExStaticWeapon();
		if ( go == null )
		{
			mWeaponSheet = itemSheet;
		}
		else
		{
			mWeapon.EquipInstance( itemSheet, go.transform, true );
		}
	}
	
	void ChangeEquipInfo (string partName, string modelName, string[] colorName)
	{

	}
	
	void UpdateShowInfo ()
	{
		
	}

	private void OnCharacterCreated()
	{
		if (mCharacterSpawn == null)
		{
			return;
		}

		// It unregisters itself first, so a later completion does not run this setup again.
		mCharacterSpawn.UnRegisterLoadCompleteEvent (OnCharacterCreated);

		go = mCharacterSpawn.Generate ();
		if (go == null)
		{
			return;
		}
		
		//设置绘制层级
		go.transform.parent = FenteDex.Singleton<CharacterSpawnManager>.GetInstance ().getmRoot ().transform;
		

		//播放默认动作
		CAnimationSheet sheet = CharacterEntity.GetAnimationSheet ( 
		                          (ERole)(VisualPropC.Race),
		                          (ESex) VisualPropC.Sex );
		if (sheet != null)
		{
			CAnimationNameSheet ns = sheet.GetAnimation (MBEHAV.EMode.NORMAL, TAnimStateStateId.Stand);
			if (ns != null && go.animation [ns.AnimaitonName] != null)
			{
				// The speed goes to the clip named by the animation sheet, while the clip played
				// below is chosen by race.
				go.animation [ns.AnimaitonName].speed = ns.AnimationSpeed;

				// Only Human, Immortal and Ogre get a looping stand clip; any other race returns
				// here and skips the weapon, avatar and window setup.
				switch ( (ERace)VisualPropC.Race )
				{
				case ERace.Human:
					if ( go.animation != null )
					{
						go.animation.Play ( "stand_R" );
						go.animation.wrapMode = WrapMode.Loop;
					}				
					break;
				case ERace.Immortal:
					if ( go.animation != null )
					{
						go.animation.Play ( "stand_X" );
						go.animation.wrapMode = WrapMode.Loop;
					}				
					break;
				case ERace.Ogre:
					if ( go.animation != null )
					{
						go.animation.Play ( "stand_Y" );
						go.animation.wrapMode = WrapMode.Loop;
					}
					break;
				default:
					return;
				}
			}
		}

		// Equips the weapon saved while the model did not exist yet; both values must be set.
		if (mWeapon != null && mWeaponSheet != null)
		{
			mWeapon.EquipInstance(mWeaponSheet, go.transform, true);
		}
		Singleton<AvatarManager>.GetInstance().InitAvatar(go,LayerMask.NameToLayer ("User"),false);

		// If the window, its Anchor/Window child or the sprite is missing, the method ends quietly
		// before the preview is attached.
		GameUIPanelBase currentItemInfoEquipWindow = GameUIManager.instance.GetWindow ("PCI_CharacterInformation");
		if (currentItemInfoEquipWindow == null || currentItemInfoEquipWindow.gameObject == null)
		{
			return;
		}
		GameObject window = ObjectCommon.GetChild (currentItemInfoEquipWindow.gameObject, "Anchor/Window",true);
		if (window == null)
		{
			return;
		}

		UISlicedSprite mOColorPicture = ObjectCommon.AddChildComponent<UISlicedSprite>(window,"lv1/equip/Renwuguadian");
		if (mOColorPicture == null)
		{
			return;
		}
		Singleton<AvatarManager>.GetInstance().AddUserAvatarSprite(mOColorPicture, "playerAvatar");
		Singleton<AvatarManager>.GetInstance().CreateUserAvatarPreview(mOColorPicture);

	}

	/// <summary>
	/// Clears the saved weapon and destroys the spawn; mCharacterSpawn must already have been set
	/// by OnCharacterGenerate.
	/// </summary>
	public void clear()
	{
		this.mWeapon = null;
		this.mWeaponSheet = null;
        this.mCharacterSpawn.Destroy();
        mCharacterSpawn.Reset();
	}


}
