//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnBrickBasic.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [BrickBasic]--------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// Times are in milliseconds; Cost is "a:b:c"; AOEFormulas is "type:ele1:ele2:maxCount".
	public class DfnBrickBasic : SheetDfn
	{
		/// <summary>
		/// The row has seventeen columns: ints for the IDs, times, range and counts, and strings
		/// for everything else, including columns such as IsPassive that are not converted here.
		/// </summary>
		private int									_ID;
		private int									_Level;
		private string								_Action_Nature;
		private string								_TargetType;
		private string								_IsPassive;
		private string								_IsDrag;
		private string								_AutoSkill;
		private string								_StopAutoState;
		private string								_StartAutoState;
		/// <summary>
		/// Cast, cooldown and CDTimeTime are ints with no range check, so zero or negative times
		/// pass through as read.
		/// </summary>
		private int									_CastTime;
		private int									_CDTime;
		private int									_CDTimeTime;
		private int									_Range;
		/// <summary>
		/// Cost is kept as one string, and this class never splits it into its three parts.
		/// </summary>
		private string								_Cost;
		/// <summary>
		/// Under the format in the class comment, text such as "3:2.5:4:6" names type 3, elements
		/// 2.5 and 4 and at most 6 targets; this class stores it unparsed, and AOEInfo holds the
		/// parsed form.
		/// </summary>
		private string								_AOEFormulas;
		private int									_SkillCount;
		private int									_SpecialEffectID;
	//---Functions------------------------------------------------------
		public DfnBrickBasic()
		{
		}

		/// <summary>
		/// The calls follow the field declarations one for one, so the seventeen values must arrive
		/// in exactly this order; a new column needs a field, a call at the matching position here
		/// and a getter.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _ID);
			SheetSerialCommon.SerialInt32(ref memStream, ref _Level);
			SheetSerialCommon.SerialString(ref memStream, ref _Action_Nature, true);
			SheetSerialCommon.SerialString(ref memStream, ref _TargetType, true);
			SheetSerialCommon.SerialString(ref memStream, ref _IsPassive, true);
			SheetSerialCommon.SerialString(ref memStream, ref _IsDrag, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AutoSkill, true);
			SheetSerialCommon.SerialString(ref memStream, ref _StopAutoState, true);
			SheetSerialCommon.SerialString(ref memStream, ref _StartAutoState, true);
			// The four ints from CastTime to Range are read back to back, between the string
			// columns and Cost.
			SheetSerialCommon.SerialInt32(ref memStream, ref _CastTime);
			SheetSerialCommon.SerialInt32(ref memStream, ref _CDTime);
			SheetSerialCommon.SerialInt32(ref memStream, ref _CDTimeTime);
			SheetSerialCommon.SerialInt32(ref memStream, ref _Range);
			SheetSerialCommon.SerialString(ref memStream, ref _Cost, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AOEFormulas, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _SkillCount);
			SheetSerialCommon.SerialInt32(ref memStream, ref _SpecialEffectID);
		}
		/// <summary>
		/// Each getter returns what Serial stored, so a row that was never loaded returns 0 for
		/// ints and null for strings.
		/// </summary>
		public int									ID { get { return _ID; } }
		public int									Level { get { return _Level; } }
		public string								Action_Nature { get { return _Action_Nature; } }
		public string								TargetType { get { return _TargetType; } }
		public string								IsPassive { get { return _IsPassive; } }
		public string								IsDrag { get { return _IsDrag; } }
		public string								AutoSkill { get { return _AutoSkill; } }
		public string								StopAutoState { get { return _StopAutoState; } }
		public string								StartAutoState { get { return _StartAutoState; } }
		public int									CastTime { get { return _CastTime; } }
		public int									CDTime { get { return _CDTime; } }
		public int									CDTimeTime { get { return _CDTimeTime; } }
		public int									Range { get { return _Range; } }
		public string								Cost { get { return _Cost; } }
		public string								AOEFormulas { get { return _AOEFormulas; } }
		public int									SkillCount { get { return _SkillCount; } }
		public int									SpecialEffectID { get { return _SpecialEffectID; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnBrickBasic

}//T3Sheets
