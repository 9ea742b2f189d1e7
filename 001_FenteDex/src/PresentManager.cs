/*
 * Holds the client's list of present activities and their items, decoded from a server message.
 * ImpulsePersentList reads an update time and a count. It then rebuilds PresentList through
 * SActivePresent.Serial, which reads each SActivePresentItem. Finally it calls the registered
 * change handlers and posts GEGiftStateChange. Callers read the list with GetPresentListCount and
 * GetPresent, and send requests to the server through the two Want methods.
 */
using System;
using UnityEngine;
using Common;
using T3Sheets;
using FenteDex;
using ZenraLix;
using T3MsgHandle;

public class PresentManager : Singleton<PresentManager>
{
    public const float FlushMinCD = 10.0f;
    public class SActivePresentItem
    {
        public UInt32 ItemSheetId;
        public UInt32 ItemCount;
        /// <summary>
        /// Set during Serial from ItemSheetId. Clear resets the IDs but keeps this cached sheet.
        /// </summary>
        private ItemSheet mCachedItemSheet = null;
        // ---------------------
        public ItemSheet itemSheet 
        {
            get 
            {
                return mCachedItemSheet;
            }
        }
        //--------------------
        public void Clear()
        {
            ItemSheetId = 0;
            ItemCount = 0;
        }
        //--------------------
        public void Serial(ref BitMemStream f)
        {
            if (f == null)
            {
                return;
            }
            // Read order is sheet ID, then count.
            f.Serial(ref ItemSheetId);
            f.Serial(ref ItemCount);
            mCachedItemSheet = SheetManager.GetInstance().GetItemSheet(ItemSheetId);
        }
    }

    public class SActivePresent
    {
        public UInt32 ActiveId;
        public SActivePresentItem[] ActiveItems;
        public SActivePresent()
        {
            
        }
        //--------------------
        public void Clear()
        {
            ActiveId = 0;
            ActiveItems = null;
        }
        //--------------------
        public void Serial(ref BitMemStream f)
        {
            if (f == null)
            {
                return;
            }
            f.Serial(ref ActiveId);//按照文档必须先添加活动
            UInt32 itemCount = 0;
            f.Serial(ref itemCount);
            // A count of 0 returns with ActiveItems still null rather than an empty array, so
            // readers must check for null.
            if (itemCount == 0)
            {
                return;
            }
            ActiveItems = new SActivePresentItem[itemCount];
            for (UInt32 i = 0; i < itemCount; ++i)
            {
                ActiveItems[i] = new SActivePresentItem();
                ActiveItems[i].Serial(ref f);
            }
        }
    }
    //--------------------
    public string GetActivityNameById(UInt32 id)
    {
        string StrPreName = string.Empty;
        // Integer division by 10^8 keeps the leading digits. For example, id 312345678 gives 3 and
        // looks up the static string Pre_3.
        UInt32 PresentTemp = id / (UInt32)Math.Pow(10, 8);
        StrPreName = GalsaTix.StringManagerParser.instance().GetStaticStringVal(string.Format("Pre_{0}", PresentTemp));
        return StrPreName;
    }

    /// <summary>
    /// Null before the first message and after a message whose count is 0. GetPresentListCount
    /// reports 0 in both cases.
    /// </summary>
    private SActivePresent[] PresentList = null;

    public int GetPresentListCount()
    {
        if (PresentList == null)
        {
            return 0;
        }
        int Count = PresentList.Length;
        return Count;
    }

    public SActivePresent GetPresent(int i)
    {
        if (PresentList == null)
        {
            return null;
        }
        // Negative or out-of-range indexes return null instead of throwing.
        if (i < 0 || PresentList.Length <= i)
        {
            return null;
        }
        SActivePresent Present = PresentList[i];
        return Present;
    }

	public void ImpulsePersentList(ref BitMemStream f)
	{
        if (f == null)
        {
            return;
        }
        UInt32 UpdateTime = 0;
        // Read only to advance the stream; the value is not kept.
        f.Serial(ref UpdateTime);
        UInt32 PresentListCount = 0;
        f.Serial(ref PresentListCount);
        if (PresentListCount == 0)
        {
            PresentList = null;
        }
        else
        {
            // Each message replaces the whole list; earlier entries are dropped, not merged.
            PresentList = new SActivePresent[PresentListCount];
            for (UInt32 i = 0; i < PresentListCount; ++i)
            {
                PresentList[i] = new SActivePresent();
                PresentList[i].Serial(ref f);
            }
        }
        //给主城图标程序打个招呼
        if (mPresenListChangedHandle != null)
        {
            // Called after the list is rebuilt, so handlers already see the new PresentList.
            mPresenListChangedHandle();
        }

        global::ClientEvent eventxxx = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eventxxx != null)
        {
            eventxxx.SetID(GameEventID.GEGiftStateChange);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eventxxx);
        }
	}
    //------------------
    CommonDelegateDefines.CommonVVDelegate mPresenListChangedHandle = null;
    //活动列表发生改变的时候 对应的回调函数一定要注意 检测PersentList
	public void RegisterPresentListChangedHandle(CommonDelegateDefines.CommonVVDelegate handle)
	{
        // Null handles are ignored. A handle registered twice is called twice, and each unregister
        // removes one copy.
        if(handle == null)
        {
            return;
        }
	    mPresenListChangedHandle += handle;
	}

    public void UnRegisterPresentListChangedHandle(CommonDelegateDefines.CommonVVDelegate handle)
    {
        if (handle == null)
        {
            return;
        }
        mPresenListChangedHandle -= handle;
    }
    //--------------
    
	public void WantGetPresentListFromServer()
	{
        MsgPresent.SendGetPresentList();
	}
	public void WantGetPresent(UInt32 activeId)
	{
        MsgPresent.SendGetPresent(activeId);
	}
}
