/*
 * Parses per-language phrase documents into named clause lists and holds two simpler tables loaded
 * from byte buffers: a key-to-text map and a list of loading tips. parsePhraseDoc strips comments
 * and splits the text into blocks ending at '}', copying bracketed text whole so a '}' inside it
 * doesn't end a block. parseBlock reads each block as a label, a parenthesised parameter list and
 * a braced clause list. Phrases are stored in the shared _AllPhrases table under their language.
 * GetCClauseStr looks up the current language and returns the first clause's content, falling back
 * to the key itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


namespace GalsaTix
{
    class StringManagerParser
    {

        public enum LangType
        {
            wk,
            en,
            de,
            fr,
            ru,
            es,
            zhCN
        }

        public struct CClause
        {
            public string String;

            /// <summary>
            /// Returns the text after the first '&amp;' that is not at index 0; a leading '&amp;'
            /// is skipped. A string without such an '&amp;' yields an empty result, and
            /// "a&amp;b&amp;c" yields "b&amp;c".
            /// </summary>
            public string GetContent()
            {
                bool isContent = false;
                StringBuilder sb = new StringBuilder();
                for (int i = 0, last = String.Length; i != last; ++i)
                {
                    if (String[i] == '&' && i == 0) continue;
                    if (String[i] == '&' && i != 0 && isContent == false)
                    {
                        isContent = true;
                        continue;
                    }

                    if (isContent)
                    {
                        sb.Append(String[i]);
                    }
                }

                return sb.ToString();
            }
        };

        public struct CPhrase
        {
            public string Name;
            public List<CClause> Clauses;
        };

        private static StringManagerParser _Instance = null;
        //CPhrase只用于解析;
        public static Dictionary<LangType, Dictionary<string, CPhrase>> _AllPhrases = new Dictionary<LangType, Dictionary<string, CPhrase>>();
        //所有选项的转换关系（MAP）
        private Dictionary<string, string> mStaticStringMap = new Dictionary<string, string>();
        public static string StringColon = ": ";
        private List<string> mLoadingTipsList = null;
        private LangType mCurrentLangType = LangType.wk;

        public static StringManagerParser instance()
        {
            if (_Instance == null)
                _Instance = new StringManagerParser();
            return _Instance;
        }

        public Dictionary<string, string> StaticStringMap
        {
            get
            {
                return mStaticStringMap;
            }
        }
        public LangType CurrentLangType
        {
            get { return mCurrentLangType; }
            set { mCurrentLangType = value; }
        }
        #region Method
        public void Init()
        {

        }

        /// <summary>
        /// Clears all tables, including the static _AllPhrases, then drops the map and tip-list
        /// references.
        /// </summary>
        public void Free()
        {
            Clear();
            mStaticStringMap = null;
            mLoadingTipsList = null;
        }

        public void Clear()
        {
            if (mStaticStringMap != null) mStaticStringMap.Clear();
            if (mLoadingTipsList != null) mLoadingTipsList.Clear();
            _AllPhrases.Clear();
        }

        /// <summary>
        /// A missing entry returns the key itself, so it still shows as readable text.
        /// </summary>
        public string GetStaticStringVal(string key)
        {
            string retStr = string.Empty;
            if (mStaticStringMap.TryGetValue(key, out retStr))
            {
                return retStr;
            }
            return key;
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the index is 0 to count-1.
        /// Returns an empty string before ParseLoadingTipsString runs or when the list is empty.
        /// </summary>
        public string GetLoadingTip()
        {
            string str = string.Empty;
            if (mLoadingTipsList != null)
            {
                int count = mLoadingTipsList.Count;
                if (count < 1)
                    return str;
                int rand = UnityEngine.Random.Range(0, count);
                return mLoadingTipsList[rand];
            }

            return str;
        }

        /// <summary>
        /// No phrases for the current language, an unknown key or a phrase with no clauses all
        /// return the key unchanged. Only the first clause is ever used.
        /// </summary>
        public string GetCClauseStr(string key)
        {
            LangType lan = StringManagerParser.instance().CurrentLangType;
            if (!_AllPhrases.ContainsKey(lan))
            {
                Debug.LogWarning("language type error!" + key);
                return key;
            }
            Dictionary<string, CPhrase> dict = _AllPhrases[lan];
            if (dict.ContainsKey(key))
            {
                List<CClause> list = dict[key].Clauses;
                if (list.Count > 0)
                {
                    return list[0].GetContent();
                }
                else
                {
                    return key;
                }
            }

            return key;
        }

        public void ParseStaticString(byte[] bytes)
        {
            ByteReader reader = new ByteReader(bytes);
            if (reader != null)
            {
                System.Collections.IDictionaryEnumerator cursor = reader.ReadDictionary().GetEnumerator();
                string key = string.Empty;
                string val = string.Empty;
                while (cursor.MoveNext())
                {
                    key = cursor.Key as string;
                    val = cursor.Value as string;

                    // Dictionary.Add throws on a key already present. A second buffer with
                    // overlapping keys therefore fails partway unless Clear runs first.
                    mStaticStringMap.Add(key, val);
                }
            }
        }

        public void ParseLoadingTipsString(byte[] bytes)
        {
            ByteReader reader = new ByteReader(bytes);
            if (reader != null)
            {
                // Replaces the tip list rather than appending to it.
                mLoadingTipsList = reader.ReadList();
            }
        }
        #region pkg
        public void parsePhraseDoc(ref StringBuilder doc, LangType langType)
        {
            CI18N.removeCComment(ref doc);
            StringBuilder block = new StringBuilder();
            List<StringBuilder> blocks = new List<StringBuilder>();
            int it = 0;
            int last = doc.Length;
            for (; it != last; ++it)
            {
                block.Append(doc[it]);
                if (doc[it] == '}')
                {
                    blocks.Add(block);
                    block = new StringBuilder();
                }
                else if (doc[it] == '[')
                {
                    // Inside brackets every character up to ']' is copied without checking for
                    // '}', so braces in bracketed text don't split blocks. An unclosed '[' ends
                    // the scan and that partial block is dropped.
                    while ((it = it + 1) != last)
                    {
                        block.Append(doc[it]);
                        if (doc[it] == ']')
                            break;
                    }
                    if (it == last)
                        break;
                }
            }
            if (it != last)
            {
                blocks.Add(block);
            }

            HashSet<string> hash = new HashSet<string>();
            while (blocks.Count != 0)
            {
                CPhrase phrase = new CPhrase();
                phrase.Clauses = new List<CClause>();
                StringBuilder b = blocks[0];
                // Blocks that fail to parse, and names already seen in this document, are skipped.
                // A name already stored for this language by an earlier document makes
                // Dictionary.Add throw.
                if (parseBlock(ref b, ref phrase) && !hash.Contains(phrase.Name))
                {
                    // The one-entry dictionary is used only when the language has no table yet; it
                    // then becomes that language's table.
                    Dictionary<string, CPhrase> dict = new Dictionary<string, CPhrase>(1);
                    dict.Add(phrase.Name, phrase);
                    if (!_AllPhrases.ContainsKey(langType))
                    {
                        _AllPhrases.Add(langType, dict);
                    }
                    else
                    {
                        _AllPhrases[langType].Add(phrase.Name, phrase);

                    }
                    hash.Add(phrase.Name);
                }

                blocks.RemoveAt(0);
            }
        }

        /// <summary>
        /// Expects a label, then '(' params ')', then '{' clauses '}'. Any failing part rejects the
        /// whole block.
        /// </summary>
        public bool parseBlock(ref StringBuilder block, ref CPhrase phrase)
        {
            int it = 0;
            int last = block.Length;
            CI18N.skipWhiteSpace(ref block, ref it, ref last);
            if (it == last)
                return true;

            StringBuilder name;
            name = new StringBuilder();
            if (!CI18N.parseLabel(ref block, ref it, ref last, ref name))
            {
                return false;
            }
            phrase.Name = name.ToString();

            if (!parseParamList(ref block, ref it, ref last))
                return false;

            if (!parseClauses(ref block, ref it, ref last, ref phrase.Clauses))
                return false;

            return true;
        }

        /// <summary>
        /// Parameter names are not stored; the loop only advances past everything up to ')'. The
        /// list is required, so a missing '(' or an unterminated list fails the block.
        /// </summary>
        public bool parseParamList(ref StringBuilder sb, ref int it, ref int last)
        {
            CI18N.skipWhiteSpace(ref sb, ref it, ref last);

            if ((it != last && sb[it] == '('))
            {
                do
                {
                    it++;
                    CI18N.skipWhiteSpace(ref sb, ref it, ref last);
                }
                while ((it != last && sb[it] != ')'));
                if (it == last)
                    return false;

                if (sb[it] != ')')
                    return false;
                ++it;
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// A clause may start with any number of '(...)' groups, which are parsed and discarded,
        /// followed by an optional label and a '[...]' string. It needs a label or a bracketed
        /// string. Only the bracketed content is kept, so a label-only clause adds an empty string.
        /// </summary>
        public bool parseClauses(ref StringBuilder sb, ref int it, ref int last, ref List<CClause> clauses)
        {
            CI18N.skipWhiteSpace(ref sb, ref it, ref last);

            if (it != last && sb[it] == '{')
            {
                ++it;

                uint index = 1;
                do
                {
                    CI18N.skipWhiteSpace(ref sb, ref it, ref last);

                    StringBuilder content;
                    content = new StringBuilder();

                    if (it != last && sb[it] == '}')
                        break;

                    CClause clause;
                    clause = new CClause();
                    while (it != last && sb[it] == '(')
                    {
                        StringBuilder temp;
                        temp = new StringBuilder();
                        if (!CI18N.parseMarkedString('(', ')', ref sb, ref it, ref last, ref temp))
                            return false;
                        CI18N.skipWhiteSpace(ref sb, ref it, ref last);
                    }

                    StringBuilder label;
                    label = new StringBuilder();

                    CI18N.skipWhiteSpace(ref sb, ref it, ref last);
                    if (it != last && sb[it] != '[')
                    {
                        if (!CI18N.parseLabel(ref sb, ref it, ref last, ref label))
                            return false;
                        CI18N.skipWhiteSpace(ref sb, ref it, ref last);
                    }

                    if (it != last && sb[it] == '[')
                    {
                        if (!CI18N.parseMarkedString('[', ']', ref sb, ref it, ref last, ref content))
                            return false;
                    }
                    else if (label.Length == 0)
                        return false;

                    clause.String = content.ToString();

                    clauses.Add(clause);
                    CI18N.skipWhiteSpace(ref sb, ref it, ref last);
                    ++index;

                }
                while (it != last && sb[it] != '}');
                // Reaching the end without a closing '}' fails the whole phrase.
                if (it == last || sb[it] != '}')
                    return false;

                ++it;
            }
            else
                return false;

            return true;
        }
        #endregion
        #endregion


    }

}
