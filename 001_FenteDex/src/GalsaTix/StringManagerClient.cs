/*
 * Resolves numeric string ids and server-composed dynamic strings into display text, caching
 * results and requesting missing strings from the server. getString looks in _ReceivedStrings,
 * which loadCache or receiveString fills. On a miss it records the id in _WaitingStrings and sends
 * one request. receiveString stores the text, fires any registered callbacks, then retries pending
 * dynamic strings. receiveDynString reads a dynamic id and a format id, copies the parameter bits
 * into a pooled stream, and buildDynString reads the format's % tags, pulls typed values and
 * substitutes them once every referenced string is present. Callbacks registered with waitString
 * or waitDynString are fired once and then erased.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraLix;
using System;
using Assets.Scripts.Logic.Utility;
using T3MsgHandle;


namespace GalsaTix
{
    public class StringManagerClient
    {
        /// <summary>
        /// Reserved ids. EmptyStringId is pre-seeded to an empty string in _ReceivedStrings.
        /// EmptyDynStringId makes getDynString succeed without touching its result. Both also serve
        /// as fallback values when a parameter can't be read.
        /// </summary>
        public enum TEmptyId
        {
            EmptyStringId = 0x00000000,
            EmptyDynStringId = 0x7FFFFFFF
        };

        /// <summary>
        /// Kind of each parameter found in a dynamic string format. buildDynString maps the tag
        /// letters s, i, t, $ and m to the first five values. No tag maps to sheet_id.
        /// </summary>
        public enum TParamType
        {
            string_id,
            integer,
            time,
            money,
            dyn_string_id,
            sheet_id,
        }

        /// <summary>
        /// All fields share offset 0, so only the one matching TParamValue.Type is meaningful.
        /// Money spans 8 bytes and the others 4, so they overlap the same leading bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
        public struct UnionValue
        {
            [System.Runtime.InteropServices.FieldOffset(0)]
            public uint StringId;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public int Integer;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public uint Time;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public ulong Money;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public uint DynStringId;	// get string by DynStringId
        };

        /// <summary>
        /// ReplacementPoint is the index of the '%' in the format string. Substitution replaces the
        /// two characters starting there, the '%' and its tag letter, with the formatted value.
        /// </summary>
        public struct TParamValue
        {
            public TParamType Type;
            public int ReplacementPoint;
            public UnionValue Value;
        };

        /// <summary>
        /// State of one dynamic string as buildDynString advances it. Str first holds the format
        /// and Params the values read from Message. Once complete, Str holds the final text and
        /// Message has been returned to the pool.
        /// </summary>
        public class TDynStringInfo
        {
            public TStatus Status;
            public BitMemStream Message;
            public uint StringId;
            public string Str;
            public List<TParamValue> Params = new List<TParamValue>();
            /// <summary>
            /// Incremented by the constructor, so it counts instances created.
            /// </summary>
            public static int AllocateCount = 0;

            public enum TStatus
            {
                received,	// message not serialized
                serialized,	// only params part of the message is serialized
                complete,	// the message is completely serialized and formatted
            };

            public TDynStringInfo()
            {
                ++AllocateCount;
            }
        };
        #region

        /// <summary>
        /// Maps a uint string id to its text. It is seeded with EmptyStringId mapped to an empty
        /// string by the constructor and by loadCache.
        /// </summary>
        private Hashtable _ReceivedStrings = new Hashtable();
        /// <summary>
        /// Ids already requested from the server. getString sends at most one request per id until
        /// receiveString removes it from here.
        /// </summary>
        private List<uint> _WaitingStrings = new List<uint>();
        /// <summary>
        /// Completed TDynStringInfo objects keyed by dynamic id. getDynString serves from this
        /// table first.
        /// </summary>
        private Hashtable _ReceivedDynStrings = new Hashtable();
        /// <summary>
        /// TDynStringInfo objects still missing their format or a referenced string. receiveString
        /// rescans these whenever a new string arrives.
        /// </summary>
        private Hashtable _WaitingDynStrings = new Hashtable();

        /// <summary>
        /// Callbacks keyed by id; each list is erased right after it is fired.
        /// </summary>
        private StringCallbacksContainer _StringsCallbacks = new StringCallbacksContainer();
        private StringCallbacksContainer _DynStringsCallbacks = new StringCallbacksContainer();

        public StringManagerClient()
        {
            // Seeding the empty id lets getString(0) succeed without contacting the server.
            _ReceivedStrings.Add((uint)TEmptyId.EmptyStringId, string.Empty);
        }

        public static bool MustReleaseStaticArrays = true;
        #endregion






        #region singleton
        private static string _WaitString = string.Empty;
        private static StringManagerClient _Instance = null;

        /// <summary>
        /// Creates the shared instance on first call. After release, the next call builds a fresh
        /// one whose caches hold only the empty-string seed.
        /// </summary>
        public static StringManagerClient instance()
        {
            if (_Instance == null)
                _Instance = new StringManagerClient();
            return _Instance;
        }

        /// <summary>
        /// Drops the shared instance so the next instance() call constructs a new one.
        /// MustReleaseStaticArrays ends with the value it had before the call.
        /// </summary>
        public static void release(bool mustReleaseStaticArrays)
        {
            if (_Instance != null)
            {
                bool temp = MustReleaseStaticArrays;
                MustReleaseStaticArrays = mustReleaseStaticArrays;
                MustReleaseStaticArrays = temp;
                _Instance = null;
            }
        }


        /// <summary>
        /// Replaces both caches with the contents of the packaged StringCache file. It returns
        /// false, leaving the caches untouched, if the file is missing or empty.
        /// </summary>
        public bool loadCache()
        {
            string cacheName = "StringCache";

            string url = ScriptsLoader.getGameURL(cacheName, cacheName);
            byte[] fileBuf = ScriptsLoader.LoadPkgConfig(url, cacheName, cacheName, true);
            if (fileBuf == null)
            {
                UnityEngine.Debug.LogError("cacheFile not found" + cacheName + " url " + url);
                return false;
            }

            if (fileBuf.Length <= 0)
            {
                UnityEngine.Debug.LogWarning("cacheFile.Length <= 0");
                return false;
            }

            MemStream ms = new MemStream(fileBuf, fileBuf.Length, false);
            ms.Move(-4);
            uint offset = 0;
            ms.Serial(ref offset);

            // Clearing also discards strings from earlier receiveString calls. The empty-string
            // seed is re-added so id 0 still resolves.
            _ReceivedStrings.Clear();
            _ReceivedStrings.Add((uint)TEmptyId.EmptyStringId, string.Empty);
            _ReceivedDynStrings.Clear();

            uint Key = 0;
            string Val = string.Empty;
            // Reads (uint key, unicode string) pairs until the stream ends. A read failure logs,
            // stops and keeps the pairs loaded so far, and the method still returns true.
            while (ms.GetPos() < (long)ms.Length())
            {
                try
                {
                    ms.Serial(ref Key);
                    ms.SerialUnicodeString(ref Val);
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogError("string cache load error"+ex.Message);
                    break;
                }

                // Duplicate keys keep the first value and log a warning. Empty values are not
                // stored, so getString will request those ids from the server.
                if (_ReceivedStrings.Contains(Key))
                {
                    UnityEngine.Debug.LogWarning("dump string key " + Key);
                }
                else
                {
                    if(Val != string.Empty)
                        _ReceivedStrings.Add(Key, Val);
                }
            }

            fileBuf = null;

            return true;
        }

        /// <summary>
        /// Returns true with the cached text, or false with a placeholder. The first miss for an id
        /// records it in _WaitingStrings and sends a request; later misses send nothing until
        /// receiveString clears it.
        /// </summary>
        public bool getString(uint stringId, ref string result)
        {
            bool haveString = _ReceivedStrings.Contains(stringId);
            if (haveString == false)
            {
                bool haveRequire = _WaitingStrings.Contains(stringId);
                if (haveRequire == false)
                {
                    _WaitingStrings.Add(stringId);
                    MsgString.GetStringC2S(stringId);
                }

                // The id is appended as decimal text, so id 42 gives "<WAIT STR %u>42". The %u
                // itself is not substituted.
                result = "<WAIT STR %u>" + stringId;
                return false;
            }

            result = _ReceivedStrings[stringId] as string;
            return true;
        }

        /// <summary>
        /// Calls the callback at once if the string is cached. Otherwise getString has already sent
        /// the request, and the callback waits until receiveString fires it.
        /// </summary>
        public void waitString(uint stringId, ref IStringWaitCallback pcallback)
        {
            string tempStr = string.Empty;
            if (getString(stringId, ref tempStr))
            {
                pcallback.onStringAvailable(stringId, ref tempStr);
            }
            else
            {
                _StringsCallbacks.Insert(stringId, ref pcallback);
            }
        }


        /// <summary>
        /// There are three cases. Completed strings come from _ReceivedDynStrings. Ids never given
        /// to receiveDynString return false with an UNKNOWN placeholder. Pending ones are retried
        /// through buildDynString; on success they move to the received table and their waiters are
        /// fired and erased.
        /// </summary>
        public bool getDynString(uint dynStringId, ref string result)
        {
            // For EmptyDynStringId, result is left unchanged, so callers see whatever they passed
            // in.
            if (dynStringId == (uint)TEmptyId.EmptyDynStringId)
                return true;

            if (_ReceivedDynStrings.Contains(dynStringId) == true)
            {
                TDynStringInfo dynInfo = _ReceivedDynStrings[dynStringId] as TDynStringInfo;
                result = dynInfo.Str;

                // A completed id should not also be pending, so any leftover waiting entry is
                // dropped here.
                if (_WaitingDynStrings.Contains(dynStringId) == true)
                {
                    Common.DebugLog.Log("CStringManager::getDynString : the string" + dynStringId + "is received but still in _WaintingDynStrings !");
                    _WaitingDynStrings.Remove(dynStringId);
                }

                return true;
            }

            if (_WaitingDynStrings.Contains(dynStringId) == false)
            {
                result = "<UNKNOWN DYNSTR %u>" + dynStringId;
                return false;
            }

            // buildDynString resumes from the stored Status rather than reparsing. A retry can
            // therefore succeed once the missing strings have arrived.
            TDynStringInfo dynInfo2 = _WaitingDynStrings[dynStringId] as TDynStringInfo;
            if (buildDynString(ref dynInfo2))
            {
                result = dynInfo2.Str;
                _ReceivedDynStrings.Add(dynStringId, dynInfo2);
                _WaitingDynStrings.Remove(dynStringId);
                List<IStringWaitCallback> cbWaitArray = _DynStringsCallbacks.Find(dynStringId);
                if (cbWaitArray != null && cbWaitArray.Count > 0)
                {
                    foreach (IStringWaitCallback cb in cbWaitArray)
                    {
                        string str = result;
                        cb.onDynStringAvailable(dynStringId, ref str);
                    }
                    _DynStringsCallbacks.Erase(dynStringId);
                }
                return true;
            }
            else
            {
                result = "<WAIT DYNSTR %u>" + dynStringId;
                return false;
            }
        }

        /// <summary>
        /// Either calls the callback at once, or stores it. A stored callback is fired later from
        /// getDynString's retry path or from receiveDynString.
        /// </summary>
        public void waitDynString(uint stringId, ref IStringWaitCallback pcallback)
        {
            string tempStr = string.Empty;
            if (getDynString(stringId, ref tempStr))
            {
                pcallback.onDynStringAvailable(stringId, ref tempStr);
            }
            else
            {
                _DynStringsCallbacks.Insert(stringId, ref pcallback);
            }
        }

        /// <summary>
        /// Stores or replaces the text for stringId and clears its pending request. It then fires
        /// and erases the id's waiters and repeatedly retries pending dynamic strings that may have
        /// needed it.
        /// </summary>
        public void receiveString(uint stringId, string str)
        {
            bool iForce = _WaitingStrings.Contains(stringId);
            if (iForce == true)
                _WaitingStrings.Remove(stringId);

            bool iReceived = _ReceivedStrings.Contains(stringId);
            if (iReceived == true)
            {
                string str2 = _ReceivedStrings[stringId] as string;
                // An existing entry is replaced only when the new text differs.
                if (str2 != str)
                {
                    _ReceivedStrings.Remove(stringId);
                    _ReceivedStrings.Add(stringId, str);
                }
            }
            else
            {
                _ReceivedStrings.Add(stringId, str);
            }

            List<IStringWaitCallback> cbArray = _StringsCallbacks.Find(stringId);
            if (cbArray != null && cbArray.Count > 0)
            {
                foreach (IStringWaitCallback cb in cbArray)
                {
                    cb.onStringAvailable(stringId, ref str);
                }

                _StringsCallbacks.Erase(stringId);
            }

            // A successful getDynString removes the entry from _WaitingDynStrings, which
            // invalidates the Hashtable enumerator. So the scan breaks after each success and
            // restarts, ending after a pass that completes nothing. One completion can unblock
            // another, e.g. a string whose %m parameter just finished.
            while (true)
            {
                bool force = false;
                System.Collections.IDictionaryEnumerator it = _WaitingDynStrings.GetEnumerator();
                while (it.MoveNext())
                {
                    string result = string.Empty;
                    uint id = (uint)it.Key;

                    // if the message is the response of a parameter...
                    {
                        if (getDynString(id, ref result))
                        {
                            // Fires waiters when getDynString answered from its completed table, a
                            // path that does not fire them itself.
                            List<IStringWaitCallback> cbResArrary = _DynStringsCallbacks.Find(id);
                            if (cbResArrary != null && cbResArrary.Count > 0)
                            {
                                foreach (IStringWaitCallback cb in cbResArrary)
                                {
                                    cb.onDynStringAvailable(id, ref result);
                                }
                                _DynStringsCallbacks.Erase(id);
                            }
                            force = true;

                            break;
                        }
                    }
                }

                if (force == false) break;
            }
        }

        // Server -> Client  : ③发送动态字符串 
        public void receiveDynString(BitMemStream bms)
        {
            // Reads the dynamic id and format id from the front of bms. The remaining bits, which
            // hold the parameter values, are cloned into a pooled stream so buildDynString can
            // read them later, possibly across several attempts.
            TDynStringInfo info = new TDynStringInfo();
            info.Status = TDynStringInfo.TStatus.received;
            uint dynStringId = 0;
            bms.Serial(ref dynStringId);
            bms.Serial(ref info.StringId);
            BitMemStream bmsTemp = GetFreeBitMemStream();
            if (null == bmsTemp) return;
            bmsTemp.Clone(bms);
            info.Message = bmsTemp;
            // The first attempt may stop at received, if the format is missing, or at serialized,
            // if a referenced string is missing. In either case the info is parked in
            // _WaitingDynStrings for receiveString to retry.
            buildDynString(ref info);
            // if the dynamic string is completed in this function (no wait response)
            if (info.Status == TDynStringInfo.TStatus.complete)
            {
                // A duplicate id keeps the earlier completed entry, but waiters are still fired
                // with this message's text.
                if (!_ReceivedDynStrings.ContainsKey(dynStringId))
                {
                    _ReceivedDynStrings.Add(dynStringId, info);
                }
                
                _WaitingDynStrings.Remove(dynStringId);
                // call the callback for the received dyn string
                List<IStringWaitCallback> cbResArrary = _DynStringsCallbacks.Find(dynStringId);
                if (cbResArrary != null && cbResArrary.Count > 0)
                {
                    foreach (IStringWaitCallback cb in cbResArrary)
                    {
                        string str = info.Str;
                        cb.onDynStringAvailable(dynStringId, ref str);
                    }

                    _DynStringsCallbacks.Erase(dynStringId);
                }
            }
            else
            {
                // add to the waiting map
                if(!_WaitingDynStrings.ContainsKey(dynStringId))
                {
                    // A pending id that already has an entry keeps the first one.
                    _WaitingDynStrings.Add(dynStringId, info);
                }
            }
        }

        /// <summary>
        /// Removes every registration of callback from both tables and erases ids left with no
        /// waiters. List.Remove drops one occurrence per call, so the scan restarts after each
        /// removal. This also catches a callback registered twice under one id.
        /// </summary>
        public void removeStringWaiter(IStringWaitCallback callback)
        {
            while (true)
            {
                bool force = false;
                Dictionary<uint, List<IStringWaitCallback>>.Enumerator it = _StringsCallbacks.GetEnumerator();

                while (it.MoveNext())
                {
                    List<IStringWaitCallback> callbackArray = it.Current.Value;
                    if (callbackArray.Contains(callback))
                    {
                        callbackArray.Remove(callback);
                        if (callbackArray.Count == 0)
                            _StringsCallbacks.Erase(it.Current.Key);
                        force = true;
                        break;
                    }

                }

                if (force == false) break;
            }

            while (true)
            {
                bool force = false;
                Dictionary<uint, List<IStringWaitCallback>>.Enumerator it = _DynStringsCallbacks.GetEnumerator();

                while (it.MoveNext())
                {
                    List<IStringWaitCallback> callbackArray = it.Current.Value;
                    if (callbackArray != null && callbackArray.Contains(callback))
                    {
                        callbackArray.Remove(callback);
                        if (callbackArray.Count == 0)
                            _DynStringsCallbacks.Erase(it.Current.Key);
                        force = true;
                        break;
                    }

                }

                if (force == false) break;
            }
        }

        /// <summary>
        /// Works in two resumable phases. In received state it needs the format string, scans it
        /// for %x tags and reads one typed value per tag from Message, in order. In serialized
        /// state it substitutes those values and returns false, keeping its progress, while a
        /// referenced string is still missing. It returns true once complete.
        /// </summary>
        public bool buildDynString(ref TDynStringInfo dynInfo)
        {
            if (dynInfo.Status == TDynStringInfo.TStatus.received)
            {
                // On failure getString writes a placeholder into Str, but Status stays received,
                // so the next call repeats the lookup.
                if (getString(dynInfo.StringId, ref dynInfo.Str) == false)
                    return false; // the dynamic string format hasn't been received yet
                char[] str = dynInfo.Str.ToCharArray();
                for (int last = dynInfo.Str.Length, it = 0; it < last; ++it)
                {
                    // "%%" is an escaped percent and reads no value. For format "Got %i gold" the
                    // '%' at index 4 gives ReplacementPoint 4.
                    if (str[it] == '%')
                    {
                        it++;
                        if (it < last && str[it] != '%')
                        {
                            TParamValue paramValue;
                            paramValue = new TParamValue();
                            paramValue.ReplacementPoint = it - 1;
                            switch (str[it])
                            {
                                case 's':
                                    paramValue.Type = TParamType.string_id;
                                    // A read failure stores the empty string id so formatting can
                                    // still finish. The other tags fall back the same way, to 0 or
                                    // EmptyDynStringId.
                                    try
                                    {
                                        dynInfo.Message.Serial(ref paramValue.Value.StringId);
                                    }
                                    catch (Exception ex)
                                    {
                                        paramValue.Value.StringId = (uint)TEmptyId.EmptyStringId;
                                        Common.DebugLog.Log("Exception: " + ex.ToString());
                                    }

                                    break;
                                case 'i':
                                    paramValue.Type = TParamType.integer;
                                    try
                                    {
                                        int v = 0;
                                        dynInfo.Message.Serial(ref v);
                                        paramValue.Value.Integer = v;
                                    }
                                    catch (Exception e)
                                    {
                                        paramValue.Value.Integer = 0;
                                        Common.DebugLog.Log("dynInfo: " + dynInfo.StringId + " " + dynInfo.Str + " " + last + " " + it + " Exception: " + e.ToString());
                                        Common.DebugLog.Log("dynInfoMsg: " + dynInfo.Message.BufferLengthR + " " + dynInfo.Message.LengthR);
                                    }
                                    break;
                                case 't':
                                    paramValue.Type = TParamType.time;
                                    try
                                    {
                                        dynInfo.Message.Serial(ref paramValue.Value.Time);
                                    }
                                    catch (Exception ex)
                                    {
                                        paramValue.Value.Time = 0;
                                        Common.DebugLog.Log("Exception: " + ex.ToString());
                                    }
                                    break;
                                case '$':
                                    paramValue.Type = TParamType.money;
                                    try
                                    {
                                        dynInfo.Message.Serial(ref paramValue.Value.Money);
                                    }
                                    catch (Exception ex)
                                    {
                                        paramValue.Value.Money = 0;
                                        Common.DebugLog.Log("Exception: " + ex.ToString());
                                    }
                                    break;
                                case 'm':
                                    paramValue.Type = TParamType.dyn_string_id;
                                    try
                                    {
                                        dynInfo.Message.Serial(ref paramValue.Value.DynStringId);
                                    }
                                    catch (Exception ex)
                                    {
                                        paramValue.Value.DynStringId = (uint)TEmptyId.EmptyDynStringId;
                                        Common.DebugLog.Log("Exception: " + ex.ToString());
                                    }
                                    break;
                                default:
                                    Common.DebugLog.Log("Error: unknown replacement tag" + str[it]);
                                    // An unknown tag returns false and leaves Status as received.
                                    return false;
                            }
                            dynInfo.Params.Add(paramValue);
                        }
                    }
                }
                // From here on Message is no longer read, so a later retry goes straight to
                // substitution.
                dynInfo.Status = TDynStringInfo.TStatus.serialized;
            }

            if (dynInfo.Status == TDynStringInfo.TStatus.serialized)
            {
                // The text is rebuilt from scratch on each attempt: format text between tags is
                // copied and each two-character tag is replaced. For "Got %i gold" with Integer 5,
                // Substring(0,4) "Got " plus "5" is written, prevPos becomes 6, and " gold" is
                // appended after the loop.
                string finalStr = string.Empty;
                int prevPos = 0;

                foreach (TParamValue Param in dynInfo.Params)
                {
                    switch (Param.Type)
                    {
                        case TParamType.string_id:
                            {
                                string result = string.Empty;
                                // A missing string returns false with Status still serialized.
                                // getString has requested it, and receiveString will retry this
                                // entry.
                                if (!getString(Param.Value.StringId, ref result))
                                    return false;
                                finalStr += dynInfo.Str.Substring(prevPos, Param.ReplacementPoint - prevPos);
                                finalStr += result;
                                prevPos = Param.ReplacementPoint + 2;
                            }
                            break;
                        case TParamType.integer:
                            finalStr += dynInfo.Str.Substring(prevPos, Param.ReplacementPoint - prevPos) + Param.Value.Integer.ToString();
                            prevPos = Param.ReplacementPoint + 2;
                            break;
                        case TParamType.time:
                            {
                                string result = string.Empty;
                                uint time = Param.Value.Time;
                                // Durations under an hour use the minute-second format and longer
                                // ones add hours, so 3599 and 3600 take different branches.
                                if (time < 3600)
                                {
                                    result = FenteDex.Singleton<CountDownManager>.GetInstance().GetSecondMinuteStr(time);
                                }
                                else
                                {
                                    result = FenteDex.Singleton<CountDownManager>.GetInstance().GetSecondMinuteHourStr(time);
                                }
                                finalStr += dynInfo.Str.Substring(prevPos, Param.ReplacementPoint - prevPos);
                                finalStr += result;
                                prevPos = Param.ReplacementPoint + 2;
                            }
                            break;
                        case TParamType.money:
                            finalStr += dynInfo.Str.Substring(prevPos, Param.ReplacementPoint - prevPos) + Param.Value.Money.ToString();
                            prevPos = Param.ReplacementPoint + 2;
                            break;
                        case TParamType.dyn_string_id:
                            {
                                string result = string.Empty;
                                // A nested dynamic string that is unknown or pending blocks this
                                // one too. EmptyDynStringId succeeds and inserts an empty string.
                                if (!getDynString(Param.Value.DynStringId, ref result))
                                    return false;
                                finalStr += dynInfo.Str.Substring(prevPos, Param.ReplacementPoint - prevPos);
                                finalStr += result;
                                prevPos = Param.ReplacementPoint + 2;
                            }
                            break;
                        default:
                            Common.DebugLog.Log("Unknown parameter type.");
                            break;
                    }
                }

                // Appends the text after the last tag, or the whole format if it had no tags.
                finalStr += dynInfo.Str.Substring(prevPos, dynInfo.Str.Length - prevPos);
                // Processing the string (escape character processing that hasn't been eliminated during the loading process ) 
                for (int i = 0; i < finalStr.Length; )
                {
                    // Character 8 is removed together with the character after it, and a "%%" pair
                    // loses one '%'. This runs on the substituted text, so it also affects values
                    // that were inserted.
                    if (finalStr[i] == (char)8)
                    {
                        finalStr = finalStr.Remove(i, 2);
                    }
                    else if (finalStr[i] == '%' && i < finalStr.Length - 1 && (finalStr[i + 1] == '%'))
                    {
                        finalStr = finalStr.Remove(i, 1);
                    }
                    else
                    {
                        i++;
                    }
                }
                // The pooled stream is returned once parameters are no longer needed. Str is
                // overwritten with the result, so later calls only take the complete branch.
                dynInfo.Status = TDynStringInfo.TStatus.complete;
                GiveBackBitMemStream(dynInfo.Message);
                dynInfo.Str = finalStr;

                return true;
            }

            if (dynInfo.Status == TDynStringInfo.TStatus.complete)
                return true;

            Common.DebugLog.Log("Inconsistent dyn string status" + dynInfo.Status.ToString());
            return false;
        }

        #endregion

        #region get bitmemstream

        //get
        private BitMemStream GetFreeBitMemStream()
        {
            // Streams are recycled through _BitMemPool. Each completed dynamic string hands its
            // stream back via GiveBackBitMemStream.
            BitMemStream bms = null;
            // if the pool contain an available buffer, we take the first
            if(_BitMemPool.Pop(out bms))
            {
                // Reset cleans the bitmemStream all others params are cleaned to fresh allocation values
                bms.Reset();
            }
            // else we allocate a fresh one
            else
            {
                bms = new BitMemStream(true);
            }
            return bms;
        }
        //release
        private void GiveBackBitMemStream(BitMemStream bm)
        {
            // Pushing does not reset the stream; GetFreeBitMemStream resets it when it is taken
            // again.
            _BitMemPool.Push(bm);
            bm = null;
        }
        #endregion
        //pop
        private readonly SafeQueue<BitMemStream> _BitMemPool = new SafeQueue<BitMemStream>(100);
    }
}
