/*
 * Keeps per-name send and receive tallies in two static dictionaries, plus a separate histogram of
 * message lengths. Each dictionary entry holds how many times a name was seen and its byte total.
 * Callers feed the tallies through SendMsg, ReceiveMsg and RecordCount, which only ever add.
 * ClearSendAndReceiveDic empties the two dictionaries but leaves the histogram arrays as they are.
 * The Show methods and GetMsgStatusString read the same dictionaries and sum them through
 * GetTotalTimes and GetTotalStreamCount, then log the tables or return them as text. All state is
 * static and shared, with no locking.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using ZenraLix;

/// <summary>
/// Value type, so an update must read the entry, change the copy and store it back into the
/// dictionary, as ReceiveMsg and SendMsg do.
/// </summary>
public struct MsgInfo
{
    /// <summary>
    /// Number of sends or receives recorded under one message name.
    /// </summary>
    public uint sendOrReceiveTimes;
    /// <summary>
    /// Running total of the byte lengths passed in for that name.
    /// </summary>
    public uint msgStreamCount;

    public MsgInfo(uint sendOrReceiveTimes, uint msgStreamCount)
    {
        this.sendOrReceiveTimes = sendOrReceiveTimes;
        this.msgStreamCount = msgStreamCount;
    }
}
public static class MsgStatus
{
    //记录接收的消息和消息的大小 <key:msgName,value:count>
    static Dictionary<string, MsgInfo> mReceiveMemStream = new Dictionary<string, MsgInfo>();
    //记录发送的消息和消息的大小 [key:msgName,Value[sendOrReceiveTimes/msgStreamCount]]
    static Dictionary<string, MsgInfo> mSendMemStream = new Dictionary<string, MsgInfo>();
    //最近一次成功收到消息名
    static StringBuilder mReceiveMsgName = new StringBuilder(32);

    public static string ReceiveMsgName
    {
        get { return mReceiveMsgName.ToString(); }
        // Null or empty values are ignored, so the last non-empty name is kept; the one
        // StringBuilder is reused by setting Length to 0.
        set
        {
            if(!string.IsNullOrEmpty(value))
            {
                mReceiveMsgName.Length = 0;
                mReceiveMsgName.Append(value);
            }
        }
    }
    /// <summary>
    /// Adds one receive of msgStream bytes under msgName; null or empty names are dropped without
    /// recording anything.
    /// </summary>
    public static void ReceiveMsg(string msgName, uint msgStream)
    {
        if (string.IsNullOrEmpty(msgName))
            return;
        if (msgStream < 0)
            return;

        bool result = mReceiveMemStream.ContainsKey(msgName);

        if (!result)
        {
            if(msgStream > 0)
            {
                MsgInfo msgInfo = new MsgInfo(1, msgStream);
                mReceiveMemStream.Add(msgName, msgInfo);
            }
            else if(msgStream == 0)
            {
                // A first receive of zero bytes is stored with a count of 1, like every later
                // receive, so sizes 0 then 40 leave times 2 and bytes 40.
                MsgInfo msgInfo = new MsgInfo(1, msgStream);
                mReceiveMemStream.Add(msgName, msgInfo);
            }
           
        }
        else
        {
            // The struct copy is changed and then written back below; without the write-back the
            // increments would be lost.
            MsgInfo msgInfo = mReceiveMemStream[msgName];
            msgInfo.sendOrReceiveTimes++;
            msgInfo.msgStreamCount += msgStream;
            mReceiveMemStream[msgName] = msgInfo;
        }
    }


    /// <summary>
    /// Length ranges: index 0 is 0–256 inclusive, 1 is 257–511, 2 is 512–1023, 3 is 1024–2047, 4 is
    /// 2048 and above.
    /// </summary>
    static int[] count = new int[5];
    /// <summary>
    /// 记录消息大小小于256个字节数
    /// </summary>
    static int[] count0Devided = new int[8];
    /// <summary>
    /// Called once per message length; it is independent of the per-name dictionaries and nothing
    /// in this class resets it.
    /// </summary>
    public static void RecordCount(uint msgStreamLength)
    {
        if (msgStreamLength < 0)
            return;
        if (msgStreamLength >= 0 && msgStreamLength <= 256)
        {
            count[0]++;
            // For example, 100 / 32 = 3 goes to slot 3, while exactly 256 gives 8, so it counts in
            // count[0] but in no slot.
            if (msgStreamLength / 32 >= 0 && msgStreamLength / 32 <= 7)
            {
                count0Devided[msgStreamLength / 32]++;
            }

        }
        else if(msgStreamLength>256 && msgStreamLength<512)
        {
            count[1]++;
        }
        else if(msgStreamLength>=512 && msgStreamLength<1024)
        {
            count[2]++;
        }
        else if(msgStreamLength>=1024 && msgStreamLength<2048)
        {
            count[3]++;
        }
        else
        {
            count[4]++;
        }
    }

    /// <summary>
    /// 显示消息大小在各个区间的个数
    /// </summary>
    public static void ShowCount()
    {
        // Logs the eight 32-byte slots first, then the five ranges, each line as its own log
        // entry; slot 7 is labelled with 255 as its upper end.
        for (int i = 0; i < 8; i++)
        {
            if (i < 7)
            {
                Debug.Log((i * 32).ToString() + "-" + ((i + 1) * 32).ToString() + ":" + count0Devided[i].ToString() + "\n");
            }
            else
            {
                Debug.Log((i * 32).ToString() + "-255" + ":" + count0Devided[i].ToString() + "\n");

            }
        }

        Debug.Log("0-255:" + count[0].ToString() + "\n");

        Debug.Log("255-512:" + count[1].ToString() + "\n");

        Debug.Log("512-1024:" + count[2].ToString() + "\n");

        Debug.Log("1024-2048:" + count[3].ToString() + "\n");

        Debug.Log("2048-~:" + count[4].ToString() + "\n");

    }
    /// <summary>
    /// Like ReceiveMsg, a new name always starts with a count of 1, even when msgStream is 0.
    /// </summary>
    public static void SendMsg(string msgName, uint msgStream)
    {

        if (string.IsNullOrEmpty(msgName))
            return;
        if (msgStream < 0)
            return;

        bool result = mSendMemStream.ContainsKey(msgName);

        if (!result)
        {
            MsgInfo msgInfo = new MsgInfo(1, msgStream);
            mSendMemStream.Add(msgName, msgInfo);

        }
        else
        {
            MsgInfo msgInfo = mSendMemStream[msgName];
            msgInfo.sendOrReceiveTimes++;
            msgInfo.msgStreamCount += msgStream;
            mSendMemStream[msgName] = msgInfo;
        }

    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so changes by the caller alter the tallies.
    /// </summary>
    public static Dictionary<string, MsgInfo> GetReceiveDicMsg()
    {
        return mReceiveMemStream;

    }
    public static Dictionary<string, MsgInfo> GetSendDicMsg()
    {
        return mSendMemStream;
    }

    public static uint GetTotalSendCount()
    {
        return GetTotalStreamCount(mSendMemStream);
    }

    public static uint GetTotalReceiveCount()
    {
        return GetTotalStreamCount(mReceiveMemStream);
    }

    /// <summary>
    /// Sums byte totals across all names; an empty dictionary gives 0.
    /// </summary>
    public static uint GetTotalStreamCount(Dictionary<string, MsgInfo> memStream)
    {
        uint totalCount = 0;
        foreach (KeyValuePair<string, MsgInfo> pair in memStream)
        {
            totalCount += pair.Value.msgStreamCount;
        }
        return totalCount;
    }

    public static uint GetTotalSendTimes()
    {
        return GetTotalTimes(mSendMemStream);
    }

    public static uint GetTotalReceiveTimes()
    {
        return GetTotalTimes(mReceiveMemStream);
    }

    /// <summary>
    /// Sums the send or receive counts across all names; an empty dictionary gives 0.
    /// </summary>
    public static uint GetTotalTimes(Dictionary<string, MsgInfo> memStream)
    {
        uint totalTimes = 0;
        foreach (KeyValuePair<string, MsgInfo> pair in memStream)
        {
            totalTimes += pair.Value.sendOrReceiveTimes;
        }
        return totalTimes;
    }

    /// <summary>
    /// Resets only the per-name tallies; count and count0Devided keep their values.
    /// </summary>
    public static void ClearSendAndReceiveDic()
    {
        if (mReceiveMemStream != null)
            mReceiveMemStream.Clear();
        if (mSendMemStream != null)
            mSendMemStream.Clear();
    }

    /// <summary>
    /// Builds a tab-separated table of every send entry, skipping empty keys, appends the totals
    /// and writes it as a single log entry.
    /// </summary>
    public static void ShowSendMsgInfo()
    {
        Dictionary<string, MsgInfo> memStream = MsgStatus.GetSendDicMsg();
        #region
        StringBuilder sendMsgInfo = new StringBuilder();
        sendMsgInfo.Length = 0;
        sendMsgInfo.Append("=============================================Begin of SendData===========================\r\n");
        sendMsgInfo.Append("====================SendMsgName\t\t\tSendMsgTimes\t\tSendMsgCount\r\n");
        foreach (KeyValuePair<string, MsgInfo> pair in memStream)
        {
            if (!string.IsNullOrEmpty(pair.Key))
            {
                MsgInfo msgInfo = pair.Value;
                sendMsgInfo.AppendFormat("{0}\t\t{1}\t\t{2}\r\n",
                    pair.Key, msgInfo.sendOrReceiveTimes.ToString(), msgInfo.msgStreamCount.ToString());
            }
        }
        uint totalSendTimes = GetTotalSendTimes();
        uint totalSendCount = GetTotalSendCount();
        sendMsgInfo.AppendFormat("TotalSendTimes:{0}\t\tTotalSendCount:{1}\r\n", totalSendTimes.ToString(), totalSendCount.ToString());
        sendMsgInfo.Append("=============================================End of SendData============================\r\n");
        Debug.Log(sendMsgInfo.ToString());
        #endregion
    }

    /// <summary>
    /// Same layout as ShowSendMsgInfo, but over the receive dictionary and its totals.
    /// </summary>
    public static void ShowReceiveMsgInfo()
    {
        Dictionary<string, MsgInfo> memStream = MsgStatus.GetReceiveDicMsg();

        #region
        StringBuilder sendMsgInfo = new StringBuilder();
        sendMsgInfo.Length = 0;
        sendMsgInfo.Append("=============================================Begin of ReceiveData=========================\r\n");
        sendMsgInfo.Append("ReceiveMsgName\t\t\tReceiveMsgTimes        ReceiveMsgCount\r\n");
        foreach (KeyValuePair<string, MsgInfo> pair in memStream)
        {
            if (!string.IsNullOrEmpty(pair.Key))
            {
                MsgInfo msgInfo = pair.Value;
                sendMsgInfo.AppendFormat("{0}\t\t{1}\t\t{2}\r\n",
                    pair.Key, msgInfo.sendOrReceiveTimes.ToString(), msgInfo.msgStreamCount.ToString());
            }
        }
        uint totalSendTimes = GetTotalReceiveTimes();
        uint totalSendCount = GetTotalReceiveCount();
        sendMsgInfo.AppendFormat("TotalReceiveTimes:{0}\t\tTotalReceiveCount:{1}\r\n", totalSendTimes.ToString(), totalSendCount.ToString());
        sendMsgInfo.Append("=============================================End of SendData===========================\r\n");
        Debug.Log(sendMsgInfo.ToString());
        #endregion
    }
    /// <summary>
    /// Builds both tables into one string, aligning columns with GetSpace padding instead of tabs,
    /// and returns it without logging.
    /// </summary>
    public static string GetMsgStatusString()
    {
        StringBuilder msgStatus = new StringBuilder(256);

        msgStatus.Length = 0;
        msgStatus.Append("===============================Begin of SendData============================\r\n");
        msgStatus.AppendFormat("SendMsgName{0}SendMsgTimes{1}SendMsgCount\r\n", GetSpace("SendMsgName"), GetSpace("SendMsgTimes"));
        foreach (KeyValuePair<string, MsgInfo> pair in mSendMemStream)
        {
            if (!string.IsNullOrEmpty(pair.Key))
            {
                MsgInfo msgInfo = pair.Value;
                // Each row pads the name, times and byte total to 32-character columns.
                msgStatus.AppendFormat("{0}{1}{2}{3}{4}{5}\r\n",
                    pair.Key, GetSpace(pair.Key),
                    msgInfo.sendOrReceiveTimes.ToString(), GetSpace(msgInfo.sendOrReceiveTimes.ToString()),
                    msgInfo.msgStreamCount.ToString(), GetSpace(msgInfo.msgStreamCount.ToString()));
            }
        }
        uint totalSendTimes = GetTotalSendTimes();
        uint totalSendCount = GetTotalSendCount();
        msgStatus.AppendFormat("TotalSendTimes:{0}\t\tTotalSendCount:{1}\r\n", totalSendTimes.ToString(), totalSendCount.ToString());
        msgStatus.Append("===============================End of SendData===========================\r\n");


        msgStatus.Append("===============================Begin of ReceiveData=======================\r\n");
        msgStatus.AppendFormat("ReceiveMsgName{0}ReceiveMsgTimes\r\n", GetSpace("ReceiveMsgName"));
        foreach (KeyValuePair<string, MsgInfo> pair in mReceiveMemStream)
        {
            if (!string.IsNullOrEmpty(pair.Key))
            {
                MsgInfo msgInfo = pair.Value;
                msgStatus.AppendFormat("{0}{1}{2}{3}{4}{5}\r\n",
                    pair.Key, GetSpace(pair.Key),
                    msgInfo.sendOrReceiveTimes.ToString(), GetSpace(msgInfo.sendOrReceiveTimes.ToString()),
                    msgInfo.msgStreamCount.ToString(), GetSpace(msgInfo.msgStreamCount.ToString()));
            }
        }
        totalSendTimes = GetTotalReceiveTimes();
        totalSendCount = GetTotalReceiveCount();
        msgStatus.AppendFormat("TotalReceiveTimes:{0}\t\tTotalReceiveCount:{1}\r\n", totalSendTimes.ToString(), totalSendCount.ToString());
        msgStatus.Append("===============================End of SendData===========================\r\n");


        return msgStatus.ToString();

    }

    /// <summary>
    /// Returns enough spaces to pad str to 32 characters, for example 21 for "SendMsgName" with its
    /// 11 characters; strings of 32 or more characters get none.
    /// </summary>
    public static string GetSpace(string str)
    {
        byte count = (byte)str.Length;
        byte i = count;
        StringBuilder sb = new StringBuilder(35);
        for (; i < 32; i++)
        {
            sb.Append(" ");
        }
        return sb.ToString();
    }
}
