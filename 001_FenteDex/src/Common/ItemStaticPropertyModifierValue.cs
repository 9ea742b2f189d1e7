/*
 * Keeps one item property as an ID plus either a flat value or a scaled value, and keeps them in
 * step with a packed 64-bit value in the ZenraLix database. BuildObserver finds the ':BIN_VALUE'
 * leaf under a property branch and hooks an ItemPropertyDBObserver onto it. It routes the
 * observer's Update to OnUpdate, which reads the leaf, unpacks it into the ID and values, then
 * calls the registered ValueChangedHandle. ItemStaticPropertyID identifies the property for
 * comparison, and TranslateIDToShowName turns it into a display string.
 * InitItemStaticPropertyModifierValue sets the same fields directly, with no database link.
 */
using System;

namespace Common
{
    //Item静态属性的自动Observer
    public class ItemPropertyDBObserver : ZenraLix.IPropertyObserver
    {
        public delegate void PropertyValueChanged();
        public PropertyValueChanged OnPropertyValueChanged = null;

        /// <summary>
        /// The node argument is ignored: every update on the observed leaf just calls
        /// OnPropertyValueChanged, and nothing happens while it is null.
        /// </summary>
        public override void Update(int node)
        {
            if (OnPropertyValueChanged != null)
            {
                OnPropertyValueChanged();
            }
        }
    };

    //Item属性--基础类
	public class ItemPropertyModifierValue<T> where T : class, new()
	{
		/// <summary>
		/// Flat amount and scaled amount; after SerialFromBinProperty at most one of the two is
		/// nonzero.
		/// </summary>
		protected int _Modifier;
		protected int _Multifier;
		protected T _ID;
		
		public ItemPropertyModifierValue() {
			_Modifier = 0;
			_Multifier = 0;
			// The new() constraint lets the ID be built here, so _ID is not null on a freshly
			// built object and subclasses can write its fields right away.
			_ID = Activator.CreateInstance<T>();
		}
		
		public bool HasModifierValue
		{
			get {
				// Any nonzero value counts, including a negative one set through
				// InitItemStaticPropertyModifierValue.
				if( _Modifier != 0 )
					return true;
				return false;
			}
		}
		
		public bool HasMultifierValue
		{
			get {
				if( _Multifier != 0 )
					return true;
				return false;
			}
		}
		
		public bool HasAnyValue
		{
			get {
				return HasModifierValue || HasMultifierValue;
			}
		}
		
		public T ID {
			get {
				return _ID;
			}
		}
		
		public int Modifier {
			get {
			 	return _Modifier;
			}
		}
		
		//实际的千分之值
		public int Multifier {
			get {
				return _Multifier;
			}
		}
		
		//百分比，单独一个属性能增加的最大百分比
		public float PercentMultifier {
			get {
				// Divides by 100: a stored 250 gives 2.5.
				return _Multifier / 100.0f;
			}
		}
		
		//以万为统计，单独一个属性总共能增加的百分比
		public float RatioMultifier 
		{
			get {
				// Divides by 10000: a stored 250 gives 0.025, the percent figure expressed as a
				// ratio.
				return _Multifier / 10000.0f;
			}
		}

        public virtual string TranslateIDToShowName()
        {
            string name = string.Empty;
            return name;
        }
        /// <summary>
        /// The base version decodes nothing and returns false; the static subclass overrides it
        /// with the real unpacking.
        /// </summary>
        protected virtual bool SerialFromBinProperty(long binProperty)
        {
            return false;
        }
    }
    //---------------------------------------------------------------------------
    //class:			ItemStaticPropertyID
    //description:		物品属性ID类，主要标示一个物品属性--主要为了提取数据
    //date 2013/7/31
    //-------------------------------------------------------------------
    public class ItemStaticPropertyID
    {
        public CharacterPropertyType characterPropertyType;
        public int typeIndex;
        public SpecialPropertyStateType specialPropertyStateType;

        //比较判断
        public bool IsEqual(ItemStaticPropertyID id)
        {
            // A null argument never matches.
            if (id == null)
                return false;
            if (characterPropertyType == id.characterPropertyType && 
                typeIndex == id.typeIndex)
            {
                // The state type only counts for SpecialProperty. Two BattleProperty IDs with
                // equal index match even if their specialPropertyStateType differs, while two
                // SpecialProperty IDs need all three fields equal.
                if (characterPropertyType == CharacterPropertyType.SpecialProperty)
                {
                    if (specialPropertyStateType == id.specialPropertyStateType)
                        return true;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }
    //---------------------------------------------------------------------------
    //class:			ItemStaticPropertyModifierValue
    //description:		物品静态属性，只是存储值，不判断生效
    //描述一个物品属性，用ID和值来描述/包含监视器
    //date 2013/7/31
    //-------------------------------------------------------------------
    public class ItemStaticPropertyModifierValue : ItemPropertyModifierValue<ItemStaticPropertyID>
    {
        public delegate void ValueChangedHandle(ItemStaticPropertyModifierValue value);
        
        /// <summary>
        /// One observer per instance, created with the object and reused by every BuildObserver
        /// call.
        /// </summary>
        ItemPropertyDBObserver dbObserver = new ItemPropertyDBObserver();
        /// <summary>
        /// The leaf that OnUpdate reads; it stays 0 until BuildObserver finds a valid leaf.
        /// </summary>
        int binPropertyLeaf = 0;
        ValueChangedHandle OnPropChanged;
        
        public ItemStaticPropertyModifierValue()
        { }
        
        public ItemStaticPropertyModifierValue(int modifier, int multifier, 
            CharacterPropertyType type, int index, SpecialPropertyStateType stateType) 
        {
            InitItemStaticPropertyModifierValue(modifier, multifier, type, index, stateType);
        }
        
        public void Clear()
        {
            // Drops both callbacks and forgets the leaf without calling into DBRoot; with the
            // observer's delegate null, later updates on the leaf reach nothing.
            OnPropChanged = null;
            binPropertyLeaf = 0;
            dbObserver.OnPropertyValueChanged = null;
        }

        //ItemStaticPropertyModifierValue创建
        public void BuildObserver(int propBranch, ValueChangedHandle delegateValueChanged, bool needAddObserver = true)
        {
            // An invalid branch or a missing ':BIN_VALUE' leaf returns early, attaching no
            // observer and leaving the current values untouched.
            if (!ZenraLix.DBRoot.CheckBranchNode(propBranch))
                return;
            int leaf = FenteDex.RSingleton<ZenraLix.DBRoot>.Instance.GetLeaf(propBranch, ":BIN_VALUE");
            if (!ZenraLix.DBRoot.CheckLeafNode(leaf))
                return;
            ZenraLix.DBRoot dbRoot = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance();
            // The leaf is stored before the observer is wired and before the first OnUpdate,
            // because OnUpdate reads binPropertyLeaf.
            binPropertyLeaf = leaf;
            dbRoot.AddLeafObserver(binPropertyLeaf, dbObserver);
            dbObserver.OnPropertyValueChanged = OnUpdate;
            // With needAddObserver false the values still refresh on change, but no caller
            // callback is stored; a callback stored by an earlier call stays in place.
            if (needAddObserver)
            {
                OnPropChanged = delegateValueChanged;
            }
            // The first read fills the fields with the current database value right away, and the
            // callback, if any, fires once.
            OnUpdate();
        }

        //属性值发生改变
        public void OnUpdate()
        {
            ZenraLix.DBRoot dbRoot = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance();
            // Reads the whole packed value and overwrites the ID, modifier and multifier before
            // telling the listener, so the listener sees the decoded state.
            long value = dbRoot.GetValue64(binPropertyLeaf);
            SerialFromBinProperty(value);
            if (OnPropChanged != null)
            {
                OnPropChanged(this);
            }
        }

        //重载LC属性，增加new
        protected override bool SerialFromBinProperty(long binProperty)
        {
            // Unpacks from the low bits up: bits 0-3 are the property type, bits 4-9 the type
            // index, bits 10-25 an unsigned 16-bit amount, bit 26 whether that amount is the
            // modifier (set) or the multifier (clear), and bits 27-32 the special state. Example:
            // 2 | 3<<4 | 500<<10 | 1<<26 gives type 2, index 3, modifier 500, multifier 0, state
            // 0, and returns true.
            long tValue = 0;
            tValue = binProperty & 15;
            _ID.characterPropertyType = (CharacterPropertyType)tValue;
            binProperty >>= 4;
            tValue = binProperty & 63;
            _ID.typeIndex = (int)tValue;
            binProperty >>= 6;
            tValue = binProperty & 65535;
            binProperty >>= 16;
            // Only one value is kept and the other is zeroed, so HasModifierValue and
            // HasMultifierValue are not both true after decoding; amounts range from 0 to 65535.
            if ((binProperty & 1) != 0)
            {
                _Modifier = (int)tValue;
                _Multifier = 0;
            }
            else
            {                
                _Modifier = 0;
                _Multifier = (int)tValue;
            }
            binProperty >>= 1;
            tValue = binProperty & 63;
            _ID.specialPropertyStateType = (SpecialPropertyStateType)tValue;
            binProperty >>= 6;
            // Any bits left above bit 32 make the result false, though all fields are already
            // written by then; a negative input also ends here, since >> on a long keeps the sign
            // bits.
            if (binProperty != 0)
            {
                return false;
            }
            return true;
        }

        public void InitItemStaticPropertyModifierValue(int modifier, int multifier,
            CharacterPropertyType type, int index, SpecialPropertyStateType stateType)
        {
            // Stores the arguments as given with no range check, so values the packed form could
            // not carry are kept as they are.
            _ID.characterPropertyType = type;
            _ID.typeIndex = index;
            _ID.specialPropertyStateType = stateType;
            _Modifier = modifier;
            _Multifier = multifier;
        }

        public CharacterPropertyType characterPropertyType
        {
            get { return _ID.characterPropertyType; }
        }

        public int TypeIndex
        {
            get { return _ID.typeIndex; }
        }

        public SpecialPropertyStateType specialPropertyStateType
        {
            get { return _ID.specialPropertyStateType; }
        }

        //属性中文名
        public override string TranslateIDToShowName()
        {
            // The three table-backed types cast typeIndex to their enum and use the enum name as
            // the lookup key; an index with no enum member gives its number as the key.
            if (_ID.characterPropertyType == CharacterPropertyType.BattleProperty)
            {
                BattlePropertyType index = (BattlePropertyType)_ID.typeIndex;
                return GalsaTix.StringManagerParser.instance().GetStaticStringVal(index.ToString());
            }
            else if (_ID.characterPropertyType == CharacterPropertyType.Characteristics)
            {
                CharacteristicsType index = (CharacteristicsType)_ID.typeIndex;
                return GalsaTix.StringManagerParser.instance().GetStaticStringVal(index.ToString());
            }
            else if (_ID.characterPropertyType == CharacterPropertyType.Score)
            {
                ScoresType index = (ScoresType)_ID.typeIndex;
                return GalsaTix.StringManagerParser.instance().GetStaticStringVal(index.ToString());
            }
            else if (_ID.characterPropertyType == CharacterPropertyType.SpecialProperty)
            {
                // Joins the SpecialPropertyType name and the state name with an underscore, making
                // no string table lookup; undefined values show as numbers.
                string name = string.Format("{0}_{1}", (SpecialPropertyType)_ID.typeIndex, _ID.specialPropertyStateType).ToString();
                return name;
            }
            else
            {
                return "UnKnown Type";
            }
        }
    };
}
