/*
 * Holds tab-separated word tables and finds a text cell by row key and column name. EntityWords
 * maps each header column name to its index through buildSheetHeader. It stores every row as
 * (index, text) pairs under the row's key through buildSheetRow, and getTargetString joins the
 * two. SheetWordsManager is one shared grid of EntityWords indexed by language and sheet type:
 * addEntityWords fills it, and getPhraseWords reads it, falling back to a caller default when
 * anything is missing.
 */
using System;
using System.Collections.Generic;
using ZenraLix;
using Common;
using Object = UnityEngine.Object;

namespace T3Sheets
{
    public class EntityWords
    {
        /// <summary>
        /// Scratch pair reused while each row is built; it carries no state between calls.
        /// </summary>
        private KeyValuePair<uint, string> _IdToTarget;

        /// <summary>
        /// Maps a row key to that row's cells, each a zero-based column index and its text.
        /// </summary>
        private Dictionary<string, List<KeyValuePair<uint, string>>> _SheetRow = new Dictionary<string, List<KeyValuePair<uint, string>>>();

        /// <summary>
        /// Maps a column name to its zero-based index, shared by every row of this table.
        /// </summary>
        private Dictionary<string, uint> _SheetColumns = new Dictionary<string, uint>();


        public EntityWords()
        {

        }

        /// <summary>
        /// Splits on tabs only, so the header "id\tname\tdesc" gives id→0, name→1, desc→2. A
        /// repeated column name, or a second header with the same names, makes Dictionary.Add
        /// throw.
        /// </summary>
        public void buildSheetHeader(string header)
        {
            if (header == null)
            {
                return;
            }
            char[] sep = new char[] { '\t' };
            string[] wordsArray = null;
            wordsArray = header.Split(sep);
            int col = wordsArray.Length;
            for (UInt32 i = 0; i < col; ++i)
            {
                _SheetColumns.Add(wordsArray[i], i);
            }
        }
        /// <summary>
        /// The key is field 1. For lang 6 a leading tab is added first, which shifts every field
        /// right by one, so the key becomes the row's first raw field. For example, "sword\tBlade"
        /// gives key "sword" with cells 0:"", 1:"sword", 2:"Blade". A row with fewer than two
        /// fields throws, and a repeated key makes Add throw.
        /// </summary>
        public void buildSheetRow(string row, int lang)
        {
            if (row == null)
            {
                return;
            }
            if (lang == 6)
            {
                row = '\t' + row;
            }
            char[] sep = new char[] { '\t' };
            string[] wordsArray = null;
            wordsArray = row.Split(sep);
            string key = wordsArray[1];
            int rowColumnCount = wordsArray.Length;
            List<KeyValuePair<uint, string>> colList = new List<KeyValuePair<uint, string>>();
            for (UInt32 i = 0; i < rowColumnCount; i++)
            {
                _IdToTarget = new KeyValuePair<uint, string>(i, wordsArray[i]);
                colList.Add(_IdToTarget);
            }
            _SheetRow.Add(key, colList);
        }

        /// <summary>
        /// The result stays null when the row key is absent (not logged), when the column name is
        /// unknown, or when the row has fewer cells than the column index; the last two cases are
        /// logged.
        /// </summary>
        public void getTargetString(string sheetName, string columnName, ref string result)
        {
            result = null;
            if (!_SheetRow.ContainsKey(sheetName))
            {
                return;
            }
            if (!_SheetColumns.ContainsKey(columnName))
            {
                UnityEngine.Debug.Log("LOST COLUMN:" + sheetName + "_" + columnName);
                return;
            }
            uint colNum = _SheetColumns[columnName];
            List<KeyValuePair<uint, string>> colList = new List<KeyValuePair<uint, string>>();
            colList = _SheetRow[sheetName];

            foreach (KeyValuePair<uint, string> it in colList)
            {
                if (it.Key == colNum)
                {
                    result = it.Value;
                    break;
                }
            }
            if (result == null)
            {
                UnityEngine.Debug.Log("LOST COLUMN:" + sheetName + "_" + columnName);
            }
        }
    }
    public class SheetWordsManager
    {
        public static Dictionary<ELangType, string> LangToString = new Dictionary<ELangType, string>() { 
            {ELangType.wk,"wk"},{ELangType.en,"en"},{ELangType.de,"de"},{ELangType.fr,"fr"},{ELangType.ru,"ru"},{ELangType.es,"es"},{ELangType.zhCN,"zh-CN"},{ELangType.Unknown,"Unknown"}};

        public static Dictionary<ESheetType, string> SheetToString = new Dictionary<ESheetType, string>() { 
            {ESheetType.sitem,"item"},{ESheetType.race_stats,"race_stats"},{ESheetType.creature,"creature"},{ESheetType.attack_id,"attack_id"},{ESheetType.animation_fx,"animation_fx"},{ESheetType.animation_fx_set,"animation_fx_set"},{ESheetType.attack,"attack"},{ESheetType.attack_list,"attack_list"},{ESheetType.animation,"animation"},{ESheetType.sphrase,"sphrase"},{ESheetType.sbrick,"sbrick"},{ESheetType.phrase_tree,"phrase_tree"},{ESheetType.fx,"fx"},{ESheetType.item_addtional_property_dfnlist,"item_addtional_property_dfnlist"},{ESheetType.material,"material"},{ESheetType.Unknown,"Unknown"}};

        private static SheetWordsManager _Instance = null;

        /// <summary>
        /// Indexed [language, sheet type], with the sheet index being the ESheetType value cast to
        /// int, so values must stay below 19 and languages below 7. Unset slots are null.
        /// </summary>
        private EntityWords[,] _AllEntityWords = new EntityWords[7, 19];

        public static SheetWordsManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SheetWordsManager();
                }
                return _Instance;
            }
        }
        public void addEntityWords(int lang, int sheet, EntityWords entity)
        {
            _AllEntityWords[lang, sheet] = entity;
        }

        /// <summary>
        /// Everything from the last dot of the file name on is removed, so "item.sitem" looks up
        /// row "item". A name with no dot makes Substring throw outside the try. The language is
        /// fixed at 6. A null slot throws inside the try; that error is logged and answered with
        /// defString, as is a missing cell.
        /// </summary>
        public string getPhraseWords(ESheetType sheetType, string sheetFileName,string columnName, string defString)
        {
            string result = null;
            string sheetName = sheetFileName.Substring(0,sheetFileName.LastIndexOf('.'));
            int lang = 6;

            try
            {
                _AllEntityWords[lang, (int)sheetType].getTargetString(sheetName, columnName, ref result);
                if (result == null)
                {
                    return defString;
                }
                return result;
            }
            catch
            {
                UnityEngine.Debug.Log("Lang Sheet Error While get " + sheetName + columnName);
                return defString;
            }
        }
    }
}
