//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnBrickClient.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [BrickClient]-------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnBrickClient : SheetDfn
	{
		private string								_Name;
		private string								_Description;
		private Common.TItemClass					_SkillClass;
		private string								_SkillTypeDes;
		private string								_AtlasName;
		private string								_Icon;
	//---Functions------------------------------------------------------
		public DfnBrickClient()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _Name, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Description, true);
			_SkillClass = (Common.TItemClass)SheetSerialCommon.SerialEnum(ref memStream);
			SheetSerialCommon.SerialString(ref memStream, ref _SkillTypeDes, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AtlasName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Icon, true);
		}
		public string								Name { get { return _Name; } }
		public string								Description { get { return _Description; } }
		public Common.TItemClass					SkillClass { get { return _SkillClass; } }
		public string								SkillTypeDes { get { return _SkillTypeDes; } }
		public string								AtlasName { get { return _AtlasName; } }
		public string								Icon { get { return _Icon; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnBrickClient

}//T3Sheets
