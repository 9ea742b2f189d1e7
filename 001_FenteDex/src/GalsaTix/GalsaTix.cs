/*
 * Text helpers for parsing localization source: removing C-style comments, skipping blanks while
 * optionally capturing comments, reading identifier-like labels, and reading quoted strings with
 * escapes. The CI18N helpers share one cursor convention: a StringBuilder, a position advanced in
 * place, and an end index last. A caller can therefore chain skipWhiteSpace, parseLabel and
 * parseMarkedString over the same text. StringCallbacksContainer separately keeps lists of
 * IStringWaitCallback objects grouped by a numeric key.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GalsaTix
{
    class CI18N
    {
        /// <summary>
        /// Builds a stripped copy and then swaps it into the caller's reference, leaving the old
        /// builder untouched. Each character is appended first and removed again if it turns out to
        /// open a comment.
        /// </summary>
        public static void removeCComment(ref System.Text.StringBuilder commentedString)
        {
            int last = commentedString.Length;
            System.Text.StringBuilder result = new System.Text.StringBuilder(last);
            for (int i = 0; i < last; ++i)
            {

                result.Append(commentedString[i]);

                // Strings
                if (commentedString[i] == '[')
                {
                    // Text between '[' and ']' is copied as is, so "[a//b]" keeps its slashes; the
                    // outer loop's increment then moves past the closing bracket.
                    while (++i != last)
                    {
                        result.Append(commentedString[i]);
                        if (commentedString[i] == ']')
                            break;
                    }
                }

                else if (commentedString[i] == '/')
                {
                    ++i;
                    // The slash already appended is dropped once a second '/' or a '*' follows it.
                    // For "x/y" the else branch keeps both characters.
                    if (i != last && commentedString[i] == '/')
                    {
                        // Line comment
                        result.Length -= 1;
                        for (; i != last && commentedString[i] != '\n'; ++i) ;
                        --i;
                    }

                    else if (i != last && commentedString[i] == '*')
                    {
                        // Multiline comment
                        result.Length -= 1;
                        for (; i != last && (commentedString[i] != '*' || (i + 1 == last || commentedString[i + 1] != '/')); ++i) ;
                        if (i != last) ++i;
                    }

                    else
                    {
                        // Just regular
                        if (i != last) result.Append(commentedString[i]);
                    }
                }
            }
            commentedString = result;
        }

        /// <summary>
        /// Advances it past spaces and tabs, and past CR and LF unless newLineAsWhiteSpace is
        /// false. Comments are skipped only when storeComments is given, and their text is then
        /// appended to it; without it, a '/' stops the scan. last is read but never changed.
        /// </summary>
        public static void skipWhiteSpace(ref System.Text.StringBuilder sb, ref int it, ref int last, System.Text.StringBuilder storeComments = null, bool newLineAsWhiteSpace = true)
        {
            while (it != last
                    &&
                    (
                        (sb[it] == '\n' && newLineAsWhiteSpace)
                        ||
                        (sb[it] == '\r' && newLineAsWhiteSpace)
                        ||
                        sb[it] == ' '
                        ||
                        sb[it] == '\t'
                        ||
                        (storeComments != null && sb[it] == '/' && it + 1 != last && sb[it + 1] == '/')	//Line comment
                        ||
                        (storeComments != null && sb[it] == '/' && it + 1 != last && sb[it + 1] == '*')		//Multiline comment
                    )
                )
            {
                // A line comment is copied up to and including its newline.
                if (storeComments != null &&  sb[it]== '/' && it + 1 != last && sb[it + 1] == '/')
                {
                    while (it!=last&& sb[it] != '\n')
                    {
                        storeComments.Append(sb[it++]);
                    }

                    if (it != last)
                    { storeComments.Append(sb[it++]); }
                }
                else if (storeComments != null && sb[it] == '/' && it + 1 != last && sb[it + 1] == '*')
                { 
                
                  while (it != last && (sb[it] != '*' || ( it+ 1 == last || sb[it + 1] != '/')))
                  { 
                      storeComments.Append(sb[it++]); 
                  }

                  if(it!=last)
                  {
                      storeComments.Append(sb[it++]);
                  }
                  if(it!=last)
                  {
                      storeComments.Append(sb[it++]);
                  }
                  storeComments.Append('\r');  // add the line break
                  storeComments.Append('\n');
                }
                else
                { ++it; }
            }
        }
        /// <summary>
        /// Skips NUL, CR and LF but not spaces or tabs, then reads one or more letters, digits,
        /// '_', '@' or '-'. For example, "\r\nname_1 = x" gives "name_1" with it on the space. If
        /// no such character comes first, it is put back where it started and false is returned
        /// with label empty.
        /// </summary>
        public static bool parseLabel(ref System.Text.StringBuilder sb, ref int it, ref int last, ref System.Text.StringBuilder label)
        {
            int current = it;
            label.Length = 0;

            while (it != last && (sb[it] == 0 || sb[it] == '\r' || sb[it] == '\n'))
                ++it;

            if (it != last && (
                        (sb[it] >= '0' && sb[it] <= '9')
                        || (sb[it] >= 'A' && sb[it] <= 'Z')
                        || (sb[it] >= 'a' && sb[it] <= 'z')
                        || sb[it] == '_'
                        || sb[it] == '@'
                        || sb[it] == '-'
                        )
                )
            {
                label.Append(sb[it++]);
            }
            else
            {
                it = current;
                return false;
            }

            while (it != last && (
                    (sb[it] >= '0' && sb[it] <= '9')
                    || (sb[it] >= 'A' && sb[it] <= 'Z')
                    || (sb[it] >= 'a' && sb[it] <= 'z')
                    || sb[it] == '_'
                    || sb[it] == '@'
                    || sb[it] == '-'
                    )
                )
            {
                label.Append(sb[it++]);
            }
            return true;
        }
        /// <summary>
        /// Expects openMark at it and collects text until closeMark, which is skipped on success.
        /// Tabs, CR and (when allowed) LF are dropped. The escapes are \t, \n, \d (backspace), a
        /// backslash before either mark, and a doubled backslash giving one backslash; with '"'
        /// marks, "a\"b" gives a"b. Returns false, leaving it where parsing stopped, on a missing
        /// opening mark, an unescaped openMark inside, any other escape, an LF when allowNewline is
        /// false, or the end of the text.
        /// </summary>
        public static bool parseMarkedString(char openMark, char closeMark, ref System.Text.StringBuilder sb, ref int it, ref int last, ref System.Text.StringBuilder result, uint lineCounter = 0, bool allowNewline = true)
        {
            result.Length = 0;

            if (it != last && sb[it] == openMark)
            {
                ++it;
                while (it != last && sb[it] != closeMark && (allowNewline || sb[it] != '\n'))
                {
                    if (sb[it] == openMark) return false;

                    else if (sb[it] == '\t' || (sb[it] == '\n' && allowNewline) || sb[it] == '\r') { ++it; continue; }

                    else if (sb[it] == '\\' && it + 1 != last && sb[it + 1] != '\\')
                    {
                        ++it;
                        switch (sb[it])
                        {
                            case 't': result.Append('\t'); break;
                            case 'n': result.Append('\n'); break;
                            case 'd': result.Append('\b'); break;
                            default:
                                if (sb[it] == closeMark) result.Append(closeMark);
                                else if (sb[it] == openMark) result.Append(openMark);
                                else
                                    return false;
                                break;
                        }
                        ++it;
                        continue;
                    }
                    else if (sb[it] == '\\' && it + 1 != last && sb[it + 1] == '\\')
                    {
                        ++it;
                        result.Append(sb[it]);
                        ++it;
                        continue;
                    }


                    // Should go after the \n handling, since \n is supposed to be added as is, but the
                    // lines counter should be incremented

                    if (sb[it] == '\n' && lineCounter != 0) ++lineCounter;
                    result.Append(sb[it++]);
                }

                // There was no closing mark or a new line
                if (it == last || sb[it] != closeMark) return false;
                ++it; // Skip the closing mark
            }

            // There was no opening mark
            else return false;

            return true;
        }
    }
    /// <summary>
    /// Keeps, for each numeric key, the callbacks waiting on it, in insertion order.
    /// </summary>
    class StringCallbacksContainer
    {
        Dictionary<uint, List<IStringWaitCallback>> container;
        public StringCallbacksContainer()
        {
            container = new Dictionary<uint, List<IStringWaitCallback>>();
        }
        ~StringCallbacksContainer()
        {
            container = null;
        }
        /// <summary>
        /// Appends to the key's list, creating the list on first use; the same callback can be
        /// added more than once. The ref parameter is only read.
        /// </summary>
        public void Insert(uint key, ref IStringWaitCallback callback)
        {
            bool bKey = container.ContainsKey(key);
            if (!bKey)
            {
                List<IStringWaitCallback> list = new List<IStringWaitCallback>();
                list.Add(callback);
                container.Add(key, list);
            }
            else
            {
                List<IStringWaitCallback> list = container[key];
                list.Add(callback);
            }
        }
        /// <summary>
        /// Drops every callback for the key at once; an unknown key is ignored.
        /// </summary>
        public void Erase(uint key)
        {
            container.Remove(key);
        }
        /// <summary>
        /// Returns the stored list itself, so changes made through it affect the container; returns
        /// null for an unknown key.
        /// </summary>
        public List<IStringWaitCallback> Find(uint key)
        {
            List<IStringWaitCallback> list = new List<IStringWaitCallback>();
            if (!container.ContainsKey(key))
            {
                list = null;
            }
            else
            {
                list = container[key];
            }
            return list;
        }
        /// <summary>
        /// Hands out the dictionary's own enumerator, so foreach runs over key/list pairs. Adding a
        /// new key or erasing one during the enumeration invalidates it.
        /// </summary>
        public Dictionary<uint, List<IStringWaitCallback>>.Enumerator GetEnumerator()
        {
            Dictionary<uint, List<IStringWaitCallback>>.Enumerator enumerator = container.GetEnumerator();
            return enumerator;
        }
    }
}
