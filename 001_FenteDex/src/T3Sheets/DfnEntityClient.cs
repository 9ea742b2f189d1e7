//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnEntityClient.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [EntityClient]------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnEntityClient : SheetDfn
	{
		/// <summary>
		/// Display name of the entity; DfnCreatureBasic keeps a creature's other names and
		/// portraits, and its show name is read from here.
		/// </summary>
		private string								_ShowName;
		/// <summary>
		/// The asset path and the mesh and texture names below are kept exactly as read from the
		/// sheet; nothing in this class joins, checks or loads them.
		/// </summary>
		private string								_AssetPath;
		private string								_MeshName;
		private string								_TextureName;
		/// <summary>
		/// Three more texture names after TextureName, each filled by its own string read in
		/// Serial.
		/// </summary>
		private string								_SecondTexture;
		private string								_ThirdTexture;
		private string								_ForthTexture;
		private string								_AnimConfig;
	//---Functions------------------------------------------------------
		public DfnEntityClient()
		{
		}

		/// <summary>
		/// Reads the eight strings in the fixed order of the dataformat table; reads are
		/// positional, so moving, adding or dropping one would hand every later field the bytes
		/// meant for its neighbour.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _ShowName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AssetPath, true);
			SheetSerialCommon.SerialString(ref memStream, ref _MeshName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _TextureName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _SecondTexture, true);
			SheetSerialCommon.SerialString(ref memStream, ref _ThirdTexture, true);
			SheetSerialCommon.SerialString(ref memStream, ref _ForthTexture, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AnimConfig, true);
		}
		/// <summary>
		/// Read-only views of the fields; before Serial has run, each returns null, since the
		/// constructor sets nothing.
		/// </summary>
		public string								ShowName { get { return _ShowName; } }
		public string								AssetPath { get { return _AssetPath; } }
		public string								MeshName { get { return _MeshName; } }
		public string								TextureName { get { return _TextureName; } }
		public string								SecondTexture { get { return _SecondTexture; } }
		public string								ThirdTexture { get { return _ThirdTexture; } }
		public string								ForthTexture { get { return _ForthTexture; } }
		public string								AnimConfig { get { return _AnimConfig; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnEntityClient

}//T3Sheets
