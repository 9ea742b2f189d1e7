/*
 * CAttackInfo carries the values of one hit. CAttack holds an attack sheet and builds its seven
 * AnimationFxSet parts from sheet names through SheetManager. CAttackListEntry pairs an ID sheet
 * with its attack and compares by ID alone. CAttackList builds entries from an AttackListSheet and
 * finds attacks by spell ID and level with fallbacks. CAttackListManager loads every "attack_list"
 * sheet once and keys each list by the spell ID of its first entry; Init must run before Load,
 * Clear or lookups, as it creates the map.
 */
using System;
using Common;
using T3Sheets;

namespace FenteDex
{
	public struct CAttackInfo
	{
		public UInt32					Intensity;
		public UInt32					PhysicalImpactIntensity;
		public BODY.TBodyPart			Localisation;
		public HITTYPE.THitType			HitType;
		public DMGTYPE.EDamageType		DamageType;
		public BODY.TSide				Side;

		/// <summary>
		/// Returns every field to zero or a fixed enum member.
		/// </summary>
		public void Reset()
		{
			Intensity = 0;
			PhysicalImpactIntensity = 0;
			Localisation = BODY.TBodyPart.NbBodyParts;
			HitType = HITTYPE.THitType.Undefined;
			DamageType = DMGTYPE.EDamageType.UNDEFINED;
			Side = BODY.TSide.Left;
		}
	}
	
	public class CAttack
	{
		public CAttackSheet				Sheet;

		public AnimationFxSet			AttackBeginFX;
		public AnimationFxSet			AttackLoopFX;
		public AnimationFxSet			AttackEndFX;
		public AnimationFxSet			AttackStaticObjectCastFX;
		public AnimationFxSet			AttackFailFX;
		public AnimationFxSet			ProjectileFX;
		public AnimationFxSet			ImpactFX;

		public CAttack()
		{
			
		}
		
		/// <summary>
		/// A null sheet leaves all fields as they were. Otherwise the seven parts are nulled first,
		/// so BuildAttackPart allocates fresh sets instead of re-initialising earlier ones.
		/// </summary>
		public void	Init(CAttackSheet sheet)	
		{
			if(sheet == null)
			{
				return;
			}	
			
			AttackBeginFX = null;
			AttackLoopFX = null;
			AttackEndFX = null;
			AttackStaticObjectCastFX = null;
			AttackFailFX = null;
			ProjectileFX = null;
			ImpactFX = null;
			
			Sheet = sheet;
			BuildAttackPart(Sheet.AttackBeginFX, ref AttackBeginFX);
			BuildAttackPart(Sheet.AttackLoopFX, ref AttackLoopFX);
			BuildAttackPart(Sheet.AttackEndFX, ref AttackEndFX);
			BuildAttackPart(Sheet.AttackStaticObjectCastFX, ref AttackStaticObjectCastFX);
			BuildAttackPart(Sheet.AttackFailFX, ref AttackFailFX);			
			BuildAttackPart(Sheet.projectileFX, ref ProjectileFX);
			BuildAttackPart(Sheet.ImpactFX, ref ImpactFX);
		}

		/// <summary>
		/// An empty name or an unknown sheet leaves fxSet unchanged, which after Init means null.
		/// An existing set is reused and re-initialised.
		/// </summary>
		public void	BuildAttackPart(String sheetName, ref AnimationFxSet fxSet)
		{
			if(String.IsNullOrEmpty(sheetName) == false)
			{
				AnimationFxSetSheet set = SheetManager.GetInstance().GetAnimationFxSetSheet(sheetName);
				if(set != null)
				{
					if(fxSet == null)
					{
						fxSet = new AnimationFxSet();
					}
					fxSet.Init(set);
				}
			}
		}
	}
	
	public class CAttackListEntry
	{
		public CAttackIDSheet				ID;			// ID, level et type d'attaque (melee, distance, magie)
		public CAttack						Attack;		// pointeur sur l'attaque correspondante
		
		public CAttackListEntry()
		{
			ID = new CAttackIDSheet();
			Attack = new CAttack();
		}
		
		public CAttackListEntry(CAttackIDSheet id)
		{
			ID = id;
			Attack = new CAttack();
		}
		
		public override bool Equals(object o)
		{
			CAttackListEntry other = o as CAttackListEntry;
			// The null check keeps == from being reached with a null operand.
			if(!ReferenceEquals(other, null))
			{
				return (this == other);
			}
			return false;
		}
		
		// But if you override Equals, always remember to override GetHashCode too !
		public override int GetHashCode()
		{
			// All entries share one hash code, so equal entries hash alike and hashed collections
			// compare every entry with Equals.
			return 0;
		}
		
		
		
	
		// operators public pour la comparaison
		public static bool operator == (CAttackListEntry lhs, CAttackListEntry rhs)
		{
			// Only the ID sheets are compared, through CAttackIDSheet's own operator; Attack plays
			// no part.
			return (lhs.ID == rhs.ID);
		}
		
		public static bool operator != (CAttackListEntry lhs, CAttackListEntry rhs)
		{
			return (lhs.ID != rhs.ID);
		}
		
		public static bool operator > (CAttackListEntry lhs, CAttackListEntry rhs)
		{
			return (lhs.ID > rhs.ID);
		}
		
		public static bool operator < (CAttackListEntry lhs, CAttackListEntry rhs)
		{
			return (lhs.ID < rhs.ID);
		}
	}
	
	public class CAttackList // sheet
	{
		public System.Collections.Generic.List<CAttackListEntry>	Attacks;
		
		public CAttackList()
		{
			Attacks = new System.Collections.Generic.List<CAttackListEntry>();
		}
		
		/// <summary>
		/// Static, so this level cap is shared by every list.
		/// </summary>
		public static int mMaxSkillLevel = 60;
		
		public void Init(AttackListSheet attack)
		{
			if(attack == null)
			{
				return;
			}
			
			if(attack.Attacks != null)
			{
				for(int i = 0; i < attack.Attacks.Count; ++i)
				{
					CAttackListEntry entry = new CAttackListEntry(attack.Attacks[i].ID);
					entry.Attack.Init(attack.Attacks[i].Attack);
					Attacks.Add(entry);
				}
			}
		}
		
		/// <summary>
		/// Tries an exact ID and level match first. Above the cap it looks for the entry at cap+1:
		/// with the cap at 60, level 75 returns the level 61 entry if present. At or below the cap
		/// it falls back to the first entry when that entry has this ID and a level under 60;
		/// otherwise it returns null.
		/// </summary>
		public CAttack	GetAttackFromID(short id, short level)
		{
			for(int i = 0; i < Attacks.Count; ++i)
			{
				if(id == Attacks[i].ID.AttackInfo.SpellInfo.ID
				   && level == Attacks[i].ID.AttackInfo.SpellInfo.Level)
				{
					return Attacks[i].Attack;
				}
			}

			if(level > mMaxSkillLevel)
			{
				for(int i = 0; i < Attacks.Count; ++i)
				{
					if(id == Attacks[i].ID.AttackInfo.SpellInfo.ID
						&& mMaxSkillLevel+1 == Attacks[i].ID.AttackInfo.SpellInfo.Level)
					{
						return Attacks[i].Attack;
					}
				}
			}
			else if(Attacks.Count > 0 && id == Attacks[0].ID.AttackInfo.SpellInfo.ID
				&& Attacks[0].ID.AttackInfo.SpellInfo.Level < mMaxSkillLevel)
			{
				return Attacks[0].Attack;
			}

			return null;
		}
		
		public CAttack	GetAttackFromID(CAttackIDSheet id)
		{
			for(int i = 0; i < Attacks.Count; ++i)
			{
				if(id == Attacks[i].ID)
				{
					return Attacks[i].Attack;
				}
			}

			// With no exact ID match, the first entry is returned if its spell ID matches.
			if(Attacks.Count > 0 && id.AttackInfo.SpellInfo.ID == Attacks[0].ID.AttackInfo.SpellInfo.ID)
			{
				return Attacks[0].Attack;
			}

			return null;
		}
		
		public int GetSkillID()
		{
			// on garde l'id du premier puisque dans le meme set qu'on recherche
			if(Attacks.Count>0)
				return Attacks[0].ID.AttackInfo.SpellInfo.ID;
			else
				return 0;
		}
	}
	
	public class CAttackListManager : Singleton<CAttackListManager>
	{
		public System.Collections.Generic.Dictionary<int,CAttackList>	AttackMap;
		/// <summary>
		/// Guards Load from running twice until Init or Clear resets it.
		/// </summary>
		private bool											IsInited = false;
		
		public CAttackListManager()
		{
		}
		
		public void	Init()
		{
			AttackMap = new System.Collections.Generic.Dictionary<int, CAttackList>();
			IsInited = false;
		}
		
		// clean data, call when comback to login view
		public void Clear()
		{
			AttackMap.Clear();
			IsInited = false;
		}

		/// <summary>
		/// Loads each sheet on demand, skips lists with no entries, and keeps the first list seen
		/// for a spell ID. The map is sorted by sheet name, so for two sheets with the same ID the
		/// one whose name sorts first wins and the other only logs a warning.
		/// </summary>
		public void Load()
		{
			if(IsInited == true)
			{
				Common.DebugLog.LogWarning("dup Init CattackMap");
				return;
			}

			System.Collections.Generic.SortedDictionary<string, EntitySheet> map;			
			SheetManager.GetInstance().BuildSheetMap(out map, "attack_list");
			
			// Returning here leaves IsInited false, so a later Load tries again.
			if (map == null)
				return;
			
			foreach (EntitySheet sheet in map.Values)			
			{
				AttackListSheet attack = sheet as AttackListSheet;
				if (attack == null)
					continue;
				
				if (!attack.IsLoaded)
					if (attack.LoadSheetWithPB(attack.obj))
						attack.IsLoaded = true;
				
				if(attack.Attacks.Count <= 0)
					continue;
				
				CAttackListSheetEntry entry= attack.Attacks[0];
				if(entry == null)
					continue;
				
				if (AttackMap.ContainsKey(entry.ID.AttackInfo.SpellInfo.ID))
				{
					UnityEngine.Debug.LogWarning("AttackList Id CONFLICT occurred in"+attack.sheetName+":id " + attack.Attacks[0].ID.AttackInfo.SpellInfo.ID);
					continue;
				}
				else
				{				
					CAttackList tmp = new CAttackList();
					tmp.Init(attack);
				
					// GetSkillID reads the same first entry checked above, so the key matches the
					// conflict test.
					AttackMap.Add(tmp.GetSkillID(), tmp);
				}
			}		
			
			// Set even when no list was added.
			IsInited = true;
		}
		
		public void Release()
		{
		}
		
		//得到AtackList
		public CAttackList GetAttackList(int skillID, int level)
		{
			CAttackList mapEntity = null;
			if(AttackMap.TryGetValue(skillID , out mapEntity))
			{
				return mapEntity;
			}
			return null;
		}
		
		//得到一个附加的Attack
		public CAttack GetAttackFromID(short skillID, short level)
		{
			CAttackList mapEntity = null;
			if(AttackMap.TryGetValue(skillID, out mapEntity))
			{
				return mapEntity.GetAttackFromID(skillID, level);
			}
			return null;
		}
		
	}
}
