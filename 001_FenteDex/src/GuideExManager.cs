/*
 * Queues guide-tip entries and asks the UI to show them: game events, and the top of each clock
 * hour, pick entries from the loaded list by type, key or id and append them to a shared queue.
 * Init subscribes the event handlers, Load supplies the entries, and Free unsubscribes the same
 * handlers and resets everything through Clear. The panel takes entries off the queue one by one
 * through getCurrentData and hasData. showWindow opens "PNF_NewFunction" only when that panel is
 * not already visible and the player is on the main scene map; otherwise queued entries wait for a
 * later scene load or panel close. The static beginTime and the mLinkIndex cursor are shared with
 * the panel, which uses them for its timeout and for stepping through links.
 */
using System;
using System.Collections.Generic;

internal class GuideExManager : FenteDex.Singleton<GuideExManager>
{
    /// <summary>
    /// Seconds accumulated since the last clock check in OnUpdate; it is reset once it passes one
    /// second.
    /// </summary>
    private float timeCount = 0f;
    /// <summary>
    /// Hour (0-23) of the last top-of-hour check, so minute zero triggers at most once per hour; -1
    /// means no check has fired yet.
    /// </summary>
    private int lastGuideHour = -1;
    /// <summary>
    /// Every loaded entry; Load replaces the whole list rather than appending to it.
    /// </summary>
    public List<GuideExInfo> mGuideExInfos = new List<GuideExInfo>();
    /// <summary>
    /// Position in the current entry's auto-play links; the panel's playEventList advances it and
    /// wraps it to 0, and Clear resets it.
    /// </summary>
    public int mLinkIndex = 0;
    /// <summary>
    /// Entry most recently taken off the queue by getCurrentData.
    /// </summary>
    public static GuideExInfo currentInfo = null;
    /// <summary>
    /// Time.time of the last showWindow or OnGuideExBegin; the panel closes once Time.time passes
    /// this by the configured remain time.
    /// </summary>
    public static float beginTime = 0;
    public static bool isInAutoPlay=false;
    /// <summary>
    /// FIFO of pending entries: handlers append, getCurrentData removes index 0. Duplicates are
    /// kept, so an entry whose trigger fires twice is shown twice.
    /// </summary>
    public static List<GuideExInfo> dataQueue=new List<GuideExInfo>();
    /// <summary>
    /// The handlers registered here are the same eight that Free removes, so the two calls must
    /// stay paired.
    /// </summary>
    public void Init()
    {
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEOpenNewFunction, OnNewFunctionOpen);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEGuideExBegin, OnGuideExBegin);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEOnLevelUp, OnLevelUp);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoadSceneEnd, OnLoadSceneEnd);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEOnLoginGameComplete, OnLoginGameEnd);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEEnergyChanged, OnEnergyChanged);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEOnItemChanged, OnItemChanged);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEStroyGuideInfo, OnStoryGuide);
    }

    public void Free()
    {
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEOpenNewFunction,OnNewFunctionOpen);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEGuideExBegin, OnGuideExBegin);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEOnLevelUp, OnLevelUp);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELoadSceneEnd, OnLoadSceneEnd);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEOnLoginGameComplete, OnLoginGameEnd);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEEnergyChanged, OnEnergyChanged);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEOnItemChanged, OnItemChanged);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEStroyGuideInfo, OnStoryGuide);
        // Clears the static queue and timers as well, because the panel reads them after this
        // manager stops.
        Clear();
    }

    /// <summary>
    /// Also resets the static fields, which the panel shares.
    /// </summary>
    public void Clear()
    {
        currentInfo = null;
        beginTime = 0;
        isInAutoPlay = false;
        dataQueue.Clear();
        mGuideExInfos.Clear();
        mLinkIndex = 0;
        timeCount = 0;
    }
    /// <summary>
    /// Null input leaves the current list unchanged.
    /// </summary>
    public void Load(byte[] guideExText)
    {
        if (guideExText == null)
        {
            return;
        }

        // The bytes are decoded as UTF-8 and then parsed as XML, not JSON, into a list of
        // GuideExInfo.
        string jsonString = System.Text.Encoding.UTF8.GetString(guideExText);
        mGuideExInfos = Assets.Scripts.Logic.Utility.GenericXmlSerializer.ReadFromXmlString<List<GuideExInfo>>(jsonString);
       
    }
    /// <summary>
    /// Parameter 0 is an entry id; findConfig queues the first entry whose mId matches it.
    /// </summary>
    private void OnStoryGuide(ClientEvent eve)
    {
        string storyGuideID = string.Empty;
        eve.GetParameter(ref storyGuideID, 0);
        if (findConfig(storyGuideID))
        {
            showWindow();
        }
    }
    private void OnItemChanged(ClientEvent eve)
    {
        string itemId = string.Empty;
        eve.GetParameter(ref itemId, 0);
        // uint.Parse throws if the parameter is not a plain unsigned number.
        T3Sheets.ItemSheet item = SheetManager.GetInstance().GetItemSheet(uint.Parse(itemId));
        if (item == null)
        {
            return;
        }
        // Items whose class is below EquipWeapon stop here before the type checks.
        if (item.itemClassValue < (int)Common.TItemClass.EquipWeapon)
        {
            return;
        }
        //装备和设计图才出引导
        if (!isEquip(item) && !isDesign(item))
        {
            return;
        }
        // Among "GetItem" entries, key "ZhuangBei" is queued for equipment and key "JuanZhou" for
        // design items. Every matching entry is added, not only the first.
        List<GuideExInfo> infoList = getGuideExInfos("GetItem");
        if (infoList == null)
        {
            return;
        }
        bool find = false;
        for (int i = 0; i < infoList.Count; i++)
        {
            if (infoList[i].mKey.Equals("ZhuangBei") && isEquip(item))
            {
                dataQueue.Add(infoList[i]);
                find = true;
            }
            if (infoList[i].mKey.Equals("JuanZhou") && isDesign(item))
            {
                dataQueue.Add(infoList[i]);
                find = true;
            }
        }

        if (find)
        {
            showWindow();
        }
    }
    /// <summary>
    /// Queues each entry of its type only when the parameter is exactly the string "100"; for
    /// example, "99" or "100.0" queues nothing.
    /// </summary>
    private void OnEnergyChanged(ClientEvent eve)
    {
        string energy = string.Empty;
        eve.GetParameter(ref energy, 0);
        List<GuideExInfo> infoList = getGuideExInfos("FullErengy");
        if (infoList == null)
        {
            return;
        }
        bool find = false;
        if (energy.Equals("100"))
        {
            for (int i = 0; i < infoList.Count; i++)
            {
                dataQueue.Add(infoList[i]);
                find = true;
            }
        }
        if (find)
        {
            showWindow();
        }
    }
    private void OnLoginGameEnd(ClientEvent eve)
    {
        // Login entries are offered only while the sign-up state equals SignUp_InPlace.
        if (FenteDex.Singleton<SignUpManager>.GetInstance().GetState() != (int)T3Sheets.SignUpState.SignUp_InPlace)
        {
            return;
        }
        List<GuideExInfo> infoList = getGuideExInfos("LoginGame");
        if (infoList == null)
        {
            return;
        }
        bool find = false;
        for (int i = 0; i < infoList.Count; i++)
        {
            dataQueue.Add(infoList[i]);
            find = true;
        }
        if (find)
        {
            showWindow();
        }
    }
    private void OnFullEnergy(ClientEvent eve)
    {
        string energy = string.Empty;
        eve.GetParameter(ref energy, 0);
        bool find = false;
        List<GuideExInfo> infoList = new List<GuideExInfo>();
        infoList = getGuideExInfos("FullEnergy");
        if (infoList == null)
        {
            return;
        }
        for (int i = 0; i < infoList.Count; i++)
        {
            if (infoList[i].mKey.Equals(energy))
            {
                dataQueue.Add(infoList[i]);
                find = true;
            }
        }
        if (find)
        {
            showWindow();
        }
    }
    /// <summary>
    /// Picks up entries that were queued while the player was off the main scene or the panel was
    /// open. Unlike showWindow, it also requires a non-empty queue and does not reset beginTime.
    /// </summary>
    private void OnLoadSceneEnd(ClientEvent eve)
    {
        if (GameUIManager.instance.IsPanelVisible("PNF_NewFunction"))
        {
            return;
        }
        if (FenteDex.Singleton<FenteDex.GameClient>.GetInstance().getCurrentMapId() != (int)Common.NormalSceneMap.MapIndex_MainScene)
        {
            return;
        }
        if (!FenteDex.Singleton<GuideExManager>.GetInstance().hasData())
        {
            return;
        }
        GameUIManager.instance.ShowWindow("PNF_NewFunction", true);
    }

    /// <summary>
    /// Parameter 0 names a Common.Window member (Enum.Parse also accepts a numeric string). A parse
    /// failure is logged and does not propagate to the event manager.
    /// </summary>
    private void OnNewFunctionOpen(ClientEvent eve)
    {
        string exitId = string.Empty;
        eve.GetParameter(ref exitId, 0);
        try
        {
            Common.Window window = (Common.Window)Enum.Parse(typeof(Common.Window), exitId);
            T3MsgHandle.MsgDebug.openFunc(window);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("OnNewFunctionOpen failed for id " + exitId + ": " + e);
        }
    }

    /// <summary>
    /// Each "LevelUp" entry's mKey is a comma-separated list of levels. For example, key "10,20,30"
    /// with level "20" queues the entry once, because break stops after the first match. Parts are
    /// not trimmed, so "10, 20" would not match "20".
    /// </summary>
    public void OnLevelUp(ClientEvent eve)
    {
        List<GuideExInfo> infoList=new List<GuideExInfo>();
        bool find = false;
        infoList = getGuideExInfos("LevelUp");
        if (infoList == null)
        {
            return;
        }
        string level = string.Empty;
        eve.GetParameter(ref level, 0);
        for (int i = 0; i < infoList.Count; i++)
        {
            string[] strs = infoList[i].mKey.Split(',');
            if (strs == null)
            {
                return;
            }
            for (int k = 0; k < strs.Length; k++)
            {
                if (strs[k].Equals(level))
                {
                    dataQueue.Add(infoList[i]);
                    find = true;
                    break;
                }
            }
        }
        if (find)
        {
            showWindow();
        }
    }


    public void OnGuideExBegin(ClientEvent eve)
    {
        // Stamped before the id lookup, so even an unknown id restarts the timeout of a panel that
        // is already showing.
        beginTime=UnityEngine.Time.time;
        string exitId = string.Empty;
        eve.GetParameter(ref exitId, 0);
        if (!findConfig(exitId))
        {
            return;
        }
        showWindow();
    }

    /// <summary>
    /// Returns a new list, possibly empty, of entries whose mType equals type exactly (ordinal,
    /// case-sensitive).
    /// </summary>
    private List<GuideExInfo> getGuideExInfos(string type)
    {
        List<GuideExInfo> infoList = new List<GuideExInfo>();
        for (int i = 0; i < mGuideExInfos.Count; i++)
        {
            if (mGuideExInfos[i].mType.Equals(type))
            {
                infoList.Add(mGuideExInfos[i]);
            }
        }
        return infoList;
    }
    /// <summary>
    /// Removes the head of the queue and returns it, also storing it in currentInfo. An empty queue
    /// returns null and leaves currentInfo as it was.
    /// </summary>
    public GuideExInfo getCurrentData()
    {
        if (dataQueue == null)
        {
            return null;
        }
        if (dataQueue.Count != 0)
        {
            currentInfo = dataQueue[0];
            dataQueue.Remove(dataQueue[0]);
            return currentInfo;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Reports whether the queue is non-empty without consuming anything.
    /// </summary>
    public bool hasData()
    {
        if (dataQueue==null)
        {
            return false;
        }
        if (dataQueue.Count != 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Queues only the first entry whose mId equals key and returns whether one was found.
    /// </summary>
    private bool findConfig(string key)
    {
        for (int i = 0; i < mGuideExInfos.Count; i++)
        {
            if (mGuideExInfos[i].mId.Equals(key))
            {
                dataQueue.Add(mGuideExInfos[i]);
                return true;
            }
        }
        return false;
    }
    public void showWindow()
    {
        // Reset before the checks, so a new trigger extends the display time of a panel that is
        // already visible even when the method returns early.
        beginTime=UnityEngine.Time.time;
        if (GameUIManager.instance.IsPanelVisible("PNF_NewFunction"))
        {
            return;
        }
        if (FenteDex.Singleton<FenteDex.GameClient>.GetInstance().getCurrentMapId() != (int)Common.NormalSceneMap.MapIndex_MainScene)
        {
            return;
        }
        GameUIManager.instance.ShowWindow("PNF_NewFunction", true);
    }
    /// <summary>
    /// Runs every frame but reads the local clock (DateTime.Now) only after more than one second of
    /// accumulated delta.
    /// </summary>
    public void OnUpdate(float deltaTime)
    {
        timeCount += deltaTime;
        if (timeCount > 1f)
        {
            DateTime time = DateTime.Now;
            int hour=time.Hour;
            int minute = time.Minute;
            int second = time.Second;
            // Example: at 14:00 with lastGuideHour 13, the first "Hour" entry keyed "14" is
            // queued. Later checks during 14:00 are skipped because lastGuideHour is now 14.
            if (minute == 0 && hour != lastGuideHour)
            {
                lastGuideHour = hour;
                List<GuideExInfo> infoList = getGuideExInfos("Hour");
                if (infoList == null)
                {
                    return;
                }
                bool find = false;
                for (int i = 0; i < infoList.Count; i++)
                {
                    if (infoList[i].mKey.Equals(hour.ToString()))
                    {
                        dataQueue.Add(infoList[i]);
                        find = true;
                        break;
                    }
                }
                if (find)
                {
                    showWindow();
                }
            }
            timeCount=0f;
        }
    }
    /// <summary>
    /// Relies on the enum order: every item type from Weapon to Twirl, inclusive, counts as
    /// equipment.
    /// </summary>
    private bool isEquip(T3Sheets.ItemSheet item)
    {
        if (item == null)
        {
            return false;
        }
        if (item.m_ItemType >= Common.TItemType.Weapon && item.m_ItemType <= Common.TItemType.Twirl)
        {
            return true;
        }
        return false;
    }
    private bool isDesign(T3Sheets.ItemSheet item)
    {
        if (item == null)
        {
            return false;
        }
        if (item.m_ItemType== Common.TItemType.Designer)
        {
            return true;
        }
        return false;
    }


}
