//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAnimation.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [Animation]----------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// DefaultNext and OptionlNext are TAnimStateStateId values, AnimationWrapMode a WrapMode value.
	public class DfnAnimation : SheetDfn
	{
		/// <summary>
		/// Fields are filled only by Serial and exposed through read-only properties, so a loaded
		/// row cannot be changed through this class.
		/// </summary>
		private string								_AnimationName;
		private double								_AnimationSpeed;
		/// <summary>
		/// Kept as a raw int, so the reader must cast it to WrapMode; a number with no matching
		/// member still casts without error.
		/// </summary>
		private int									_AnimationWrapMode;
		private string								_AnimationCrossFade;
		private string								_AnimationAudio;
		private string								_BrkAtDes;
		private string								_BrkPlay;
		/// <summary>
		/// Both next-state fields are plain ints with no range check here, so any value in the
		/// sheet passes through unchanged.
		/// </summary>
		private int									_DefaultNext;
		private int									_OptionlNext;
		private int									_RandomWeight;
	//---Functions------------------------------------------------------
		public DfnAnimation()
		{
		}

		/// <summary>
		/// Each call reads or writes one value in turn, so the call order is the layout of the
		/// stream: moving, adding or dropping a call shifts every later field onto the wrong bytes.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _AnimationName, true);
			// A double follows the name, and the speed is taken as stored, with no default applied
			// when the sheet holds zero.
			SheetSerialCommon.SerialDouble(ref memStream, ref _AnimationSpeed);
			SheetSerialCommon.SerialInt32(ref memStream, ref _AnimationWrapMode);
			SheetSerialCommon.SerialString(ref memStream, ref _AnimationCrossFade, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AnimationAudio, true);
			SheetSerialCommon.SerialString(ref memStream, ref _BrkAtDes, true);
			SheetSerialCommon.SerialString(ref memStream, ref _BrkPlay, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _DefaultNext);
			SheetSerialCommon.SerialInt32(ref memStream, ref _OptionlNext);
			SheetSerialCommon.SerialInt32(ref memStream, ref _RandomWeight);
		}
		public string								AnimationName { get { return _AnimationName; } }
		public double								AnimationSpeed { get { return _AnimationSpeed; } }
		public int									AnimationWrapMode { get { return _AnimationWrapMode; } }
		public string								AnimationCrossFade { get { return _AnimationCrossFade; } }
		public string								AnimationAudio { get { return _AnimationAudio; } }
		public string								BrkAtDes { get { return _BrkAtDes; } }
		public string								BrkPlay { get { return _BrkPlay; } }
		public int									DefaultNext { get { return _DefaultNext; } }
		public int									OptionlNext { get { return _OptionlNext; } }
		public int									RandomWeight { get { return _RandomWeight; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAnimation

}//T3Sheets
