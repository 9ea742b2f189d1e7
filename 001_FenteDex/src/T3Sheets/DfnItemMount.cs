//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemMount.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemMount]---------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItemMount : SheetDfn
	{
		private int									_MountConstitution;
		private int									_MountEnergy;
		private int									_MountStrength;
		private int									_MountIntelligence;
		private int									_MountDexterity;
	//---Functions------------------------------------------------------
		public DfnItemMount()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _MountConstitution);
			SheetSerialCommon.SerialInt32(ref memStream, ref _MountEnergy);
			SheetSerialCommon.SerialInt32(ref memStream, ref _MountStrength);
			SheetSerialCommon.SerialInt32(ref memStream, ref _MountIntelligence);
			SheetSerialCommon.SerialInt32(ref memStream, ref _MountDexterity);
		}
		public int									MountConstitution { get { return _MountConstitution; } }
		public int									MountEnergy { get { return _MountEnergy; } }
		public int									MountStrength { get { return _MountStrength; } }
		public int									MountIntelligence { get { return _MountIntelligence; } }
		public int									MountDexterity { get { return _MountDexterity; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemMount

}//T3Sheets
