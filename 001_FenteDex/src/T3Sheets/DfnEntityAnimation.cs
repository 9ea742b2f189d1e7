//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnEntityAnimation.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [EntityAnimation]------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnEntityAnimation : SheetDfn
	{
		private DfnAnimationMode[]			_Modes;
        private DfnAnimationSpeed[]         _AnimationSpeed;
		private DfnAnimationAudio[]			_AnimationAudio;
	//---Functions------------------------------------------------------
		public DfnEntityAnimation()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialList(ref memStream, ref _Modes);
			SheetSerialCommon.SerialList(ref memStream, ref _AnimationSpeed);
			SheetSerialCommon.SerialList(ref memStream, ref _AnimationAudio);
		}
		public DfnAnimationMode[]			Modes { get { return _Modes; } }
        public DfnAnimationSpeed[]          AnimationSpeed { get { return _AnimationSpeed; } }
		public DfnAnimationAudio[]			AnimationAudio { get { return _AnimationAudio; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnEntityAnimation

}//T3Sheets
