//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnDefaultEquip.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [DefaultEquip]---------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnDefaultEquip : SheetDfn
	{
		private double						_CharacterScalePos;
		private DfnBodySources				_BodySource;
		private double						_NamePosZNormal;
		private string						_HeadIcon;
		private string						_HalfAtlas;
		private string						_HalfIcon;
	//---Functions------------------------------------------------------
		public DfnDefaultEquip()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDouble(ref memStream, ref _CharacterScalePos);
			SheetSerialCommon.SerialDfn(ref memStream, ref _BodySource);
			SheetSerialCommon.SerialDouble(ref memStream, ref _NamePosZNormal);
			SheetSerialCommon.SerialString(ref memStream, ref _HalfAtlas, true);
			SheetSerialCommon.SerialString(ref memStream, ref _HalfIcon, true);
			SheetSerialCommon.SerialString(ref memStream, ref _HeadIcon, true);
		}
		public double						CharacterScalePos { get { return _CharacterScalePos; } }
		public DfnBodySources				BodySource { get { return _BodySource; } }
		public double						NamePosZNormal { get { return _NamePosZNormal; } }
		public string						HeadIcon { get { return _HeadIcon; } }
		public string						HalfAtlas { get { return _HalfAtlas; } }
		public string						HalfIcon { get { return _HalfIcon; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnDefaultEquip

}//T3Sheets
