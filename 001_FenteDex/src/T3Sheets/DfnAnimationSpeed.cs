//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAnimationSpeed.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [AnimationSpeed]----------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnAnimationSpeed : SheetDfn
	{
		private string								_AnimationName;
		private double								_AnimationSpeed;
	//---Functions------------------------------------------------------
		public DfnAnimationSpeed()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _AnimationName, true);
			SheetSerialCommon.SerialDouble(ref memStream, ref _AnimationSpeed);
		}
		public string								AnimationName { get { return _AnimationName; } }
		public double								AnimationSpeed { get { return _AnimationSpeed; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAnimationSpeed

}//T3Sheets
