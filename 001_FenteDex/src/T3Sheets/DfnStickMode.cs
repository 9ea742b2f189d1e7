//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnStickMode.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [StickMode]---------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnStickMode : SheetDfn
	{
		private FxStickMode.TStickMode				_StickMode;
		private FxStickMode.TStickBone				_StickBone;
		private double								_OffsetX;
		private double								_OffsetY;
		private double								_OffsetZ;
	//---Functions------------------------------------------------------
		public DfnStickMode()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			_StickMode = (FxStickMode.TStickMode)SheetSerialCommon.SerialEnum(ref memStream);
			_StickBone = (FxStickMode.TStickBone)SheetSerialCommon.SerialEnum(ref memStream);
			SheetSerialCommon.SerialDouble(ref memStream, ref _OffsetX);
			SheetSerialCommon.SerialDouble(ref memStream, ref _OffsetY);
			SheetSerialCommon.SerialDouble(ref memStream, ref _OffsetZ);
		}
		public FxStickMode.TStickMode				StickMode { get { return _StickMode; } }
		public FxStickMode.TStickBone				StickBone { get { return _StickBone; } }
		public double								OffsetX { get { return _OffsetX; } }
		public double								OffsetY { get { return _OffsetY; } }
		public double								OffsetZ { get { return _OffsetZ; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnStickMode

}//T3Sheets
