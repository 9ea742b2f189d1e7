//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnCreature.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [Creature]-------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnCreature : SheetDfn
	{
		/// <summary>
		/// Every field here except _EntityType is a nested SheetDfn filled by SerialDfn.
		/// </summary>
		private DfnCreatureBasic			_Basics;
		/// <summary>
		/// A C# identifier cannot start with a digit, so this field is exposed through the getter
		/// M3dData.
		/// </summary>
		private DfnCreature3d				_3dData;
		private DfnCreatureHarvest			_Harvest;
		private DfnCreatureCollision		_Collision;
		private DfnCreatureProperty			_Property;
		/// <summary>
		/// Holds a DfnBodyToBone, but the field and its getter are named Localisation rather than
		/// after the type.
		/// </summary>
		private DfnBodyToBone				_Localisation;
		private DfnEntityClient				_EntityClient;
		private string						_EntityType;
		private DfnCreatureVisualBone		_VisualBone;
	//---Functions------------------------------------------------------
		public DfnCreature()
		{
		}

		/// <summary>
		/// Sub-records follow strictly in this sequence, with the _EntityType string between
		/// _EntityClient and _VisualBone. Adding, dropping or moving a call misaligns every later
		/// field with the data.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDfn(ref memStream, ref _Basics);
			SheetSerialCommon.SerialDfn(ref memStream, ref _3dData);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Harvest);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Collision);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Property);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Localisation);
			SheetSerialCommon.SerialDfn(ref memStream, ref _EntityClient);
			SheetSerialCommon.SerialString(ref memStream, ref _EntityType, true);
			SheetSerialCommon.SerialDfn(ref memStream, ref _VisualBone);
		}
		/// <summary>
		/// Getters only: nothing but Serial assigns these fields, so they stay at their defaults
		/// until Serial has run.
		/// </summary>
		public DfnCreatureBasic				Basics { get { return _Basics; } }
		public DfnCreature3d				M3dData { get { return _3dData; } }
		public DfnCreatureHarvest			Harvest { get { return _Harvest; } }
		public DfnCreatureCollision			Collision { get { return _Collision; } }
		public DfnCreatureProperty			Property { get { return _Property; } }
		public DfnBodyToBone				Localisation { get { return _Localisation; } }
		public DfnEntityClient				EntityClient { get { return _EntityClient; } }
		public string						EntityType { get { return _EntityType; } }
		public DfnCreatureVisualBone		VisualBone { get { return _VisualBone; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnCreature

}//T3Sheets
