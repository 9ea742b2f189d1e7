/*
 * MagicFX maps damage types to magic effect kinds; the string and spell-mode converters ignore
 * their input and return null or SpellModeCount.
 */
using Common;
using T3Sheets;

namespace MAGICFX
{
	public class MagicFX
	{
		/*生命能量、魔法能量的威力*/
		public const uint NUM_SPELL_POWER = 5;
		
		public MagicFX()
		{

		}		
		
		public string		toString(TSpellMode mode)
		{
			return null;
		}
		
		public string		toString(TSpellType mode)
		{
			return null;
		}
		
		public string		toString(TSpellCastStage mode)
		{
			return null;
		}

		public TSpellMode	toSpellMode(string str)
		{
			return TSpellMode.SpellModeCount;
		}
		
		/// <summary>
		/// Link is not read; each listed damage type maps to its matching TMagicFx member and any
		/// other to Unknown.
		/// </summary>
		public TMagicFx		toMagicFx(DMGTYPE.EDamageType type, bool Link)
		{
			switch (type) 
			{
				case DMGTYPE.EDamageType.BLUNT:
					return TMagicFx.Blunt;
				case DMGTYPE.EDamageType.SLASHING:
					return TMagicFx.Slashing;
				case DMGTYPE.EDamageType.PIERCING:
					return TMagicFx.Piercing;
				case DMGTYPE.EDamageType.ROT:				// pourriture
					return TMagicFx.Rot;
				case DMGTYPE.EDamageType.ACID:
					return TMagicFx.Acid;
				case DMGTYPE.EDamageType.COLD:
					return TMagicFx.Cold;
				case DMGTYPE.EDamageType.FIRE:
					return TMagicFx.Fire;
				case DMGTYPE.EDamageType.POISON:
					return TMagicFx.Poison;
				case DMGTYPE.EDamageType.ELECTRICITY:
					return TMagicFx.Electric;
				case DMGTYPE.EDamageType.SHOCK:
					return TMagicFx.Shockwave;
				default:
					return TMagicFx.Unknown;
			}
		}
	}
}
