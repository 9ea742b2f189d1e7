//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnAnimationFxSet.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [AnimationFxSet]-------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnAnimationFxSet : SheetDfn
	{
		/// <summary>
		/// Four nested animation-effect records, each read or written as a whole sub-record by
		/// SerialDfn in the order Fx0 to Fx3.
		/// </summary>
		private DfnAnimationFx				_Fx0;
		private DfnAnimationFx				_Fx1;
		private DfnAnimationFx				_Fx2;
		private DfnAnimationFx				_Fx3;
		/// <summary>
		/// These three attack-animation integers and _RandAnimMode are four consecutive Int32 slots
		/// in the stream, after the Fx blocks and before _IsTotem.
		/// </summary>
		private int							_AtkAnim0;
		private int							_AtkAnim1;
		private int							_AtkAnim2;
		private int							_RandAnimMode;
		/// <summary>
		/// Kept as a string rather than a bool, like _PlayOnSelf, so any reader gets the text
		/// exactly as stored and must interpret it itself.
		/// </summary>
		private string						_IsTotem;
		private int							_NextSkillEffect;
		private string						_PlayOnSelf;
        private string                      _SpecialEffect;
        private string                      _AttachedAudio;
	//---Functions------------------------------------------------------
		public DfnAnimationFxSet()
		{
		}

		/// <summary>
		/// The call order below is the record layout. Each SheetSerialCommon call takes the next
		/// slot from memStream, so inserting, removing or reordering a line shifts every later
		/// field against the data, and the order must match the dataformat table. Fields are passed
		/// by ref so the helper can assign them.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDfn(ref memStream, ref _Fx0);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Fx1);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Fx2);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Fx3);
			SheetSerialCommon.SerialInt32(ref memStream, ref _AtkAnim0);
			SheetSerialCommon.SerialInt32(ref memStream, ref _AtkAnim1);
			SheetSerialCommon.SerialInt32(ref memStream, ref _AtkAnim2);
			SheetSerialCommon.SerialInt32(ref memStream, ref _RandAnimMode);
			SheetSerialCommon.SerialString(ref memStream, ref _IsTotem, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _NextSkillEffect);
			SheetSerialCommon.SerialString(ref memStream, ref _PlayOnSelf, true);
            SheetSerialCommon.SerialString(ref memStream, ref _SpecialEffect, true);
            SheetSerialCommon.SerialString(ref memStream, ref _AttachedAudio, true);
		}
		/// <summary>
		/// Read-only accessors: nothing but Serial assigns these fields, so they hold their
		/// defaults until Serial has run.
		/// </summary>
		public DfnAnimationFx				Fx0 { get { return _Fx0; } }
		public DfnAnimationFx				Fx1 { get { return _Fx1; } }
		public DfnAnimationFx				Fx2 { get { return _Fx2; } }
		public DfnAnimationFx				Fx3 { get { return _Fx3; } }
		public int							AtkAnim0 { get { return _AtkAnim0; } }
		public int							AtkAnim1 { get { return _AtkAnim1; } }
		public int							AtkAnim2 { get { return _AtkAnim2; } }
		public int							RandAnimMode { get { return _RandAnimMode; } }
		public string						IsTotem { get { return _IsTotem; } }
		public int							NextSkillEffect { get { return _NextSkillEffect; } }
		public string						PlayOnSelf { get { return _PlayOnSelf; } }
        public string						SpecialEffect { get { return _SpecialEffect; } }
        public string						AttachedAudio { get { return _AttachedAudio; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAnimationFxSet

}//T3Sheets
