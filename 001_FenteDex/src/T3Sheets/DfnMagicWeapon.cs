//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnMagicWeapon.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [MWConsumeItem]----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnMWConsumeItem : SheetDfn
	{
		public string Sheet;
		public uint Number = 0;
	//---Functions------------------------------------------------------
		public DfnMWConsumeItem()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
            SheetSerialCommon.SerialString(ref memStream, ref Sheet, true);
            SheetSerialCommon.SerialUInt32(ref memStream, ref Number);
		}

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnMWConsumeItem

	//!!
	//!---Datasubitem [MWConsumeCard]----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnMWConsumeCard : SheetDfn
	{
        public string Sheet;
        public uint Number = 0;
        public uint Level = 0;
	//---Functions------------------------------------------------------
		public DfnMWConsumeCard()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
            SheetSerialCommon.SerialString(ref memStream, ref Sheet, true);
            SheetSerialCommon.SerialUInt32(ref memStream, ref Number);
            SheetSerialCommon.SerialUInt32(ref memStream, ref Level);
		}

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnMWConsumeCard

	//!!
	//!---Data Sheet [MagicWeapon]----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnMagicWeapon : SheetDfn
	{
		public string Name;
		public string Quality;
		public uint MaxLevel = 0;
        public string AdvanceSheet;
        public DfnMWConsumeItem[] ConsumItemList;
        public DfnMWConsumeCard[] ConsumCardList;
		public string Description;
		public string Atlas;
		public string Sprite;
		public string Model;
		public string MagicWeaponType;
		public int WashSkillMoney;
		public int WashSkillLingQi;
		public int ConsumeMoney;
		public int ConsumeLingQi;
		public uint Potential = 0;
        public int SellPrice = 0;
        public int BringLevel = 0;
        public uint HatchTime = 0;
        public string Texture;
        public string Fx;
        public double NamePosZNormal = 0.0;
        public double Scale = 0.0;
        public double ScaleOfInMaster = 0.0;

	//---Functions------------------------------------------------------
		public DfnMagicWeapon()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref Name, true);
            SheetSerialCommon.SerialString(ref memStream, ref Quality, true);
			SheetSerialCommon.SerialUInt32(ref memStream, ref MaxLevel);
            SheetSerialCommon.SerialString(ref memStream, ref AdvanceSheet, true);
            SheetSerialCommon.SerialList(ref memStream, ref ConsumItemList);
            SheetSerialCommon.SerialList(ref memStream, ref ConsumCardList);
            SheetSerialCommon.SerialString(ref memStream, ref Description, true);
            SheetSerialCommon.SerialString(ref memStream, ref Atlas, true);
            SheetSerialCommon.SerialString(ref memStream, ref Sprite, true);
            SheetSerialCommon.SerialString(ref memStream, ref Model, true);
            SheetSerialCommon.SerialString(ref memStream, ref MagicWeaponType, true);
            SheetSerialCommon.SerialInt32(ref memStream, ref WashSkillMoney);
            SheetSerialCommon.SerialInt32(ref memStream, ref WashSkillLingQi);
            SheetSerialCommon.SerialInt32(ref memStream, ref ConsumeMoney);
            SheetSerialCommon.SerialInt32(ref memStream, ref ConsumeLingQi);
			SheetSerialCommon.SerialUInt32(ref memStream, ref Potential);
			SheetSerialCommon.SerialInt32(ref memStream, ref SellPrice);
			SheetSerialCommon.SerialInt32(ref memStream, ref BringLevel);
			SheetSerialCommon.SerialUInt32(ref memStream, ref HatchTime);
			SheetSerialCommon.SerialString(ref memStream, ref Texture, true);
			SheetSerialCommon.SerialString(ref memStream, ref Fx, true);
			SheetSerialCommon.SerialDouble(ref memStream, ref NamePosZNormal);
			SheetSerialCommon.SerialDouble(ref memStream, ref Scale);
			SheetSerialCommon.SerialDouble(ref memStream, ref ScaleOfInMaster);
		}

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnMagicWeapon

    //!!
    //!---Datasubitem [Record]-----------------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnRecord : SheetDfn
    {
        public int Times = 0;
        public int RefreshCycle = 0;
        //---Functions------------------------------------------------------
        public DfnRecord() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialInt32(ref memStream, ref Times);
            SheetSerialCommon.SerialInt32(ref memStream, ref RefreshCycle);
        }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnRecord

    //!!
    //!---Datasubitem [Time]-----------------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnTime : SheetDfn
    {
        public int Hour = 0;
        public int Minute = 0;
        //---Functions------------------------------------------------------
        public DfnTime() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialInt32(ref memStream, ref Hour);
            SheetSerialCommon.SerialInt32(ref memStream, ref Minute);
        }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnTime

    //!!
    //!---Data Sheet [Activity]-------------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnActivity : SheetDfn
    {
        public string Name;
        public string Description;
        public string Atlas;
        public string Icon;
        public int OpenLevel;
        public int Energy;
        public string Key;
        public string Rewards;
        public DfnRecord Record;
        public DfnTime StartTime;
        public DfnTime EndTime;

        //---Functions------------------------------------------------------
        public DfnActivity() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialString(ref memStream, ref Name, true);
            SheetSerialCommon.SerialString(ref memStream, ref Description, true);
            SheetSerialCommon.SerialString(ref memStream, ref Atlas, true);
            SheetSerialCommon.SerialString(ref memStream, ref Icon, true);
            SheetSerialCommon.SerialInt32(ref memStream, ref OpenLevel);
            SheetSerialCommon.SerialInt32(ref memStream, ref Energy);
			SheetSerialCommon.SerialString(ref memStream, ref Key, true);
            SheetSerialCommon.SerialString(ref memStream, ref Rewards, true);
            SheetSerialCommon.SerialDfn(ref memStream, ref Record);
            SheetSerialCommon.SerialDfn(ref memStream, ref StartTime);
            SheetSerialCommon.SerialDfn(ref memStream, ref EndTime);
        }
    }//DfnActivity

    //!!
    //!---Data Sheet [DGList]---------------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnDGList : SheetDfn
    {
        private string _ListName;
        private string _ListDesc;
        private string _LevelDesc;
        private string[] _DungeonList;
        //---Functions------------------------------------------------------
        public DfnDGList() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialString(ref memStream, ref _ListName, true);
            SheetSerialCommon.SerialString(ref memStream, ref _ListDesc, true);
            SheetSerialCommon.SerialString(ref memStream, ref _LevelDesc, true);
            SheetSerialCommon.SerialList(ref memStream, ref _DungeonList);
        }
        public string ListName { get { return _ListName; } }
        public string ListDesc { get { return _ListDesc; } }
        public string LevelDesc { get { return _LevelDesc; } }
        public string[] DungeonList { get { return _DungeonList; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnDGList

    //!!
    //!---Data Sheet [AttackList]-----------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnAttackList : SheetDfn
    {
        private DfnAttackListEntry[] _Attacks;
        //---Functions------------------------------------------------------
        public DfnAttackList() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialList(ref memStream, ref _Attacks);
        }
        public DfnAttackListEntry[] Attacks { get { return _Attacks; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnAttackList

    //!!
    //!---Data Sheet [Phrase]---------------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnPhrase : SheetDfn
    {
        private string[] _Bricks;
        private string _EffectType;
        private double _RangeMin;
        private double _RangeMax;
        private string _UsableByPlayer;
        private string _Castable;
        private string _ShowInActionProgression;
        private string _ShowInAPOnlyIfLearnt;
        //---Functions------------------------------------------------------
        public DfnPhrase() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            _Bricks = new string[100];
            for (int index = 0; index < 100; index++)
            {
                SheetSerialCommon.SerialString(ref memStream, ref _Bricks[index], true);
            }
            SheetSerialCommon.SerialString(ref memStream, ref _EffectType, true);
            SheetSerialCommon.SerialDouble(ref memStream, ref _RangeMin);
            SheetSerialCommon.SerialDouble(ref memStream, ref _RangeMax);
            SheetSerialCommon.SerialString(ref memStream, ref _UsableByPlayer, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Castable, true);
            SheetSerialCommon.SerialString(ref memStream, ref _ShowInActionProgression, true);
            SheetSerialCommon.SerialString(ref memStream, ref _ShowInAPOnlyIfLearnt, true);
        }
        public string[] Bricks { get { return _Bricks; } }
        public string EffectType { get { return _EffectType; } }
        public double RangeMin { get { return _RangeMin; } }
        public double RangeMax { get { return _RangeMax; } }
        public string UsableByPlayer { get { return _UsableByPlayer; } }
        public string Castable { get { return _Castable; } }
        public string ShowInActionProgression { get { return _ShowInActionProgression; } }
        public string ShowInAPOnlyIfLearnt { get { return _ShowInAPOnlyIfLearnt; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnPhrase

    //!!
    //!---Data Sheet [Brick]----------------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnBrick : SheetDfn
    {
        private DfnBrickConfig _Config;
        private DfnBrickBasic _Basics;
        private DfnBrickClient _Client;
        //---Functions------------------------------------------------------
        public DfnBrick() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialDfn(ref memStream, ref _Config);
            SheetSerialCommon.SerialDfn(ref memStream, ref _Basics);
            SheetSerialCommon.SerialDfn(ref memStream, ref _Client);
        }
        public DfnBrickConfig Config { get { return _Config; } }
        public DfnBrickBasic Basics { get { return _Basics; } }
        public DfnBrickClient Client { get { return _Client; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnBrick

    //!!
    //!---Data Sheet [SpecialEffect]--------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnSpecialEffect : SheetDfn
    {
        private string _Effect1;
        private string _Effect2;
        private string _Effect3;
        private string _Effect4;
        private string _Effect5;
        private string _Effect6;
        //---Functions------------------------------------------------------
        public DfnSpecialEffect() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialString(ref memStream, ref _Effect1, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Effect2, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Effect3, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Effect4, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Effect5, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Effect6, true);
        }
        public string Effect1 { get { return _Effect1; } }
        public string Effect2 { get { return _Effect2; } }
        public string Effect3 { get { return _Effect3; } }
        public string Effect4 { get { return _Effect4; } }
        public string Effect5 { get { return _Effect5; } }
        public string Effect6 { get { return _Effect6; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnSpecialEffect

    //!!
    //!---Data Sheet [Material]-------------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnMaterial : SheetDfn
    {
        private string _UIName;
        private string _MaterailMesh;
        private string _MaterialColor;
        private string _MaterailType;
        private string _Fx;
        //---Functions------------------------------------------------------
        public DfnMaterial() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialString(ref memStream, ref _UIName, true);
            SheetSerialCommon.SerialString(ref memStream, ref _MaterailMesh, true);
            SheetSerialCommon.SerialString(ref memStream, ref _MaterialColor, true);
            SheetSerialCommon.SerialString(ref memStream, ref _MaterailType, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Fx, true);
        }
        public string UIName { get { return _UIName; } }
        public string MaterailMesh { get { return _MaterailMesh; } }
        public string MaterialColor { get { return _MaterialColor; } }
        public string MaterailType { get { return _MaterailType; } }
        public string Fx { get { return _Fx; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnMaterial

    //!!
    //!---Datasubitem [CombineDesigner]-----------------------------------------------------
#if DUPLICATE_DEFINITION // second copy, left out of the build (README)
    /// Refer to the dataformat table for detailed info
    public class DfnCombineDesigner : SheetDfn
    {
        private int _ID;
        private string _ShowName;
        //---Functions------------------------------------------------------
        public DfnCombineDesigner() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialInt32(ref memStream, ref _ID);
            SheetSerialCommon.SerialString(ref memStream, ref _ShowName, true);
        }
        public int ID { get { return _ID; } }
        public string ShowName { get { return _ShowName; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnCombineDesigner

    //!!
    //!---Data Sheet [CombineTable]---------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnCombineTable : SheetDfn
    {
        private DfnCombineDesigner[] _EquipCombine;
        //---Functions------------------------------------------------------
        public DfnCombineTable() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialList(ref memStream, ref _EquipCombine);
        }
        public DfnCombineDesigner[] EquipCombine { get { return _EquipCombine; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnCombineTable
#endif

    //!!
    //!---Data Sheet [GemCompose]-----------------------------------------------
    /// Refer to the dataformat table for detailed info
    public class DfnGemCompose : SheetDfn
    {
        private string _MoneyType;
        private int _Cost;
        private int _Level;
        private int _MaterialCount;
        private int _LingQi;
        //---Functions------------------------------------------------------
        public DfnGemCompose() { }

        public override void Serial(ref MemStream memStream)
        {
            //...basic
            SheetSerialCommon.SerialString(ref memStream, ref _MoneyType, true);
            SheetSerialCommon.SerialInt32(ref memStream, ref _Cost);
            SheetSerialCommon.SerialInt32(ref memStream, ref _Level);
            SheetSerialCommon.SerialInt32(ref memStream, ref _MaterialCount);
            SheetSerialCommon.SerialInt32(ref memStream, ref _LingQi);
        }
        public string moneyType { get { return _MoneyType; } }
        public int cost { get { return _Cost; } }
        public int level { get { return _Level; } }
        public int materialCount { get { return _MaterialCount; } }
        public int lingQi { get { return _LingQi; } }

        //---Variables------------------------------------------------------
        // Please modify the Serial function above if you modified
        // any of the predefined variables in the dataformat file
    }//DfnGemCompose

}//T3Sheets
