/*
 * Received chat reaches the HUD and the per-channel history by one of two routes: complete text is
 * formatted at once, while chat that refers to a dynamic string or a sender-name string is first
 * tried in TryPostChat and, if StringManagerClient cannot supply a string yet, is kept in
 * mPendingChats and retried on every Update until it posts. Requests from other code for dynamic
 * strings follow the same pattern: GetStr answers at once when it can, and otherwise parks the
 * callback in mWaitingStrs for Update to fire once the string exists. Update must therefore run
 * regularly, or pending chats and waiting callbacks are never delivered. Outgoing chat is
 * word-masked here, except on the system channel, which runs as a GM command, and on the
 * clientChannelCount channel. Reset empties all of this state and asks the chat UI to clear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Common;
using GalsaTix;

namespace FenteDex
{
    /// <summary>
    /// 聊天管理: turns received chat (STRING:CHAT, STRING:CHAT2, dynamic strings, notices) into HUD
    /// lines (GEShowChannelChanged) and keeps each channel's lines for the chat window (PC2_Chat), sends the
    /// player's chat with the invalid words masked (a line sent on the system channel is a GM command), and
    /// fetches server dynamic strings for the quest panels (GetStr / RemoveStr, served in Update).
    /// </summary>
    public class ChatManager : Singleton<ChatManager>
    {
        /// <summary>
        /// Invoked with the resolved dynamic string, either synchronously inside GetStr or later
        /// from inside Update.
        /// </summary>
        public delegate void StrCallback(string str);
        public delegate void UIClear();

        // 聊天界面清空
        public UIClear mUIClear;

        /// <summary>
        /// Channel the chat window opens on; ShowChatWindow sets it and Reset returns it to say.
        /// </summary>
        private TChatChannel mUIChatChannel = TChatChannel.say;

        // 各频道保留的聊天内容(聊天窗口显示)
        private const int mMaxLines = 50;
        /// <summary>
        /// Indexed by channel value; an entry stays null until its first line is kept, and channels
        /// at or beyond clientChannelCount are never stored.
        /// </summary>
        private List<string>[] mLines = new List<string>[(int)TChatChannel.clientChannelCount];

        // 屏蔽字
        private List<string> mInvalidWords = new List<string>();

        // 等待中的动态字符串: id -> callbacks
        private Dictionary<uint, List<StrCallback>> mWaitingStrs = new Dictionary<uint, List<StrCallback>>();

        // 等待动态字符串的聊天内容
        private class PendingChat
        {
            public TChatChannel channel;
            public ulong senderId;
            public uint senderNameId;
            public uint dynStrId;
            public string contents;
            public byte nameColor;
        }
        /// <summary>
        /// Chats whose sender name or dynamic content was not yet available, kept in arrival order
        /// and retried on each Update.
        /// </summary>
        private List<PendingChat> mPendingChats = new List<PendingChat>();

        /// <summary>
        /// Shared buffer for building the HUD line, emptied at the start of each AddChatLine.
        /// </summary>
        private StringBuilder mStrBuilder = new StringBuilder(256);
        /// <summary>
        /// Reused by Update to collect ids that became available, because mWaitingStrs cannot be
        /// changed while it is being enumerated.
        /// </summary>
        private List<uint> mReadyIds = new List<uint>();

        public ChatManager()
        {
        }

        /// <summary>
        /// 读取屏蔽字表(UTF-8, 每行一个)
        /// </summary>
        public void Load(byte[] invalidWordsFile)
        {
            // Clearing first means a null file leaves no words, and a reload replaces the list
            // instead of adding to it.
            mInvalidWords.Clear();
            if (invalidWordsFile == null)
            {
                return;
            }
            string text = Encoding.UTF8.GetString(invalidWordsFile);
            // Splitting on both '\r' and '\n' with empty entries removed handles CRLF files, LF
            // files and blank lines alike.
            string[] lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; ++i)
            {
                string word = lines[i].Trim();
                if (word.Length > 0)
                {
                    mInvalidWords.Add(word);
                }
            }
        }

        public void Reset()
        {
            mWaitingStrs.Clear();
            mPendingChats.Clear();
            mUIChatChannel = TChatChannel.say;
            for (int i = 0; i < mLines.Length; ++i)
            {
                // Histories are dropped, not emptied, so GetLines returns null for every channel
                // until new lines arrive.
                mLines[i] = null;
            }
            if (mUIClear != null)
            {
                mUIClear();
            }
        }

        public TChatChannel GetUIChatChannel()
        {
            return mUIChatChannel;
        }

        public void SetUIChatChannel(TChatChannel channel)
        {
            mUIChatChannel = channel;
        }

        /// <summary>
        /// 频道保留的聊天内容
        /// </summary>
        public List<string> GetLines(TChatChannel channel)
        {
            // A channel outside the array gives null, and so does a channel that has not kept any
            // line yet.
            if ((int)channel >= mLines.Length)
            {
                return null;
            }
            return mLines[(int)channel];
        }

        /// <summary>
        /// 打开聊天窗口, text为预填的内容
        /// </summary>
        public void ShowChatWindow(TChatChannel channel, string text)
        {
            mUIChatChannel = channel;
            // When there is no text, the window gets a null argument list instead of an empty one.
            List<string> args = null;
            if (!string.IsNullOrEmpty(text))
            {
                args = new List<string>();
                args.Add(text);
            }
            GameUIManager.instance.ShowWindow("PC2_Chat", true, args);
        }

        /// <summary>
        /// 发送频道聊天; system频道的内容是GM指令, clientChannelCount频道用于GM公告
        /// </summary>
        public void SendChannelChat(TChatChannel channel, string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            // System-channel text is never sent as chat; it is trimmed and run locally as a GM
            // command.
            if (channel == TChatChannel.system)
            {
                GMCommandManager.ExecuteCommand(content.Trim());
                return;
            }
            // Text on the clientChannelCount channel is sent without masking.
            if (channel != TChatChannel.clientChannelCount)
            {
                content = FilterInvalidWords(content);
            }
            T3MsgHandle.MsgChat.SendChannelChat((byte)channel, ref content);
        }

        private string FilterInvalidWords(string content)
        {
            for (int i = 0; i < mInvalidWords.Count; ++i)
            {
                string word = mInvalidWords[i];
                // Matching is ordinal and therefore case-sensitive, and each hit becomes as many
                // '*' as the word has characters, so the word "ab" turns "xaby" into "x**y". Words
                // are applied in list order to text that earlier words have already masked.
                if (content.IndexOf(word, StringComparison.Ordinal) >= 0)
                {
                    content = content.Replace(word, new string('*', word.Length));
                }
            }
            return content;
        }

        /// <summary>
        /// 系统或群组提示
        /// </summary>
        public void ReceivedChat(byte channel, string contents)
        {
            // Posted at once with no sender name and name color 0, so this kind of chat never
            // waits in mPendingChats.
            AddChatLine((TChatChannel)channel, string.Empty, contents, 0);
        }

        /// <summary>
        /// 玩家聊天; senderNameId是发送者名字的字符串ID
        /// </summary>
        public void ReceivedChat(ulong senderId, uint senderNameId, byte channel, string contents, byte nameColor)
        {
            PendingChat chat = new PendingChat();
            chat.channel = (TChatChannel)channel;
            chat.senderId = senderId;
            chat.senderNameId = senderNameId;
            chat.contents = contents;
            chat.nameColor = nameColor;
            // If the sender name string is not available yet, the chat is queued for Update to
            // retry.
            if (!TryPostChat(chat))
            {
                mPendingChats.Add(chat);
            }
        }

        /// <summary>
        /// 富文本聊天, 内容为动态字符串
        /// </summary>
        public void ReceivedChat(ulong senderId, uint senderNameId, byte channel, uint richTextId)
        {
            PendingChat chat = new PendingChat();
            chat.channel = (TChatChannel)channel;
            chat.senderId = senderId;
            chat.senderNameId = senderNameId;
            chat.dynStrId = richTextId;
            if (!TryPostChat(chat))
            {
                mPendingChats.Add(chat);
            }
        }

        /// <summary>
        /// 动态字符串消息
        /// </summary>
        public void ReceivedChat(byte channel, uint dynStrId)
        {
            PendingChat chat = new PendingChat();
            chat.channel = (TChatChannel)channel;
            chat.dynStrId = dynStrId;
            if (!TryPostChat(chat))
            {
                mPendingChats.Add(chat);
            }
        }

        /// <summary>
        /// 已格式化的聊天(喇叭等), rawText为不带格式的内容
        /// </summary>
        public void SendNewChatToWindow(TChatChannel channel, ulong senderId, string text, string rawText)
        {
            // The line is only kept in the channel history; no HUD line is pushed.
            KeepLine(channel, text);
        }

        private bool TryPostChat(PendingChat chat)
        {
            string contents = chat.contents;
            // A non-zero dynStrId replaces contents with the dynamic string; zero means contents
            // is used as received.
            if (chat.dynStrId != 0)
            {
                if (!StringManagerClient.instance().getDynString(chat.dynStrId, ref contents))
                {
                    // Returning false leaves the chat to be retried later, and nothing is shown
                    // yet.
                    return false;
                }
            }
            string name = string.Empty;
            if (chat.senderNameId != 0)
            {
                if (!StringManagerClient.instance().getString(chat.senderNameId, ref name))
                {
                    return false;
                }
            }
            // Private chat goes to FriendChatManager instead of the channel history and the HUD.
            if (chat.channel == TChatChannel.tell)
            {
                Singleton<FriendChatManager>.GetInstance().ReceivePrivateChat(chat.senderId, name, contents);
                return true;
            }
            AddChatLine(chat.channel, name, contents, chat.nameColor);
            return true;
        }

        private void AddChatLine(TChatChannel channel, string name, string contents, byte nameColor)
        {
            mStrBuilder.Length = 0;
            // The channel enum is formatted by name, so a say-channel line reads "<S=Chnsay>"
            // followed by the static string chat_logo_say, then "sender: hi" and "</S>".
            mStrBuilder.AppendFormat("<S=Chn{0}>{1}", channel, StringManagerParser.instance().GetStaticStringVal("chat_logo_" + channel));
            if (!string.IsNullOrEmpty(name))
            {
                mStrBuilder.Append(name);
                mStrBuilder.Append(": ");
            }
            mStrBuilder.Append(contents);
            mStrBuilder.Append("</S>");
            // The history keeps a plain "name: contents" line, without the tag or the logo.
            KeepLine(channel, string.IsNullOrEmpty(name) ? contents : name + ": " + contents);
            PushHudLine(mStrBuilder.ToString());
        }

        private void KeepLine(TChatChannel channel, string line)
        {
            if ((int)channel >= mLines.Length)
            {
                return;
            }
            if (mLines[(int)channel] == null)
            {
                mLines[(int)channel] = new List<string>();
            }
            List<string> lines = mLines[(int)channel];
            lines.Add(line);
            // The history is capped at mMaxLines, so adding the 51st line removes the oldest one.
            if (lines.Count > mMaxLines)
            {
                lines.RemoveAt(0);
            }
        }

        private void PushHudLine(string text)
        {
            // The HUD line is queued on ClientEventManager and reaches GEShowChannelChanged
            // handlers only at that manager's next OnUpdate.
            ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (evt != null)
            {
                evt.SetID(GameEventID.GEShowChannelChanged);
                evt.AddParameter(text);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(evt);
            }
        }

        /// <summary>
        /// 取动态字符串; 已有则立即回调, 否则等到字符串到达后在Update中回调
        /// </summary>
        public void GetStr(uint strId, StrCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            string str = string.Empty;
            // A string that is already available is delivered synchronously and nothing is
            // registered.
            if (StringManagerClient.instance().getDynString(strId, ref str))
            {
                callback(str);
                return;
            }
            List<StrCallback> callbacks;
            if (!mWaitingStrs.TryGetValue(strId, out callbacks))
            {
                callbacks = new List<StrCallback>();
                mWaitingStrs.Add(strId, callbacks);
            }
            // A callback registered twice for the same id is still called only once.
            if (!callbacks.Contains(callback))
            {
                callbacks.Add(callback);
            }
        }

        public void RemoveStr(uint strId, StrCallback callback)
        {
            List<StrCallback> callbacks;
            if (!mWaitingStrs.TryGetValue(strId, out callbacks))
            {
                return;
            }
            callbacks.Remove(callback);
            if (callbacks.Count == 0)
            {
                // An id with no callbacks left is removed so that Update stops polling it.
                mWaitingStrs.Remove(strId);
            }
        }

        public void Update()
        {
            if (mWaitingStrs.Count > 0)
            {
                mReadyIds.Clear();
                string str = string.Empty;
                // Ready ids are gathered first and removed afterwards, because removing from
                // mWaitingStrs inside this foreach would throw.
                foreach (KeyValuePair<uint, List<StrCallback>> pair in mWaitingStrs)
                {
                    if (StringManagerClient.instance().getDynString(pair.Key, ref str))
                    {
                        mReadyIds.Add(pair.Key);
                    }
                }
                for (int i = 0; i < mReadyIds.Count; ++i)
                {
                    List<StrCallback> callbacks = mWaitingStrs[mReadyIds[i]];
                    // The entry is removed before its callbacks run, so a callback that calls
                    // RemoveStr finds nothing to remove, and one that calls GetStr again is
                    // answered at once.
                    mWaitingStrs.Remove(mReadyIds[i]);
                    // Fetched again because str still holds the last string found during the scan,
                    // which may belong to a different id.
                    StringManagerClient.instance().getDynString(mReadyIds[i], ref str);
                    for (int j = 0; j < callbacks.Count; ++j)
                    {
                        callbacks[j](str);
                    }
                }
            }

            // The index advances only when a chat stays pending, since RemoveAt shifts the next
            // chat into slot i.
            for (int i = 0; i < mPendingChats.Count; )
            {
                if (TryPostChat(mPendingChats[i]))
                {
                    mPendingChats.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }
    }
}
