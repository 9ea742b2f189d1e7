/*
 * Loads packed game-data sheets from byte arrays and hands them out by path name or numeric id.
 * LoadSheets starts a coroutine that reads records one after another. Each record holds an id, a
 * path whose suffix after the last dot picks a sheet class and a target map, and the sheet's own
 * serialized body. The coroutine yields a frame roughly every 60000 bytes and marks the class name
 * initialized once the whole array is read. SheetList maps ids to paths and is shared by the
 * loader, the two id-list readers and every uint overload; most typed getters finish a sheet
 * lazily on first access by passing the stream kept in obj to LoadSheetWithPB.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using T3Sheets;
using System;
using Common;
/********************************表格管理器*********************************/
public class SheetManager : MonoBehaviour
{

    /// <summary>
    /// Per class name passed to LoadSheets: false from the moment its coroutine starts until the
    /// whole byte array has been read, then true. The name is absent if that class was never loaded
    /// or its array was empty.
    /// </summary>
    Dictionary<string, bool> InitializeFlag = new Dictionary<string, bool>();

    /// <summary>
    /// StringType Start ----- 在LoadSheetsVersion2中由编表类型名获取类型索引时使用
    /// </summary>
    public enum SheetTypeToInt
    {
        SITEM,
        ANIMATION_FX_SET,
        ANIMATION,
        PHRASE_TREE,
        RACE_STATES,
        FX,
        CREATURE,
        ITEM_ADDITIONAL_PROPERTY_DFNLIST,
        DUNGEON,
        MAGIC_WEAPON,
        ACTIVITY,
        DGLIST,
        ATTACK_LIST,
        SPHRASE,
        SBRICK,
        ATTACK_ID,
        ANIMATION_FX,
        ATTACK,
        SPECIAL_EFFECT,
        MATERIAL,
        COMBINE_LIST,
        GEM_RULE,
        VITEM_TABLE,
        XP_TABLE,
        VIP_LIMIT_TABLE,
        /// <summary>
        /// No key in StringTypeToSheetType maps to this value, so LoadSheetsVersion2 never selects
        /// it from a name.
        /// </summary>
        UNKNWON,
    }

    /// <summary>
    /// Maps a type suffix to its per-type map. The values are the very same dictionary instances as
    /// the fields below, so an Add through this table fills the field that the typed getters read.
    /// Clearing a field likewise empties what this table sees.
    /// </summary>
    public SortedDictionary<string, SortedDictionary<string, EntitySheet>> StringTypeToMap;
    /// <summary>
    /// Maps a type suffix to the definition class for that sheet type.
    /// </summary>
    public SortedDictionary<string, Type> StringTypeToRealType;
    /// <summary>
    /// Maps a type suffix to the enum that drives LoadSheetsVersion2's switch. A suffix missing
    /// here makes that lookup throw KeyNotFoundException before the switch is reached.
    /// </summary>
    public SortedDictionary<string, SheetTypeToInt> StringTypeToSheetType;


    /// <summary>
    /// Keyed by full sheet path such as "human.race_stats", and kept in sorted key order, which is
    /// the order GetGemRuleSheet scans.
    /// </summary>
    SortedDictionary<string, EntitySheet> SitemMap = new SortedDictionary<string, EntitySheet>(); // /*EntitySheet目录地图！所有相应的 *Map都是相应的EntitySheet目录地图*/
    SortedDictionary<string, EntitySheet> AnimationMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> AnimationFxSetMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> PhraseTreeMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> RaceStatsMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> FxMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> CreatureMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> ItemAdditionalPropertyDfnlistMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> DungeonMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> MagicWeaponMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> ActivityMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> DglistMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> AttackListMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> SphraseMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> SbrickMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> AttackIdMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> AnimationFxMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> AttackMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> SpecialEffectMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> MaterialtMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> ItemCombineListMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> GemRuleMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> VItemTableMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> XpTableMap = new SortedDictionary<string, EntitySheet>();
    SortedDictionary<string, EntitySheet> VipLimitTableMap = new SortedDictionary<string, EntitySheet>();

    /// <summary>
    /// Maps a sheet id to its full sheet path. It is filled by LoadSheetId, LoadSheepID and each
    /// record read by LoadSheetsVersion2, and every id-based lookup goes through it.
    /// </summary>
    SortedDictionary<uint, string> SheetList = new SortedDictionary<uint, string>();

    /// <summary>
    /// Step size for DoLoadSheets: it yields a frame each time the stream position passes the next
    /// multiple of this value.
    /// </summary>
    const int ONCE_LOAD_BYTES = 60000;//一次约加载这么多字节

    static SheetManager mSheetMgrInstance = null;
    /// <summary>
    /// Lazily attaches the manager to the scene object named "Main", and returns null while no such
    /// object exists, so callers must handle null. AddComponent runs Awake at once on an active
    /// object, so the lookup tables are built by the time the instance is returned.
    /// </summary>
    public static SheetManager GetInstance()
    {
        if (mSheetMgrInstance == null)
        {
            GameObject goMain = GameObject.Find("Main");
            if (goMain != null)
            {
                mSheetMgrInstance = goMain.AddComponent<SheetManager>();
            }
            else
                return null;
        }
        return mSheetMgrInstance;
    }

    /// <summary>
    /// Clearing the maps and nulling the static reference lets a later GetInstance attach a fresh
    /// component instead of returning a destroyed one.
    /// </summary>
    void OnDestroy()
    {
        Clear();
        mSheetMgrInstance = null;
    }

    /// <summary>
    /// Empties every map, SheetList and InitializeFlag but keeps the three lookup tables. Their map
    /// entries still point at the now-empty dictionaries, so loading can start over without Awake
    /// running again. A coroutine still running keeps adding to the cleared maps.
    /// </summary>
    public void Clear()
    {
        SheetList.Clear();
        SitemMap.Clear();
        AnimationMap.Clear();
        AnimationFxSetMap.Clear();
        PhraseTreeMap.Clear();
        RaceStatsMap.Clear();
        FxMap.Clear();
        CreatureMap.Clear();
        ItemAdditionalPropertyDfnlistMap.Clear();
        DungeonMap.Clear();
        MagicWeaponMap.Clear();
        ActivityMap.Clear();
        DglistMap.Clear();
        AttackListMap.Clear();
        SphraseMap.Clear();
        SbrickMap.Clear();
        AttackIdMap.Clear();
        AnimationFxMap.Clear();
        AttackMap.Clear();
        SpecialEffectMap.Clear();
        MaterialtMap.Clear();
        ItemCombineListMap.Clear();
        GemRuleMap.Clear();
        VItemTableMap.Clear();
        XpTableMap.Clear();
        VipLimitTableMap.Clear();

        InitializeFlag.Clear();
    }


    //目录映射
    public void Awake()
    {

        //目录映射字符串
        StringTypeToMap = new SortedDictionary<string, SortedDictionary<string, EntitySheet>>
        {
            {"sitem",SitemMap},
            {"animation_fx_set", AnimationFxSetMap},
            {"animation",AnimationMap},
            {"phrase_tree",PhraseTreeMap},
            {"race_stats",RaceStatsMap},
            {"fx",FxMap},
            {"creature",CreatureMap},
            {"item_addtional_property_dfnlist",ItemAdditionalPropertyDfnlistMap},
            {"dungeon",DungeonMap},
            {"magic_weapon",MagicWeaponMap},
            {"activity",ActivityMap},
            {"dglist",DglistMap},
            {"attack_list",AttackListMap},
            {"sphrase",SphraseMap},
            {"sbrick",SbrickMap},
            {"attack_id",AttackIdMap},
            {"animation_fx",AnimationFxMap},
		    {"attack",AttackMap},
            {"special_effect",SpecialEffectMap},
            {"material",MaterialtMap},
            {"combine_list",ItemCombineListMap},
            {"gem_rule",GemRuleMap},
            {"vitem_table",VItemTableMap},
            {"xp_table",XpTableMap},
            {"vip_limit_table",VipLimitTableMap},
		};

        //目录映射类型
        StringTypeToRealType = new SortedDictionary<string, Type>
        {
            {"sitem",typeof(DfnSItem)},
            {"animation_fx_set",typeof(DfnAnimationFxSet)},
            {"animation",typeof(DfnAnimation)},
            {"phrase_tree",typeof(DfnPhraseTree)},
            {"race_stats",typeof(DfnRaceStats)},
            {"fx",typeof(DfnFx)},
            {"creature",typeof(DfnCreature)},
            {"item_addtional_property_dfnlist",typeof(DfnAddPropList)},
            {"dungeon",typeof(DfnDungeon)},
            {"magic_weapon",typeof(DfnMagicWeapon)},
            {"activity",typeof(DfnActivity)},
            {"dglist",typeof(DfnDGList)},
            {"attack_list",typeof(DfnAttackList)},
            {"sphrase",typeof(DfnPhrase)},
            {"sbrick",typeof(DfnBrick)},
            {"attack_id",typeof(DfnAttackId)},
            {"animation_fx",typeof(DfnAnimationFx)},
            {"attack",typeof(DfnAttackEntry)},       
            {"special_effect",typeof(DfnSpecialEffect)},
            {"material",typeof(DfnMaterial)},
            {"combine_list",typeof(DfnCombineTable)},
            {"gem_rule",typeof(DfnGemRule)},
            {"vitem",typeof(DfnVItem)},
            {"vitem_table",typeof(DfnVItemTable)},
            {"xp_table",typeof(DfnXpTable)},
            {"vip_limit_table",typeof(DfnVipLimitTable)},
		};


        //文件名转目录类型

        StringTypeToSheetType = new SortedDictionary<string, SheetTypeToInt>
        {
            {"sitem",SheetTypeToInt.SITEM},
            {"animation_fx_set",SheetTypeToInt.ANIMATION_FX_SET},
            {"animation",SheetTypeToInt.ANIMATION},
            {"phrase_tree",SheetTypeToInt.PHRASE_TREE},
            {"race_stats",SheetTypeToInt.RACE_STATES},
            {"fx",SheetTypeToInt.FX},
            {"creature",SheetTypeToInt.CREATURE},
            {"item_addtional_property_dfnlist",SheetTypeToInt.ITEM_ADDITIONAL_PROPERTY_DFNLIST},
            {"dungeon",SheetTypeToInt.DUNGEON},
            {"magic_weapon",SheetTypeToInt.MAGIC_WEAPON},
            {"activity",SheetTypeToInt.ACTIVITY},
            {"dglist",SheetTypeToInt.DGLIST},
            {"attack_list",SheetTypeToInt.ATTACK_LIST},
            {"sphrase",SheetTypeToInt.SPHRASE},
            {"sbrick",SheetTypeToInt.SBRICK},
            {"attack_id",SheetTypeToInt.ATTACK_ID},
            {"animation_fx",SheetTypeToInt.ANIMATION_FX},
            {"attack",SheetTypeToInt.ATTACK},
            {"special_effect",SheetTypeToInt.SPECIAL_EFFECT},
            {"material",SheetTypeToInt.MATERIAL},
            {"combine_list",SheetTypeToInt.COMBINE_LIST},
            {"gem_rule",SheetTypeToInt.GEM_RULE},
            {"vitem_table",SheetTypeToInt.VITEM_TABLE},
            {"xp_table",SheetTypeToInt.XP_TABLE},
            {"vip_limit_table",SheetTypeToInt.VIP_LIMIT_TABLE},
        
        };
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so a caller's changes affect
    /// IsSheetInitialized.
    /// </summary>
    public Dictionary<string, bool> GetInitializeFlag()
    {
        return InitializeFlag;
    }

    public void Init()
    {
    }

    /// <summary>
    /// Reports only whether the stream is non-null.
    /// </summary>
    private bool BytesBlockCheck(ref ZenraLix.MemStream memStream, string lockSlot)
    {
        if (memStream == null)
            return false;
        return true;
    }

    /// <summary>
    /// 由ID——SheetName List文件加载出所有的图表ID和名称Dictionary
    /// </summary>
    /// <param name="stream">Stream.</param>
    public void LoadSheetId(Stream stream)
    {
        // Reads consecutive pairs of a 32-bit id and a BinaryReader length-prefixed string until
        // the stream end. A duplicate id makes SortedDictionary.Add throw; the catch logs a
        // warning and skips the remaining pairs, while pairs already added stay. A truncated final
        // pair throws EndOfStreamException with the same outcome.
        BinaryReader reader = new BinaryReader(stream);
        try
        {
            while (stream.Position != stream.Length)
            {
                uint id = reader.ReadUInt32();
                string name = reader.ReadString();
                SheetList.Add(id, name);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex);
        }
    }

    //按照游戏循环加载表格
    System.Collections.IEnumerator DoLoadSheets(byte[] bytes, string className)
    {
        // An empty or null array ends the coroutine before InitializeFlag gets any entry, so
        // IsSheetInitialized stays false for that class.
        if (bytes == null || bytes.Length <= 0)
            yield break;

        // Marks the class as loading without overwriting a true left by an earlier completed load
        // of the same class.
        if (!InitializeFlag.ContainsKey(className))
            InitializeFlag[className] = false;

        // Every sheet read from this array shares this one MemStream and keeps it in obj for later
        // lazy loading.
        ZenraLix.MemStream memStream = new ZenraLix.MemStream(bytes, bytes.Length, false);
        memStream.Move(-4);

        uint sheetLength = 0;
        // Used to bound each record's declared length against the bytes left.
        uint fileLength = (uint)bytes.Length;

        int cycle = 0;
        while (memStream.GetPos() < (long)memStream.Length())
        {
            try
            {
                // If this read throws, the error is logged and the loop carries on with
                // sheetLength still holding the previous record's value, which is 0 on the first
                // pass.
                memStream.Serial(ref sheetLength);
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("CurPos: " + memStream.GetPos().ToString() + ", length: " + memStream.Length().ToString());
                Debug.LogError("LoadSheet " + className + " error : " + ex.ToString());
            }

            // A declared length larger than the bytes remaining ends the coroutine without setting
            // InitializeFlag to true. For example, a 1000-byte array at position 996 with
            // sheetLength 10 gives 10 > 4, so loading stops. The length is only checked here; the
            // record itself is consumed by LoadSheetsVersion2 reading its fields.
            if (sheetLength > fileLength - memStream.GetPos())
                yield break;

            // Exceptions from here, for example an unknown type suffix, are not caught, so the
            // coroutine stops and the flag stays false.
            LoadSheetsVersion2(memStream, className);

            // Yields at most once per record. With cycle starting at 0, the first record that
            // moves the position past 0 yields and sets cycle to 1, and the next yield waits until
            // the position exceeds 60000, then 120000. If one record jumps from 10000 to 150000,
            // it yields with cycle 2. The following record also yields with cycle 3, after which
            // the threshold is 180000.
            if (memStream.GetPos() > ONCE_LOAD_BYTES * cycle)
            {
                ++cycle;
                yield return 1;
            }
        }

        // Reached only when the loop ends because the position reached the stream length.
        InitializeFlag[className] = true;
    }
    /// <summary>
    /// Returns at once while the sheets appear over several frames, so callers poll
    /// IsSheetInitialized(className) before using them. className must be a type suffix known to
    /// the lookup tables, or empty so that each record takes its type from its own path. A null
    /// className makes InitializeFlag.ContainsKey throw inside the coroutine.
    /// </summary>
    public void LoadSheets(byte[] bytes, string className)
    {
        StartCoroutine(DoLoadSheets(bytes, className));
    }
    /// <summary>
    /// Reads one record: the id, the path, then the body through the sheet's own Serial.
    /// </summary>
    private void LoadSheetsVersion2(ZenraLix.MemStream memStream, string className)
    {
        if (memStream == null)
            return;

        uint idOut = 0;
        string pathOut = string.Empty;
        memStream.Serial(ref idOut);
        memStream.Serial(ref pathOut);

        // With no class name, the suffix after the last dot is used, so "human.race_stats" gives
        // "race_stats". A path without a dot leaves className empty, and the lookup below then
        // throws KeyNotFoundException. The derived name is local and does not change the key
        // DoLoadSheets uses for InitializeFlag.
        if (string.IsNullOrEmpty(className))
        {
            var pathArray = pathOut.Split('.');
            if (pathArray != null && pathArray.Length >= 2)
            {
                className = pathArray[pathArray.Length - 1];
            }
        }

        EntitySheet s = null;


        // Unknown suffixes throw here; the default branch below is reached only by an enum value
        // with no case.
        SheetTypeToInt IntType = StringTypeToSheetType[className];

        switch (IntType)
        {

            case SheetTypeToInt.SITEM:
                s = new ItemSheet();
                break;

            case SheetTypeToInt.SPHRASE:
                s = new T3Sheets.PhraseSheet();
                break;

            case SheetTypeToInt.SBRICK:
                s = new BrickSheet();
                break;

            case SheetTypeToInt.CREATURE:
                s = new NpcSheet();
                break;

            case SheetTypeToInt.MATERIAL:
                s = new MaterialSheet();
                break;

            case SheetTypeToInt.MAGIC_WEAPON:
                s = new MagicWeaponSheet();
                break;

            case SheetTypeToInt.RACE_STATES:// "race_stats":
                s = new CharacterSheet();
                break;
            case SheetTypeToInt.ANIMATION_FX:// "animation_fx":
                s = new AnimationFxSheet();
                break;
            case SheetTypeToInt.ANIMATION_FX_SET:// "animation_fx_set":
                s = new AnimationFxSetSheet();
                break;
            case SheetTypeToInt.ATTACK_LIST:// "attack_list":
                s = new AttackListSheet();
                break;
            case SheetTypeToInt.ATTACK_ID:// "attack_id":
                s = new CAttackIDSheet();
                break;
            case SheetTypeToInt.ATTACK:// "attack":
                s = new CAttackSheet();
                break;

            case SheetTypeToInt.ANIMATION:// "animation":
                s = new CAnimationSheet();
                break;

            case SheetTypeToInt.PHRASE_TREE:// "phrase_tree":
                s = new PhraseTreeSheet();
                break;
            case SheetTypeToInt.FX:// "fx":
                s = new FXSheet();
                break;
            case SheetTypeToInt.ITEM_ADDITIONAL_PROPERTY_DFNLIST:// "item_addtional_property_dfnlist":
                s = new AdditionalPropertyListSheet();
                break;
            case SheetTypeToInt.DUNGEON:// "dungeon":
                s = new DungeonSheet();
                break;
            case SheetTypeToInt.DGLIST:// "dglist":
                s = new DgListSheet();
                break;
            case SheetTypeToInt.SPECIAL_EFFECT:// "special_effect":
                s = new SpecialEffectSheet();
                break;
            case SheetTypeToInt.COMBINE_LIST:// "combine_list":
                s = new ItemCombineListSheet();
                break;
            case SheetTypeToInt.ACTIVITY:
                s = new ActivitySheet();
                break;
            case SheetTypeToInt.GEM_RULE:
                s = new GemRuleSheet();
                break;
            case SheetTypeToInt.VITEM_TABLE:
                s = new VItemTableSheet();
                break;
		    case SheetTypeToInt.XP_TABLE:
			    s = new XpTableSheet();
			    break;
            case SheetTypeToInt.VIP_LIMIT_TABLE:
                s = new VipLimitTableSheet();
                break;
            default:
                throw (new System.Exception("Load Sheet Blocked find NO Type Fixed, when ####" + pathOut));
        }

        // If the path is already mapped, the earlier sheet stays in the map with its id. The new
        // object is still deserialized below so the stream advances past this record, and is then
        // discarded.
        if (!StringTypeToMap[className].ContainsKey(pathOut))
        {
            s.sheetID.BuildSheetID(idOut, pathOut, className, s.GetType());
            StringTypeToMap[className].Add(pathOut, s);
        }

        // Likewise the first path recorded for an id wins, including one put there by LoadSheetId
        // or LoadSheepID.
        if (!SheetList.ContainsKey(idOut))
        {
            SheetList.Add(idOut, pathOut);
        }

        // Keeps the stream reference so a getter can later call LoadSheetWithPB; IsLoaded false
        // tells the getters that this step is still pending.
        s.obj = memStream;
        s.IsLoaded = false;
        try
        {
            // Must consume exactly this record's bytes, since the next record is read from
            // wherever this call leaves the position.
            s.Serial(ref memStream);
        }
        catch (System.Exception ex)
        {
            // On failure the id and path are removed from SheetList and the map whether or not the
            // path starts with '_'. This also drops an entry an earlier record had added under the
            // same id or path. Debug.Break then pauses play in the editor, and the stream position
            // stays wherever Serial stopped.
            Debug.LogError("LoadSheet " + pathOut + " error : " + ex.ToString());
            if (pathOut != null && pathOut.Length > 1 && pathOut[0] == '_')
            {
                if (SheetList.ContainsKey(idOut))
                    SheetList.Remove(idOut);
                if (StringTypeToMap[className].ContainsKey(pathOut))
                    StringTypeToMap[className].Remove(pathOut);
            }
            else
            {
                if (SheetList.ContainsKey(idOut))
                    SheetList.Remove(idOut);
                if (StringTypeToMap[className].ContainsKey(pathOut))
                    StringTypeToMap[className].Remove(pathOut);
            }

            Debug.Break();
        }
    }

    /// <summary>
    /// True only after a DoLoadSheets run for this name has read its array to the end.
    /// </summary>
    public bool IsSheetInitialized(string className)
    {
        if (InitializeFlag.ContainsKey(className) && InitializeFlag[className])
            return true;
        return false;
    }

    /// <summary>
    /// Thin wrapper over SheetList; sheetName is null when the result is false.
    /// </summary>
    public bool TryGetSheetName(uint sheetId, out string sheetName)
    {
        if (!SheetList.TryGetValue(sheetId, out sheetName))
            return false;

        return true;
    }

    /// <summary>
    /// Returns the first non-null entry in the map's key order, without the lazy LoadSheetWithPB
    /// step the other getters run. Returns null if the map is empty or that entry is not a
    /// GemRuleSheet.
    /// </summary>
    public GemRuleSheet GetGemRuleSheet()
    {
        if (GemRuleMap.Count <= 0)
            return null;

        foreach (var kv in GemRuleMap)
        {
            if (kv.Value != null)
            {
                GemRuleSheet gemRule = kv.Value as GemRuleSheet;
                return gemRule;

            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the other getters, an unloaded brick sheet is finished with AfterSerial, and this
    /// method neither sets IsLoaded nor clears obj itself.
    /// </summary>
    public BrickSheet GetBrickSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!SbrickMap.TryGetValue(sheetName, out sheet))
            return null;
        if (!sheet.IsLoaded)
            sheet.AfterSerial();
        return sheet as BrickSheet;
    }
	/// <summary>
	/// Id 0 means no sheet. Otherwise the id is resolved to a path through SheetList and the string
	/// overload does the rest; every uint overload below follows this pattern.
	/// </summary>
	public BrickSheet GetBrickSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetBrickSheet(sheetName);
	}
     

    /// <summary>
    /// LoadSheetWithPB runs on the stream kept from loading, and IsLoaded is set and obj dropped
    /// only if it returns normally. A throw therefore leaves the sheet to be retried on the next
    /// call; the other typed getters repeat this step on their own maps.
    /// </summary>
    public PhraseSheet GetPhraseSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!SphraseMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as PhraseSheet;
    }
    
    public PhraseSheet GetPhraseSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetPhraseSheet(sheetName);
	}
    
    
    /// <summary>
    /// Looks sheets up in the "sitem" map.
    /// </summary>
    public ItemSheet GetItemSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!SitemMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as ItemSheet;
    }
    public ItemSheet GetItemSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetItemSheet(sheetName);
	}

    /// <summary>
    /// Looks sheets up in the "creature" map, whose entries are built as NpcSheet.
    /// </summary>
    public NpcSheet GetNpcSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!CreatureMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as NpcSheet;
    }
	
	public NpcSheet GetNpcSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetNpcSheet(sheetName);
	}
	
    /// <summary>
    /// Looks sheets up in the "material" map.
    /// </summary>
    public MaterialSheet GetMaterialSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!MaterialtMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as MaterialSheet;
    }
	public MaterialSheet GetMaterialSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetMaterialSheet(sheetName);
	}

    /// <summary>
    /// Looks sheets up in the "magic_weapon" map.
    /// </summary>
    public MagicWeaponSheet GetMagicWeaponSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!MagicWeaponMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as MagicWeaponSheet;
    }
	public MagicWeaponSheet GetMagicWeaponSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetMagicWeaponSheet(sheetName);
	}

    /// <summary>
    /// Looks sheets up in the "activity" map.
    /// </summary>
    public ActivitySheet GetActivitySheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!ActivityMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as ActivitySheet;
    }
    public ActivitySheet GetActivitySheet(uint sheetId)
    {
        if (sheetId == 0)
            return null;
        string sheetName = null;
        if (!TryGetSheetName(sheetId, out sheetName))
            return null;
        return GetActivitySheet(sheetName);
    }

    /// <summary>
    /// Looks sheets up in the "race_stats" map; GetSheetByRace picks fixed paths from it.
    /// </summary>
    public CharacterSheet GetCharacterSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!RaceStatsMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as CharacterSheet;
    }
	public CharacterSheet GetCharacterSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetCharacterSheet(sheetName);
	}
	
	/// <summary>
	/// Looks sheets up in the "animation_fx" map, which is separate from the "animation_fx_set" map
	/// used by GetAnimationFxSetSheet.
	/// </summary>
	public AnimationFxSheet GetAnimationFxSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!AnimationFxMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as AnimationFxSheet;
    }
	
	public AnimationFxSheet GetAnimationFxSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetAnimationFxSheet(sheetName);
	}
    
	public AnimationFxSetSheet GetAnimationFxSetSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!AnimationFxSetMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as AnimationFxSetSheet;
    }
	
	public AnimationFxSetSheet GetAnimationFxSetSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetAnimationFxSetSheet(sheetName);
	}

    /// <summary>
    /// Looks sheets up in the "attack_list" map.
    /// </summary>
    public AttackListSheet GetAttackListSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!AttackListMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as AttackListSheet;
    }
	
	public AttackListSheet GetAttackListSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetAttackListSheet(sheetName);
	}

    /// <summary>
    /// Looks sheets up in the "animation" map.
    /// </summary>
    public CAnimationSheet GetCAnimationSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!AnimationMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as CAnimationSheet;
    }
	
	public CAnimationSheet GetCAnimationSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetCAnimationSheet(sheetName);
	}
	
    /// <summary>
    /// Looks sheets up in the "phrase_tree" map; GetPhraseTreeSheetByRole picks fixed paths from
    /// it.
    /// </summary>
    public PhraseTreeSheet GetPhraseTreeSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!PhraseTreeMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as PhraseTreeSheet;
    }
	
	public PhraseTreeSheet GetPhraseTreeSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetPhraseTreeSheet(sheetName);
	}
	
    /// <summary>
    /// Looks sheets up in the "fx" map.
    /// </summary>
    public FXSheet GetFXSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!FxMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as FXSheet;
    }
	
	public FXSheet GetFXSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetFXSheet(sheetName);
	}

    /// <summary>
    /// Looks sheets up in the map registered under the key spelled
    /// "item_addtional_property_dfnlist", and record paths must use that same suffix.
    /// </summary>
    public AdditionalPropertyListSheet GetAdditionalPropertyListSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!ItemAdditionalPropertyDfnlistMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as AdditionalPropertyListSheet;
    }
	public AdditionalPropertyListSheet GetAdditionalPropertyListSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetAdditionalPropertyListSheet(sheetName);
	}

    /// <summary>
    /// Looks sheets up in the "dungeon" map.
    /// </summary>
    public DungeonSheet GetDungeonSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!DungeonMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as DungeonSheet;
    }
	
	public DungeonSheet GetDungeonSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetDungeonSheet(sheetName);
	}
	
	/// <summary>
    /// 不推荐调用这个方法， 副本掉落列表！
    /// </summary>
    public SortedDictionary<string, EntitySheet> GetDgListMap()
    {
        // Returns the live map without running the lazy load step, so entries seen by iterating it
        // may still have IsLoaded false.
        return DglistMap;
    }
	
	/// <summary>
	/// Looks sheets up in the "dglist" map.
	/// </summary>
	public DgListSheet GetDgListSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!DglistMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as DgListSheet;
    }

	public DgListSheet GetDgListSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetDgListSheet(sheetName);
	}

	/// <summary>
	/// Looks sheets up in the "special_effect" map.
	/// </summary>
	public SpecialEffectSheet GetSpecialEffectSheet(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
            return null;

        EntitySheet sheet = null;
        if (!SpecialEffectMap.TryGetValue(sheetName, out sheet))
            return null;

        if (!sheet.IsLoaded)
        {
            sheet.LoadSheetWithPB(sheet.obj);
            sheet.IsLoaded = true;
            sheet.obj = null;
        }

        return sheet as SpecialEffectSheet;
    }
	
	public SpecialEffectSheet GetSpecialEffectSheet(uint sheetId)
	{
		if (sheetId == 0)
			return null;
		string sheetName = null;
		if(!TryGetSheetName(sheetId, out sheetName))
			return null;
		return GetSpecialEffectSheet(sheetName);
	}

    public void BuildSheetMap(out SortedDictionary<string, EntitySheet> sheetMap, string sheetType)
    {
        // Hands back the live map for a type suffix; for an unknown suffix TryGetValue leaves
        // sheetMap null.
        if (!StringTypeToMap.TryGetValue(sheetType, out sheetMap))
            return;
    }

    /// <summary>
    /// 读取sheets.txt。用户编辑时使用，客户端不需要该方法
    /// </summary>
    /// <param name="SheetTxt"></param>
    public void LoadSheepID(string SheetTxt)//加载工具生成的ID表格文件
    {
        // Replaces rather than merges with any ids loaded so far, including ones added by
        // LoadSheetsVersion2.
        SheetList.Clear();

        string[] ChangeLine = new string[] { "\n" };
        string[] SplitSheet = new string[] { "id:", "file:", "\r" };

        string[] list = SheetTxt.Split(ChangeLine, System.StringSplitOptions.RemoveEmptyEntries);
        try
        {
            for (int i = 0; i < list.Length; i++)
            {
                // For example, "id: 12 file: human.race_stats" splits into " 12 " and "
                // human.race_stats", which gives id 12 mapped to "human.race_stats". A line that
                // does not yield exactly two parts is logged and skipped.
                string[] result = list[i].Trim().Split(SplitSheet, System.StringSplitOptions.RemoveEmptyEntries);
                if (result.Length == 2)
                {
                    // A non-numeric id or a duplicate throws out of the loop, so later lines are
                    // not read while earlier ones stay.
                    SheetList.Add(Convert.ToUInt32(result[0].Trim()), result[1].Trim());
                }
                else
                {
                    DebugLog.LogWarning(list[i] + " add to SheetList failed");
                }

            }
        }
        catch (System.Exception ex)
        {
            DebugLog.LogWarning("error probed in sheets.txt + "+ex.ToString());
        }

    }

    /// <summary>
    /// 根据表格名字获取表格
    /// 注意!如果表格是未经加载的，这个过程十分耗时
    /// </summary>
    public EntitySheet GetSheetByName(string name)
    {
        // The type is the text after the last dot, or the whole name when there is no dot, because
        // LastIndexOf gives -1 and Substring(0) follows. A null name throws here.
        string type = name.Substring(name.LastIndexOf(".") + 1);

        SortedDictionary<string, EntitySheet> Map = null;
        if (!StringTypeToMap.TryGetValue(type, out Map))
            return null;

        EntitySheet entitySheet = null;
        if (!Map.TryGetValue(name, out entitySheet))
            return null;

        if (!entitySheet.IsLoaded)
        {
            // Runs the same lazy step as the typed getters, so any sheet type can be fetched by
            // path.
            entitySheet.LoadSheetWithPB(entitySheet.obj);
            entitySheet.IsLoaded = true;
            entitySheet.obj = null;
        }
        return entitySheet;
    }

    /// <summary>
    /// A type mismatch yields null, just like a missing sheet.
    /// </summary>
    public T GetSheetByName<T>(string name) where T : class
    {
        EntitySheet sheet = GetSheetByName(name);
        return sheet as T;
    }

    /// <summary>
    /// Null covers an unknown id, a missing sheet and a type mismatch alike.
    /// </summary>
    public T GetSheetByID<T>(uint sheetID) where T : class
    {
        EntitySheet sheet = GetSheetByID(sheetID);
        return sheet as T;
    }

    /// <summary>
    /// 根据表格ID获取表格
    /// 注意!如果表格是未经加载的，这个过程十分耗时
    /// </summary>
    public EntitySheet GetSheetByID(uint sheetID)
    {
        // Id 0 is treated as no sheet, as in the typed uint overloads.
        if (sheetID == 0)
            return null;

        string sheetName = null;
        if (!SheetList.TryGetValue(sheetID, out sheetName))
            return null;

        EntitySheet sheet = GetSheetByName(sheetName);
        return sheet;
    }

    /// <summary>
    /// 通过角色类型获取技能树表格
    /// </summary>
    public PhraseTreeSheet GetPhraseTreeSheetByRole(Common.ERole role)
    {
        // Each of the four roles maps to a fixed path in the phrase_tree map; any other role
        // returns null.
        PhraseTreeSheet sheet = null;
        switch (role)
        {
            case ERole.FeiYu:
                sheet = GetPhraseTreeSheet("feiyu.phrase_tree");
                break;

            case ERole.WuLing:
                sheet = GetPhraseTreeSheet("wuling.phrase_tree");
                break;

            case ERole.WuSheng:
                sheet = GetPhraseTreeSheet("wusheng.phrase_tree");
                break;

            case ERole.XianYi:
                sheet = GetPhraseTreeSheet("xianyi.phrase_tree");
                break;

            default:
                break;
        }

        return sheet;
    }

    /// <summary>
    /// 根据种族获取角色图表
    /// </summary>
    public CharacterSheet GetSheetByRace(Common.ERace race)
    {
        // Three races map to fixed race_stats paths; any other race returns null.
        switch (race)
        {
            case ERace.Human:
                return GetCharacterSheet("human.race_stats");

            case ERace.Immortal:
                return GetCharacterSheet("immortal.race_stats");

            case ERace.Ogre:
                return GetCharacterSheet("ogre.race_stats");

            default:
                break;
        }
        return null;
    }


    /// <summary>
    /// 根据sheetid获取编表类型
    /// </summary>
    public string GetSheetTypeByID(uint sheetID)
    {
        // For example, an id mapped to "wuling.phrase_tree" gives "phrase_tree". A path with no
        // dot is returned whole, and an unknown id gives an empty string.
        if (SheetList.ContainsKey(sheetID))
        {
            string array = SheetList[sheetID];
            int index = array.LastIndexOf('.');
            array = array.Substring(index + 1);
            return array;
        }

        return string.Empty;
    }

    public void SaveXml()
    {
    }
}
