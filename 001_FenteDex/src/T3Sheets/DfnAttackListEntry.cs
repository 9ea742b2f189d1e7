//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAttackListEntry.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [AttackListEntry]---------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnAttackListEntry : SheetDfn
	{
		private DfnAttackId							_ID;
		private DfnAttackEntry						_Attack;
	//---Functions------------------------------------------------------
		public DfnAttackListEntry()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDfn(ref memStream, ref _ID);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Attack);
		}
		public DfnAttackId							ID { get { return _ID; } }
		public DfnAttackEntry						Attack { get { return _Attack; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAttackListEntry

}//T3Sheets
