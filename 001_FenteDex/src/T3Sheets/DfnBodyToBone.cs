//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnBodyToBone.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [BodyToBone]--------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// Bone name of each body part, in FxStickMode.TStickBone order.
	public class DfnBodyToBone : SheetDfn
	{
		/// <summary>
		/// One bone name per body part; the fifteen fields run from head to tail, and each is a
		/// plain string.
		/// </summary>
		private string								_Head;
		private string								_Chest;
		private string								_LeftHand;
		private string								_RightHand;
		private string								_LeftArm;
		private string								_RightArm;
		private string								_LeftLeg;
		private string								_RightLeg;
		private string								_LeftFoot;
		private string								_RightFoot;
		private string								_LeftHorn;
		private string								_RightHorn;
		private string								_LeftEye;
		private string								_RightEye;
		/// <summary>
		/// Tail is read last; a part added to the sheet needs its field, its Serial call and its
		/// getter placed to match the stream order.
		/// </summary>
		private string								_Tail;
	//---Functions------------------------------------------------------
		public DfnBodyToBone()
		{
		}

		/// <summary>
		/// All fifteen names are read as strings in the same order as the fields, which the class
		/// comment ties to TStickBone; reordering the calls would hand a bone name to the wrong
		/// part with no error raised, since every value is a string.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _Head, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Chest, true);
			// From here through the eyes, left and right sides alternate, so each pair sits side
			// by side in the stream.
			SheetSerialCommon.SerialString(ref memStream, ref _LeftHand, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RightHand, true);
			SheetSerialCommon.SerialString(ref memStream, ref _LeftArm, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RightArm, true);
			SheetSerialCommon.SerialString(ref memStream, ref _LeftLeg, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RightLeg, true);
			SheetSerialCommon.SerialString(ref memStream, ref _LeftFoot, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RightFoot, true);
			SheetSerialCommon.SerialString(ref memStream, ref _LeftHorn, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RightHorn, true);
			SheetSerialCommon.SerialString(ref memStream, ref _LeftEye, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RightEye, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Tail, true);
		}
		/// <summary>
		/// Getters return the stored name as read; an empty or missing bone name is not replaced by
		/// a default here.
		/// </summary>
		public string								Head { get { return _Head; } }
		public string								Chest { get { return _Chest; } }
		public string								LeftHand { get { return _LeftHand; } }
		public string								RightHand { get { return _RightHand; } }
		public string								LeftArm { get { return _LeftArm; } }
		public string								RightArm { get { return _RightArm; } }
		public string								LeftLeg { get { return _LeftLeg; } }
		public string								RightLeg { get { return _RightLeg; } }
		public string								LeftFoot { get { return _LeftFoot; } }
		public string								RightFoot { get { return _RightFoot; } }
		public string								LeftHorn { get { return _LeftHorn; } }
		public string								RightHorn { get { return _RightHorn; } }
		public string								LeftEye { get { return _LeftEye; } }
		public string								RightEye { get { return _RightEye; } }
		/// <summary>
		/// Tail's getter closes the list and returns whatever string Serial stored, with no check
		/// that the bone exists.
		/// </summary>
		public string								Tail { get { return _Tail; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnBodyToBone

}//T3Sheets
