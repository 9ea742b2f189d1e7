//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAttackEntry.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [Attack]-------------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// TargetType is a TTargetType number as text; WeaponEffectParam is "start:end" in milliseconds.
	public class DfnAttackEntry : SheetDfn
	{
		/// <summary>
		/// The target type is text rather than an int, so the reader must parse the number; an
		/// empty or non-numeric string is stored as is.
		/// </summary>
		private string								_TargetType;
		/// <summary>
		/// Unlike its neighbours, this field is not passed by ref but is assigned from SerialEnum's
		/// return value in Serial.
		/// </summary>
		private MAGICFX.TSpellMode					_ProjectileMode;
		private string								_ProjectileFx;
		private double								_ProjectilSpeed;
		private double								_ParabolaHeight;
		private double								_ProjectileDelay;
		private double								_StaticObjectProjectileDelay;
		/// <summary>
		/// ForceUseProjectileDelay, LetProjectieStickedOnTarget and the later PlayImpact and
		/// ApplyItemOffset columns are held as raw strings, and this class does no conversion to
		/// bool.
		/// </summary>
		private string								_ForceUseProjectileDelay;
		private string								_LetProjectieStickedOnTarget;
		private string								_AttackBeginFx;
		private string								_AttackLoopFx;
		private string								_AttackEndFx;
		private string								_AttackStaticObjectCastFx;
		private string								_ImpactFx;
		private string								_PlayImpactAnim;
		private string								_PlayImpactFxOnlyOnMainTarget;
		/// <summary>
		/// HitCount is an int read with no bounds check, so zero or negative values pass through.
		/// </summary>
		private int									_HitCount;
		private double								_RascallyTime;
		private string								_WeaponEffectParam;
		private string								_ApplyItemOffsetToWeaponBone;
		/// <summary>
		/// The casting and aiming points are two separate DfnStickMode records, each nested in full
		/// inside this row.
		/// </summary>
		private DfnStickMode						_DefaultCastingPoint;
		private DfnStickMode						_DefalultAimingPoint;
	//---Functions------------------------------------------------------
		public DfnAttackEntry()
		{
		}

		/// <summary>
		/// The twenty-two fields are read in declaration order, so the call sequence alone ties
		/// each value to its field, and a reordered call silently misassigns every field after it.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _TargetType, true);
			// SerialEnum returns the value, and a C# cast turns it into TSpellMode without
			// checking that it is a defined member, so unknown numbers survive as unnamed enum
			// values.
			_ProjectileMode = (MAGICFX.TSpellMode)SheetSerialCommon.SerialEnum(ref memStream);
			SheetSerialCommon.SerialString(ref memStream, ref _ProjectileFx, true);
			// Speed, parabola height and both delays are doubles, read back to back in this order.
			SheetSerialCommon.SerialDouble(ref memStream, ref _ProjectilSpeed);
			SheetSerialCommon.SerialDouble(ref memStream, ref _ParabolaHeight);
			SheetSerialCommon.SerialDouble(ref memStream, ref _ProjectileDelay);
			SheetSerialCommon.SerialDouble(ref memStream, ref _StaticObjectProjectileDelay);
			SheetSerialCommon.SerialString(ref memStream, ref _ForceUseProjectileDelay, true);
			SheetSerialCommon.SerialString(ref memStream, ref _LetProjectieStickedOnTarget, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AttackBeginFx, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AttackLoopFx, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AttackEndFx, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AttackStaticObjectCastFx, true);
			SheetSerialCommon.SerialString(ref memStream, ref _ImpactFx, true);
			SheetSerialCommon.SerialString(ref memStream, ref _PlayImpactAnim, true);
			SheetSerialCommon.SerialString(ref memStream, ref _PlayImpactFxOnlyOnMainTarget, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _HitCount);
			SheetSerialCommon.SerialDouble(ref memStream, ref _RascallyTime);
			// WeaponEffectParam is stored as written, so text such as "120:450" stays one string;
			// it is not split into start and end times here.
			SheetSerialCommon.SerialString(ref memStream, ref _WeaponEffectParam, true);
			SheetSerialCommon.SerialString(ref memStream, ref _ApplyItemOffsetToWeaponBone, true);
			// Both stick-mode records come last, so a change to DfnStickMode's own layout leaves
			// the earlier fields of this row alone but moves the aiming point.
			SheetSerialCommon.SerialDfn(ref memStream, ref _DefaultCastingPoint);
			SheetSerialCommon.SerialDfn(ref memStream, ref _DefalultAimingPoint);
		}
		public string								TargetType { get { return _TargetType; } }
		public MAGICFX.TSpellMode					ProjectileMode { get { return _ProjectileMode; } }
		public string								ProjectileFx { get { return _ProjectileFx; } }
		public double								ProjectilSpeed { get { return _ProjectilSpeed; } }
		public double								ParabolaHeight { get { return _ParabolaHeight; } }
		public double								ProjectileDelay { get { return _ProjectileDelay; } }
		public double								StaticObjectProjectileDelay { get { return _StaticObjectProjectileDelay; } }
		public string								ForceUseProjectileDelay { get { return _ForceUseProjectileDelay; } }
		public string								LetProjectieStickedOnTarget { get { return _LetProjectieStickedOnTarget; } }
		public string								AttackBeginFx { get { return _AttackBeginFx; } }
		public string								AttackLoopFx { get { return _AttackLoopFx; } }
		public string								AttackEndFx { get { return _AttackEndFx; } }
		public string								AttackStaticObjectCastFx { get { return _AttackStaticObjectCastFx; } }
		public string								ImpactFx { get { return _ImpactFx; } }
		public string								PlayImpactAnim { get { return _PlayImpactAnim; } }
		public string								PlayImpactFxOnlyOnMainTarget { get { return _PlayImpactFxOnlyOnMainTarget; } }
		/// <summary>
		/// Read-only like the rest: nothing after Serial can change HitCount or any other value of
		/// the row.
		/// </summary>
		public int									HitCount { get { return _HitCount; } }
		public double								RascallyTime { get { return _RascallyTime; } }
		public string								WeaponEffectParam { get { return _WeaponEffectParam; } }
		public string								ApplyItemOffsetToWeaponBone { get { return _ApplyItemOffsetToWeaponBone; } }
		public DfnStickMode						DefaultCastingPoint { get { return _DefaultCastingPoint; } }
		public DfnStickMode						DefalultAimingPoint { get { return _DefalultAimingPoint; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAttackEntry

}//T3Sheets
