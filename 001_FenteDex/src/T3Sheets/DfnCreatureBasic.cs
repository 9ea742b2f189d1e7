//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnCreatureBasic.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [CreatureBasic]-----------------------------------------
	/// Refer to the dataformat table for detailed info
	/// Names and portraits of a creature; its show name is in EntityClient.
	public class DfnCreatureBasic : SheetDfn
	{
		private string								_ShortName;
		private string								_HeadIcon;
		private string								_HalfAtlas;
		private string								_HalfIcon;
	//---Functions------------------------------------------------------
		public DfnCreatureBasic()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _ShortName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _HeadIcon, true);
			SheetSerialCommon.SerialString(ref memStream, ref _HalfAtlas, true);
			SheetSerialCommon.SerialString(ref memStream, ref _HalfIcon, true);
		}
		public string								ShortName { get { return _ShortName; } }
		public string								HeadIcon { get { return _HeadIcon; } }
		public string								HalfAtlas { get { return _HalfAtlas; } }
		public string								HalfIcon { get { return _HalfIcon; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnCreatureBasic

}//T3Sheets
