//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAnimationAudio.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [AnimationAudio]----------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnAnimationAudio : SheetDfn
	{
		private string								_AnimationName;
		private string								_AnimationAudio;
	//---Functions------------------------------------------------------
		public DfnAnimationAudio()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _AnimationName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AnimationAudio, true);
		}
		public string								AnimationName { get { return _AnimationName; } }
		public string								AnimationAudio { get { return _AnimationAudio; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAnimationAudio

}//T3Sheets
