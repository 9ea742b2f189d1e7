/*
 * Keeps the UI's shared atlases, fonts and window dependencies alive as children of one persistent
 * manager object, loading them on demand and releasing them by reference count. Atlases and fonts
 * are looked up by child name. A miss starts a download described by the icon config, and its
 * completion handler registers the dependency textures in mLoadedResources before instantiating
 * the prefab under the manager. Windows take the same path through the panel config and end in
 * GameUIManager creating or refreshing the window. Sprites record which atlas they use, so
 * TryUnloadUIResouceAndGC can destroy atlases that sit idle, and batch requests that miss wait in
 * a queue polled from Update.
 */
using System;
using UnityEngine;
using Common;
using System.Security;
using Mono.Xml;
using LitJson;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Everything loaded here lives as a child of this component's GameObject, and the child's name is
/// the lookup key for atlases, fonts and their gray copies. Renaming such a child breaks every
/// lookup for it.
/// </summary>
public class UIResourceManager : MonoBehaviour
{
    /// <summary>
    /// Pairs an atlas name with a sprite name inside that atlas. A symbol in mSpriteMap maps to an
    /// ordered list of these, and GetSprite tracks only the first entry for unloading.
    /// </summary>
    public class SpriteSet
    {
        public string atlas;
        public string sprite;

        public SpriteSet(string atl, string spr)
        {
            atlas = atl;
            sprite = spr;
        }
    }

    /// <summary>
    /// Suffix added to an atlas name for its gray copy, e.g. "icon_ui" becomes "icon_ui_Gray".
    /// RemoveAtlasData uses the same suffix to destroy the copy together with the original.
    /// </summary>
    private const string GrayName = "_Gray";
    /// <summary>
    /// Parsed lazily from JSON by the panelData getter; null means it is not loaded yet, or it was
    /// dropped by Clear or by the setter.
    /// </summary>
    protected UIPanelData mPanelData;
    protected UIIconData mIconData;
    private static UIResourceManager mInst = null;
    /// <summary>
    /// Creates the manager on first access when no instance has registered itself in Awake. The
    /// object survives scene loads, so later calls return the same component. AddComponent runs
    /// Awake immediately; Awake finds mInst still null and sets it, and the assignment here then
    /// stores the same reference.
    /// </summary>
    public static UIResourceManager instance
    {
        get 
        {
            if(null == mInst)
            {
                GameObject obj = new GameObject("UI_Resource");
                obj.transform.localPosition = new Vector3(0, -1000, 0);

                mInst = obj.AddComponent<UIResourceManager>();

                DontDestroyOnLoad(obj);
            }
            return mInst;
        }
    }
    
    /// <summary>
    /// A batch request from GetResources that could not be met yet: the resource names it needs and
    /// the callback to run once every one of them exists as a child.
    /// </summary>
    public struct UnLoadResources
    {
        public List<string> resources;
        public ExUIRichLabel.VoidDelegate loadedFun;
    }

    /// <summary>
    /// Queue of pending batch requests. UnLoadResource consumes them in order.
    /// </summary>
    private List<UnLoadResources> munLoadResourcesList = new List<UnLoadResources>();
    /// <summary>
    /// Paths released by RemoveLoadWindow. DownLoadWindow empties this whole list as soon as one of
    /// a window's dependencies appears in it.
    /// </summary>
    private List<string> mUnloadedResources = new List<string>();
    /// <summary>
    /// Reference-counted record of loaded dependency files (textures and audio clips), keyed by
    /// path.
    /// </summary>
    private UILoadResource mLoadedResources = new UILoadResource();
    private StringBuilder mStrBuilder = new StringBuilder();   // 用于拼接UI层使用的路径
    /// <summary>
    /// Each sprite counts once toward its atlas in mRemoveAtlasInfoMap. This map prevents the same
    /// sprite from being counted twice when it asks again.
    /// </summary>
    private Dictionary<UISprite, string> mUISpriteAtlasNameMap = new Dictionary<UISprite, string>();   // Sprite使用的Atlas的名字
    private Dictionary<string, RemoveAtlasInfo> mRemoveAtlasInfoMap = new Dictionary<string, RemoveAtlasInfo>(); // Atlas引用计算
    public static int mNeedUnloadResouce;    // 累计重要UI卸载资源 比如加载、卸载大量icon时会对累计的leve进行整理
    /// <summary>
    /// Maps a symbol name to its atlas/sprite list. InitSprite and SupplementSpriteMap fill it and
    /// GetSprite reads it. Init creates it, and Clear only empties it without setting it to null.
    /// </summary>
    public Dictionary<string, List<SpriteSet>> mSpriteMap;
    /// <summary>
    /// Container for gray objects handed to AddGray, created on first use by grayFolder.
    /// </summary>
    protected GameObject mGrayFolder;
    private List<string> mUsingLoadingPanelWindows = new List<string>();   // 使用LoadingPanel的窗口

    /// <summary>
    /// Registers this component as the singleton only when none exists yet. It still initialises
    /// its own state, and the PanelResources handlers point at whichever instance woke last. Init
    /// must run before InitSprite, which adds to mSpriteMap.
    /// </summary>
    void Awake()
    {
        if(mInst == null)
        {
            mInst = this;
        }
        Init();
		PanelResources.mRefurbishMatHandler = RefurbishMat;
		PanelResources.mGetAudioClipHandler = GetAudioClip;
        SetUsingLoadingPanelWindow();
        // Starts the throttle clock, so the first atlas sweep can happen only
        // AtlasRemoveRepeatrate seconds after wake-up.
        mLastTickTime = Time.realtimeSinceStartup;
    }

	void OnDestroy()
    {
        Clear();
    }

    public void Init()
    {
        mSpriteMap = new Dictionary<string, List<SpriteSet>>();
    }

    /// <summary>
    /// Order matters here. ClearDefaultAtlas goes through iconData, so it runs before mIconData is
    /// set to null; otherwise the getter would parse the icon config again just to release it.
    /// Pending batch requests are dropped without their callbacks being invoked.
    /// </summary>
    public void Clear()
    {
        ClearDefaultAtlas();   // 把默认的spriteAtlas置空
        munLoadResourcesList.Clear();
        mUnloadedResources.Clear();
        if(null != mPanelData)
        {
            mPanelData.Clear();
            mPanelData = null;
        }

        if (null != mIconData)
        {
            mIconData.Clear();
            mIconData = null;
        }

        if (null != mSpriteMap)
        {
            mSpriteMap.Clear();
        }
    }

    /// <summary>
    /// Installs this instance's methods as the static hooks used by rich labels, rich images and
    /// frame sprites. OnDisable clears the font, click and sprite hooks again.
    /// </summary>
    void OnEnable()
    {
        ExUIRichCommon.RichEventClickHandler = Func;
        ExUIRSImage.GetSpriteHandler = this.GetSprite;
        ExUIRichCommon.GetFont = GetFont; // 卡片内容中字体
        UIExFrameASprite.ReduceAtlasCountHandler = ReduceAtlasCount;
    }

    void OnDisable()
    {
        ExUIRichCommon.GetFont = null;
        ExUIRichCommon.RichEventClickHandler = null;
        ExUIRSImage.GetSpriteHandler = null;
    }

    // 记录需要卸载的UI资源
    public static void AddNeedUnLoadResouce(int weight)
    {
        // Weights add up across calls. The total is reset only when TryUnloadUIResouceAndGC finds
        // it above UnLoadResouceThreshod, and a negative weight lowers it.
        mNeedUnloadResouce += weight;
    }

    /// <summary>
    /// Turns a rich-text click into a client event. The integer is cast to GameEventID without
    /// checking, and the string becomes the event's single parameter. If CreateEvent returns null,
    /// nothing is pushed and the click is lost.
    /// </summary>
    public void Func(int eventID, string param)
    {
        ClientEvent evt = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        if (evt != null)
        {
            evt.SetID((GameEventID)eventID);
            evt.AddParameter(param);
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(evt);
        }
    }

    /// <summary>
    /// Same as the single-parameter overload, but adds each list entry as a parameter in list
    /// order. paramList must not be null once an event has been created.
    /// </summary>
    public void Func(int eventID, List<string> paramList)
    {
        ClientEvent evt = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        if (evt != null)
        {
            evt.SetID((GameEventID)eventID);
            for (int pos = 0; pos < paramList.Count; ++pos)
            {
                evt.AddParameter(paramList[pos]);
            }
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(evt);
        }
    }

    /// <summary>
    /// Reads symbols from XML where each Symbol element with a Name attribute holds AtlasSprite
    /// children carrying Atlas and Sprite attributes. Elements with any other tag or with missing
    /// attributes are skipped. A symbol with no valid children still gets an empty list.
    /// </summary>
    public void InitSprite(string xml)
    {
        try
        {
            SecurityParser sp = new SecurityParser();
            sp.LoadXml(xml);
            SecurityElement se = sp.ToXml();
            // An unparsable root or a root without children leaves mSpriteMap unchanged, and the
            // default entry is not added either.
            if (null == se || null == se.Children)
                return;

            for (int i = 0; i < se.Children.Count; i++ )
            {
                SecurityElement symbol = se.Children[i] as SecurityElement;
                if (null == symbol)
                    continue;

                if (string.Equals(symbol.Tag, "Symbol"))
                {
                    // A Symbol without a Name attribute is ignored entirely, children included.
                    if (symbol.Attributes != null && symbol.Attributes["Name"] != null)
                    {
                        List<SpriteSet> spset = new List<SpriteSet>();
                        for (int j = 0; null != symbol.Children && j < symbol.Children.Count; j++)
                        {
                            SecurityElement sprite = symbol.Children[j] as SecurityElement;
                            if (sprite == null)
                                continue;

                            if (string.Equals(sprite.Tag, "AtlasSprite") && null != sprite.Attributes &&
                                null != sprite.Attributes["Atlas"] && null != sprite.Attributes["Sprite"])
                            {
                                spset.Add(new SpriteSet(sprite.Attribute("Atlas"), sprite.Attribute("Sprite")));
                            }
                        }

                        // Dictionary.Add throws when the symbol name is already present. The catch
                        // below then logs it and stops, so later symbols and the default entry are
                        // not added.
                        mSpriteMap.Add(symbol.Attribute("Name"), spset);
                    }
                }
            }

            // 防止表达式找不到报错
            string defaultName = "SymbolDefaultName";
            // The default is only added when the XML did not define it, so a configured default
            // takes precedence.
            if (!mSpriteMap.ContainsKey(defaultName))
            {
                List<SpriteSet> lst = new List<SpriteSet>();
                lst.Add(new SpriteSet("moren_circle", "moren_circle"));
                mSpriteMap.Add(defaultName, lst);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("InitSprite Exception: " + ex.ToString());
        }
    }

    /// <summary>
    /// Returns null while the font is not yet a child of the manager. That call also starts the
    /// font's download, with no completion callback.
    /// </summary>
    public UIFont GetFont(string name)
    {
        return instance.GetResource<UIFont>(name, null);
    }

    /// <summary>
    /// Resolves a symbol to frame sprites and appends them to Sprites. A symbol that starts with
    /// '#' is read inline as #atlas:sprite; anything else must be a key of mSpriteMap. When any of
    /// the atlases is not loaded yet, nothing is appended and fun is queued to run once all of them
    /// are children.
    /// </summary>
    public void GetSprite(string symbol, ref List<UIExFrameASprite.FASprite> Sprites, UISprite sprite, ExUIRichLabel.VoidDelegate fun)
    {
        try
        {
            if (null == instance)
                return;

            if (string.IsNullOrEmpty(symbol))
                return;

            List<SpriteSet> set;
            int index = symbol.IndexOf(':');
            // Example: "#icon_ui:star" gives index 8, atlas Substring(1, 7) = "icon_ui" and sprite
            // "star". The check index + 1 < Length rejects a trailing colon such as "#icon_ui:". A
            // '#' symbol without a colon falls through to the map lookup.
            if (symbol[0] == '#' && index != -1 && index + 1 < symbol.Length)
            {
                SpriteSet s = new SpriteSet(symbol.Substring(1, index - 1), symbol.Substring(index + 1));
                set = new List<SpriteSet>();
                set.Add(s);
            }
            else if (!mSpriteMap.TryGetValue(symbol, out set))
            {
                return;
            }

            List<string> names = new List<string>();
            foreach (SpriteSet s in set)
            {
                names.Add(s.atlas);
            }

            // GetResources returns a list only when every atlas was found, so res[i] lines up with
            // set[i]. A null result means fun was queued instead. When everything is present, fun
            // is invoked inside GetResources, before the sprites below are appended.
            List<UIAtlas> res = instance.GetResources<UIAtlas>(names, fun);
            if (null != res)
            {
                for (int i = 0; i < res.Count; ++i)
                {
                    UIExFrameASprite.FASprite spr = new UIExFrameASprite.FASprite();
                    spr.atlas = res[i];
                    spr.spriteName = set[i].sprite;
                    Sprites.Add(spr);
                    // 加入这一级只添加默认显示资图集，便于显示指定sprite
                    if (i == 0)
                    {
                        AddAtlasMap(sprite, spr.atlas.name);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("GetSprite Exception: " + ex.ToString());
        }
    }

    /// <summary>
    /// Registers a one-entry symbol SkillTooltip_&lt;ID&gt; for a skill's icon, e.g. ID 1203 gives
    /// "SkillTooltip_1203". An existing entry is kept, so the first atlas and icon seen for an ID
    /// stay in place.
    /// </summary>
    public void SupplementSpriteMap(FenteDex.Phrase phrase)
    {
        if (null == phrase || null == phrase.GetSkillInfo())
            return;

        string name = string.Format("SkillTooltip_{0}", phrase.GetSkillInfo().ID);
        if (!mSpriteMap.ContainsKey(name))
        {
            List<SpriteSet> lst = new List<SpriteSet>();
            lst.Add(new SpriteSet(phrase.GetSkillInfo().Atlas, phrase.GetSkillInfo().Icon));
            mSpriteMap.Add(name, lst);
        }
    }

    /// <summary>
    /// Shared builder. Its content is whatever the last caller wrote into it, e.g. the path from
    /// GetResourcePath.
    /// </summary>
    public StringBuilder strBuilder
    {
        get
        {
            return mStrBuilder;
        }
    }

    /// <summary>
    /// Created lazily under the manager with an identity local transform. Objects moved here by
    /// AddGray share the manager's lifetime, including its survival across scene loads.
    /// </summary>
    public GameObject grayFolder
    {
        get
        {
            if(null == mGrayFolder)
            {
                mGrayFolder = new GameObject("GrayTexture");
                mGrayFolder.transform.parent = this.transform;
                mGrayFolder.transform.localPosition = Vector3.zero;
                mGrayFolder.transform.localScale = Vector3.one;
                mGrayFolder.transform.localRotation = Quaternion.identity;
            }

            return mGrayFolder;
        }
    }

    /// <summary>
    /// Empties the shared builder before returning it, so anything a caller still needed from
    /// strBuilder is lost. Use it only to start a new string.
    /// </summary>
    public StringBuilder emptyStrBuilder
    {
        get
        {
            mStrBuilder.Remove(0, mStrBuilder.Length);
            return mStrBuilder;
        }
    }

    /// <summary>
    /// Parses the panel config on first use. If the config holder is missing, it returns null
    /// without caching anything, so the next access tries again.
    /// </summary>
    public UIPanelData panelData
    {
        get
        {
            if (null == mPanelData)
            {
                TextFileHolder textHolder = ResourceConfigManager.instance.GetConfig(PkgSetting.PkgUIPanelConfigName);
                if (null == textHolder)
                {
                    return null;
                }
                mPanelData = JsonMapper.ToObject<UIPanelData>(textHolder.bin);
            }

            return mPanelData;
        }

        // Never stores the given value. Assigning anything other than the cached object drops the
        // cache, and the next get parses the config again; assigning the cached object changes
        // nothing.
        set
        {
            if (mPanelData != value)
                mPanelData = null;
        }
    }

    /// <summary>
    /// Lazy loading in the same way as panelData, but from the icon config. For each atlas or font
    /// name, that config gives the prefab to download and its dependency files.
    /// </summary>
    public UIIconData iconData
    {
        get
        {
            if (null == mIconData)
            {
                TextFileHolder textHolder = ResourceConfigManager.instance.GetConfig(PkgSetting.PkgUIIconConfigName);
                if (null == textHolder)
                {
                    return null;
                }
                mIconData = JsonMapper.ToObject<UIIconData>(textHolder.bin);
            }
            return mIconData;
        }
    }

    /// <summary>
    /// Releases every tracked atlas whatever its sprite count, forgets all sprite-to-atlas links,
    /// then has Unity unload unused assets and runs a full GC. The maps are cleared after the loop
    /// because removing from mRemoveAtlasInfoMap inside its own foreach would throw. Unlike in
    /// TryUnloadUIResouceAndGC, sprites keep their atlas references here.
    /// </summary>
    public void ReturnLoginClearAtlas()
    {
        foreach (KeyValuePair<string, RemoveAtlasInfo> pair in mRemoveAtlasInfoMap)
        {
            RemoveAtlasData(pair.Key);
        }

        mRemoveAtlasInfoMap.Clear();
        mUISpriteAtlasNameMap.Clear();

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    // 召唤兽培养界面会使用的默认Atlas
    public void ClearDefaultAtlas()
    {
        // Each call lowers the reference counts of the atlas's dependencies. The atlas child is
        // destroyed only once a count reaches zero.
        RemoveAtlasData("moren_circle");
        RemoveAtlasData("icon_ui");
    }

    /// <summary>
    /// Checks queued batch requests. For each request whose resources all exist as children, it
    /// runs the callback and removes the entry. With all false the loop returns after the first
    /// entry, so only the head of the queue is checked per call, and a request still loading holds
    /// back the ones behind it.
    /// </summary>
    private void UnLoadResource(bool all)
    {
        int i = 0;
        while (i < munLoadResourcesList.Count)
        {
            UnLoadResources resources = munLoadResourcesList[i];
            bool unload = true;
            foreach (string path in resources.resources)
            {
                // A missing child means that resource has not been instantiated yet, so the whole
                // request keeps waiting.
                Transform transform = gameObject.transform.FindChild(path);
                if (null == transform)
                {
                    unload = false;
                    break;
                }
            }

            if (unload)
            {
                if (null != resources.loadedFun)
                {
                    // The callback runs before the entry is removed. If it queues new requests
                    // through GetResources, they are appended at the end of the list.
                    resources.loadedFun.Invoke();
                }
                munLoadResourcesList.RemoveAt(i);
            }
            else
            {
                // i only advances when an entry stays, because RemoveAt shifts the next entry into
                // slot i.
                ++i;
            }

            if (!all)
            {
                return;
            }
        }
    }

    void Update()
    {
        // Polls only on frames whose count is a multiple of 15, about every quarter second at 60
        // fps.
        if (Time.frameCount % 15 != 0)
            return;

        UnLoadResource(false);
    }

    private float mLastTickTime = 0f;
    /// <summary>
    /// Sweeps for atlases whose sprite count fell to zero and stayed there longer than
    /// AtlasRemoveTime seconds. It runs at most once per AtlasRemoveRepeatrate seconds and only
    /// when the UnLoadUI settings exist. For each such atlas, every sprite still mapped to it loses
    /// its atlas reference and its mapping, and the atlas data is released. Example: with
    /// AtlasRemoveTime 30, an atlas whose count hit zero at t = 100 is first removed by a sweep
    /// after t = 130.
    /// </summary>
    public void TryUnloadUIResouceAndGC()
    {
        if (xyjClient.Setting.UnLoadUI != null && Time.realtimeSinceStartup - mLastTickTime > xyjClient.Setting.UnLoadUI.AtlasRemoveRepeatrate)
        {
            mLastTickTime = Time.realtimeSinceStartup;
            List<string> removeList = new List<string>();
            List<UISprite> tems = new List<UISprite>();
            foreach (KeyValuePair<string, RemoveAtlasInfo> pair in mRemoveAtlasInfoMap)
            {
                if (null != pair.Value && pair.Value.count == 0 && Time.realtimeSinceStartup - pair.Value.time > xyjClient.Setting.UnLoadUI.AtlasRemoveTime)
                {
                    tems.Clear();
                    foreach (KeyValuePair<UISprite, string> tem in mUISpriteAtlasNameMap)
                    {
                        if (tem.Value == pair.Key && tem.Key != null)
                        {
                            tem.Key.atlas = null;
                            tems.Add(tem.Key);
                        }
                    }

                    // The sprites are collected in tems and removed afterwards, because removing
                    // from mUISpriteAtlasNameMap inside its own foreach would throw.
                    for (int i = 0, count = tems.Count; i < count; ++i)
                    {
                        mUISpriteAtlasNameMap.Remove(tems[i]);
                    }

                    removeList.Add(pair.Key);
                    RemoveAtlasData(pair.Key);
                }
            }

            // Entries leave mRemoveAtlasInfoMap only after the outer foreach has finished, for the
            // same reason.
            for (int i = 0, count = removeList.Count; i < count; ++i)
            {
                mRemoveAtlasInfoMap.Remove(removeList[i]);
            }

            // Independent of the atlas sweep. The weights added by AddNeedUnLoadResouce trigger a
            // full unload and GC once they exceed UnLoadResouceThreshod, and the total then
            // restarts at zero.
            if (mNeedUnloadResouce > xyjClient.Setting.UnLoadUI.UnLoadResouceThreshod)
            {
                mNeedUnloadResouce = 0;

                Resources.UnloadUnusedAssets();
                GC.Collect();
            }
        }
    }

    /// <summary>
    /// Window names for which DownLoadWindow shows the loading window while the download runs.
    /// Names must match exactly, including case.
    /// </summary>
    void SetUsingLoadingPanelWindow()
    {
        mUsingLoadingPanelWindows.Add("PEQ_Equip");
        mUsingLoadingPanelWindows.Add("PSl_Sell");
        mUsingLoadingPanelWindows.Add("PMW_MagicWeapon");
        mUsingLoadingPanelWindows.Add("PAT_attribute");
        mUsingLoadingPanelWindows.Add("PSi_Skill");
        mUsingLoadingPanelWindows.Add("PEP_EquipPolish");
        mUsingLoadingPanelWindows.Add("PCo_Compose");
        mUsingLoadingPanelWindows.Add("PDS_DungeonSelect");
        mUsingLoadingPanelWindows.Add("PDT_Dailytasks");
        mUsingLoadingPanelWindows.Add("PNS_NPCShop");
        mUsingLoadingPanelWindows.Add("PES_EquipStrengthen");
        mUsingLoadingPanelWindows.Add("PEB_EquipBaptize");
        mUsingLoadingPanelWindows.Add("PEA_EquipAppraisal");
        mUsingLoadingPanelWindows.Add("PEI_EquipInherit");
        mUsingLoadingPanelWindows.Add("PES_EquipSplit");
        mUsingLoadingPanelWindows.Add("PEC_EquipCompose");
        mUsingLoadingPanelWindows.Add("PGe_GemSelf");
    }

    /// <summary>
    /// Hooked into PanelResources in Awake. It assigns whatever texture mLoadedResources.GetTexture
    /// returns for the material's name; a null material is ignored.
    /// </summary>
    public void RefurbishMat(Material mat)
    {
        if (null == mat)
        {
            return;
        }

        Texture tex = GetTexture(mat.name);
        mat.mainTexture = tex;
    }

    public Texture GetTexture(string name)
    {
        return mLoadedResources.GetTexture(name);
    }
	
    public AudioClip GetAudioClip(string name)
    {
        return mLoadedResources.GetAudioClip(name);
    }

    /// <summary>
    /// Diagnostic only. It logs how many distinct materials the active widgets under the object,
    /// the object itself included, use, followed by each material's name.
    /// </summary>
    public void GetAllMat(GameObject gObj)
    {
        UIWidget[] widgets = gObj.GetComponentsInChildren<UIWidget>();
        List<Material> materials = new List<Material>();
        foreach(UIWidget widget in widgets)
        {
            if(null == widget.material)
            {
                continue;
            }

            if (!materials.Contains(widget.material))
            {
                materials.Add(widget.material);
            }
        }
        Debug.Log(gObj.name + " : materials Count = " + materials.Count);

        foreach(Material mat in materials)
        {
            Debug.Log("mat = " + mat.name);
        }
    }

    public void AddGray(GameObject go)
    {
        if(null == go)
        {
            return;
        }

        // Setting parent keeps the object's world position and rotation, not its local ones.
        go.transform.parent = grayFolder.transform;
    }

    /// <summary>
    /// Counterpart of DownLoadWindow. It lowers the reference count of each of the window's
    /// dependencies. Once a count reaches zero, it drops the record, notes the path in
    /// mUnloadedResources and has ExUIAtlasManager remove the texture. A path already in
    /// mUnloadedResources does not trigger RemoveAtTexture a second time.
    /// </summary>
    public void RemoveLoadWindow(string name)
    {
        if (null == panelData)
        {
            return;
        }

        UIResourceData uiResData = panelData.GetData(name);
        if (null == uiResData)
        {
            return;
        }

        for (int i = 0; i < uiResData.mDependence.Count; ++i)
        {
            ResourceData resourceData = uiResData.mDependence[i];
            if (resourceData == null)
            {
                continue;
            }

            ResourceInfo info = mLoadedResources.CutRefCount(resourceData.mPath);
            if (null != info && info.mRefCount <= 0)
            {
                mLoadedResources.Remove(info);
                if (!mUnloadedResources.Contains(resourceData.mPath))
                {
                    mUnloadedResources.Add(resourceData.mPath);
                    ExUIAtlasManager.instance.RemoveAtTexture(info.mTexture);
                }
            }
        }
    }

    /// <summary>
    /// Releases one atlas named in the icon config; nothing changes if the config or the entry is
    /// missing. For each dependency whose reference count drops to zero, the atlas and its gray
    /// copy lose their material texture and material, their child objects are destroyed and the
    /// dependency record is removed. Unity defers Destroy to the end of the frame, so the child can
    /// still be found by name until then.
    /// </summary>
    private void RemoveAtlasData(string name)
    {
        if (null == iconData)
        {
            return;
        }

        UIResourceData uiResData = iconData.GetData(name);
        if (null == uiResData)
        {
            return;
        }

        for (int i = 0; i < uiResData.mDependence.Count; ++i)
        {
            ResourceData resourceData = uiResData.mDependence[i];
            if (resourceData == null)
            {
                continue;
            }

            ResourceInfo info = mLoadedResources.CutRefCount(resourceData.mPath);
            if (null != info && info.mRefCount <= 0)
            {
                UIAtlas atlas = ObjectCommon.GetChildComponent<UIAtlas>(gameObject, name);
                if (null != atlas)
                {
                    if (null != atlas.spriteMaterial)
                    {
                        atlas.spriteMaterial.mainTexture = null;
                    }
                    atlas.spriteMaterial = null;
                }

                Destroy(ObjectCommon.GetChild(gameObject, name, true));

                atlas = ObjectCommon.GetChildComponent<UIAtlas>(gameObject, name + GrayName);
                if (null != atlas)
                {
                    if (null != atlas.spriteMaterial)
                    {
                        atlas.spriteMaterial.mainTexture = null;
                    }
                    atlas.spriteMaterial = null;
                }

                Destroy(ObjectCommon.GetChild(gameObject, name + GrayName, true));
                mLoadedResources.Remove(info);
            }
        }
    }

    /// <summary>
    /// Only checks the panel config; it says nothing about whether the window is loaded. panelData
    /// must be available, since it is dereferenced without a null check.
    /// </summary>
    public bool ExistPanel(string name)
    {
        UIResourceData uiResData = panelData.GetData(name);
        if (null == uiResData)
        {
            return false;
        }

        return true;
    }
	
    /// <summary>
    /// Starts downloading a window's prefab together with the dependency files not yet in
    /// mLoadedResources; dependencies already loaded just gain a reference. The window name travels
    /// in depParams[0], either to DownloadWindowEnd, which creates the window, or, when existWindow
    /// is true, to RefurbishWindowEnd, which refreshes it. Returns null when the panel config or
    /// the window entry is missing; otherwise fun is added to the request's completion handler.
    /// </summary>
    public AssetCollectDepEx DownLoadWindow(string name, AssetCollectDepEx.AssetCollectDepComplete fun, bool existWindow = false)
    {
        if (null == panelData)
        {
            return null;
        }

        UIResourceData uiResData = panelData.GetData(name);
        if (null == uiResData)
        {
            return null;
        }

        Dictionary<string, int> dependencies = new Dictionary<string, int>();
        foreach (ResourceData resData in uiResData.mDependence)
        {
            // A single match empties the entire released list, not just this path.
            if (mUnloadedResources.Contains(resData.mPath))
            {
                mUnloadedResources.Clear();
            }

            if (!mLoadedResources.Contains(resData.mPath))
            {
                // Indexer assignment means a path listed twice while still missing is requested
                // only once.
                dependencies[resData.mPath] = resData.mSize;
            }
            else
            {
                mLoadedResources.AddRefCount(resData.mPath);
            }
        }

        AssetCollectDepEx assetDep;

        if (!existWindow)
        {
            assetDep = AssetManager.instance.GetCollectDepAsset(uiResData.mPanelData.mPath, uiResData.mPanelData.mSize, dependencies, DownloadWindowEnd, false, AssetPRI.DownloadPRI_Superlative);
        }
        else
        {
            assetDep = AssetManager.instance.GetCollectDepAsset(uiResData.mPanelData.mPath, uiResData.mPanelData.mSize, dependencies, RefurbishWindowEnd, false, AssetPRI.DownloadPRI_Superlative);
        }
		
        // depParams is reset so that index 0 holds exactly this window's name, which both end
        // handlers read back.
        assetDep.depParams.Clear();
        assetDep.depParams.Add(name);
        assetDep.CreateEnd();

        if (mUsingLoadingPanelWindows.Contains(name))
        {
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Loading, true);
        }

        AssetEx[] depAssets = assetDep.GetDeps();
        if (null == depAssets)
        {
            assetDep.mLoadedCompleteHandler += fun;
            return assetDep;
        }

        assetDep.mLoadedCompleteHandler += fun;
        return assetDep;
    }

    /// <summary>
    /// Writes "Data/GUI/&lt;mPath&gt;" into the shared builder, e.g. mPath "Icon/icon_ui" gives
    /// "Data/GUI/Icon/icon_ui". The caller reads the result from strBuilder. A null resourceData
    /// leaves the builder untouched.
    /// </summary>
    protected void GetResourcePath(ResourceData resourceData)
    {
        if(null == resourceData)
        {
            return;
        }

        emptyStrBuilder.AppendFormat("{0}/{1}/{2}", "Data", "GUI", resourceData.mPath);
    }

    /// <summary>
    /// Completion handler for a window that already exists. It hides the loading panel, registers
    /// newly loaded dependency files and asks GameUIManager to refresh the window named in
    /// depParams[0]. On error or a null assetDep it returns without refreshing. Unlike
    /// DownloadWindowEnd, it calls LoadAll for every dependency, including files already
    /// registered.
    /// </summary>
    protected void RefurbishWindowEnd(AssetCollectDepEx assetDep)
    {
        if(GameUIManager.instance.IsPanelVisible("PLd_Loading"))
        {
            GameUIManager.instance.ShowWindow("PLd_Loading", false, null);
        }

        if (null == assetDep || true == assetDep._error)
        {
            return;
        }

        AssetEx[] depAssets = assetDep.GetDeps();
        string name = assetDep.depParams[0] as string;
        if (null == depAssets)
        {
            GameUIManager.instance.RefurbishWindow(name);
            return;
        }

        for (int i = 0; i < depAssets.Length; i++)
        {
            AssetEx asset = depAssets[i];
            if(null == asset)
            {
                continue;
            }

            UnityEngine.Object[] objs = asset.LoadAll();
            if (null == objs)
            {
                continue;
            }

            //将已加载的纹理资源放入map中
            if (!mLoadedResources.Contains(asset.url))
            {
                if (objs.Length > 0)
                {
                    // Only the first loaded object is recorded: a Texture goes into mTexture,
                    // otherwise an AudioClip into mAudioClip. Any other type leaves an info with
                    // neither.
                    ResourceInfo info = mLoadedResources.AddResourceInfo(asset.url, objs[0].name);
                    Texture tex = objs[0] as Texture;
                    if (null != tex)
                    {
                        info.mTexture = tex;
                    }
                    else
                    {
                        AudioClip clip = objs[0] as AudioClip;
                        if (null != clip)
                        {
                            info.mAudioClip = clip;
                        }
                    }
                }
            }
            else
            {
                // Covers a file that another download registered while this one was running; it
                // gains one reference, which RemoveLoadWindow later gives back.
                mLoadedResources.AddRefCount(asset.url);
            }
        }

        GameUIManager.instance.RefurbishWindow(name);
    }

    //窗口资源加载完毕
    protected void DownloadWindowEnd(AssetCollectDepEx assetDep)
    {
        if (GameUIManager.instance.IsPanelVisible("PLd_Loading"))
        {
            GameUIManager.instance.ShowWindow("PLd_Loading", false, null);
        }

        if (null == assetDep || true == assetDep._error)
        {
            if (null != assetDep)
            {
                GameUIManager.instance.InstantiateWindow(null, assetDep.depParams[0] as string);
            }
            return;
        }

        AssetEx[] depAssets = assetDep.GetDeps();
        string name = assetDep.depParams[0] as string;
        if(null == depAssets)
        {
            GameUIManager.instance.InstantiateWindow(assetDep.GetAsset(), name);
            return;
        }

        for (int i = 0; i < depAssets.Length; i++)
        {
            AssetEx asset = depAssets[i];
            if(null == asset)
            {
                continue;
            }

            //到这里依赖资源已经全下载下来
            if (!mLoadedResources.Contains(asset.url))
            {
                // LoadAll runs only for files not yet registered; already known paths skip loading
                // and only gain a reference.
                UnityEngine.Object[] objs = asset.LoadAll();
                if(null == objs)
                {
                    continue;
                }

                if (objs.Length > 0)
                {
                    ResourceInfo info = mLoadedResources.AddResourceInfo(asset.url, objs[0].name);
                    Texture tex = objs[0] as Texture;
                    if (null != tex)
                    {
                        info.mTexture = tex;
                    }
                    else
                    {
                        AudioClip clip = objs[0] as AudioClip;
                        if (null != clip)
                        {
                            info.mAudioClip = clip;
                        }
                    }
                }
            }
            else
            {
                mLoadedResources.AddRefCount(asset.url);
            }
        }
        
        GameUIManager.instance.InstantiateWindow(assetDep.GetAsset(), name);
    }

#region overload DownloadWindowEnd
    /// <summary>
    /// Variant for a batch download. Only the first collected download is used, and the window is
    /// instantiated with a null name. An empty batch returns without instantiating anything, and no
    /// error flag is checked.
    /// </summary>
    protected void DownloadWindowEnd(BatchAssetEx batch)
    {
        if(batch.collectDepAssets.Count < 1)
            return;

        AssetCollectDepEx assetDep = batch.collectDepAssets[0];
        AssetEx[] depAssets = assetDep.GetDeps();
        if(null == depAssets)
        {
            GameUIManager.instance.InstantiateWindow(assetDep.GetAsset(), null);
            return;
        }

        for (int i = 0; i < depAssets.Length; i++)
        {
            AssetEx asset = depAssets[i];
            if(null == asset)
            {
                continue;
            }

            //到这里依赖资源已经全下载下来
            UnityEngine.Object[] objs = asset.LoadAll();
            if (null == objs)
            {
                continue;
            }

            //将已加载的纹理资源放入map中
            if (!mLoadedResources.Contains(asset.url))
            {
                if (objs.Length > 0)
                {
                    ResourceInfo info = mLoadedResources.AddResourceInfo(asset.url, objs[0].name);
                    Texture tex = objs[0] as Texture;
                    if (null != tex)
                    {
                        info.mTexture = tex;
                    }
                    else
                    {
                        AudioClip clip = objs[0] as AudioClip;
                        if (null != clip)
                        {
                            info.mAudioClip = clip;
                        }
                    }
                }
            }
            else
            {
                mLoadedResources.AddRefCount(asset.url);
            }
        }
        
        GameUIManager.instance.InstantiateWindow(assetDep.GetAsset(), null);
    }

#endregion
    
#region GetResource
    /// <summary>
    /// Returns the component of the argument's runtime type from an existing child, or null; it
    /// never starts a download. compoment must be non-null whenever the child exists, because its
    /// type is read.
    /// </summary>
    public T GetResource<T>(string name, T compoment, AssetCollectDepEx.AssetCollectDepComplete fun) where T : class
    {
        GameObject instObj = ObjectCommon.GetChild(gameObject, name, true);
        if (null != instObj)
        {
            return instObj.GetComponent(compoment.GetType()) as T;
        }
        return null;
    }

    /// <summary>
    /// Returns the T component of the child with this name if it is loaded. Otherwise it returns
    /// null and starts a download through ResourceInstantiate, with fun added to its completion.
    /// Each such call starts its own request. If a child exists but lacks T, the download still
    /// starts, and ResourceInstantiateComplete then returns early at its existing-child check.
    /// </summary>
    public T GetResource<T>(string name, AssetCollectDepEx.AssetCollectDepComplete fun) where T : class
    {
        GameObject instObj = ObjectCommon.GetChild(gameObject, name, true);
        T comp = null;
        if (null != instObj)
        {
            comp = instObj.GetComponent(typeof(T)) as T;
            if(null != comp)
            {
                return comp;
            }
        }

        if(null == instObj || null == comp)
        {
            ResourceInstantiate(name, fun);
        }
        return null;
    }

    /// <summary>
    /// Like GetResource, but a found atlas is also linked to sprite for reference counting. While
    /// the atlas is still downloading, no link is made; a later call that finds it makes the link.
    /// </summary>
    public UIAtlas GetAtlasResource(string name, UISprite sprite, AssetCollectDepEx.AssetCollectDepComplete fun)
    {
        UIAtlas atlas = GetResource<UIAtlas>(name, fun);
        if (null != atlas)
        {
            AddAtlasMap(sprite, name);
        }
        return atlas;
    }

    public UIAtlas GetAtlasResource(string name, UISprite sprite, List<object> paramList, AssetCollectDepEx.AssetCollectDepComplete fun)
    {
        UIAtlas atlas = GetResource<UIAtlas>(name, paramList, fun);
        if (null != atlas)
        {
            AddAtlasMap(sprite, name);
        }
        return atlas;
    }

    /// <summary>
    /// Keeps one count per sprite for the atlas it currently uses. A new sprite adds 1 to its
    /// atlas. A known sprite that switches atlases moves its count, and its time is stamped for the
    /// idle sweep when the old atlas drops to 0. A known sprite reporting the same atlas changes
    /// nothing. Example: sprite A on "icon_ui" (count 1) switching to "skill" leaves icon_ui at 0
    /// with a timestamp and skill at 1.
    /// </summary>
    private void AddAtlasMap(UISprite sprite, string name)
    {
        if (null != sprite)
        {
            if (!mUISpriteAtlasNameMap.ContainsKey(sprite))
            {
                if (mRemoveAtlasInfoMap.ContainsKey(name))
                {
                    mRemoveAtlasInfoMap[name].count = mRemoveAtlasInfoMap[name].count + 1;
                }
                else
                {
                    RemoveAtlasInfo info = new RemoveAtlasInfo();
                    mRemoveAtlasInfoMap.Add(name, info);
                    mRemoveAtlasInfoMap[name].count = 1;
                }
            }
            else
            {
                // 强制切换，可能会导致引用计数不正确，添加到移除最大时间队列
                if(mUISpriteAtlasNameMap.ContainsKey(sprite) && mUISpriteAtlasNameMap[sprite] != name)
                {
                    string lastName = mUISpriteAtlasNameMap[sprite];
                    // The count >= 1 check keeps the old atlas from going negative when it was
                    // already released.
                    if(mRemoveAtlasInfoMap.ContainsKey(lastName) && mRemoveAtlasInfoMap[lastName].count >= 1)
                    {
                        mRemoveAtlasInfoMap[lastName].count -= 1;
                        if (mRemoveAtlasInfoMap[lastName].count == 0)
                        {
                            mRemoveAtlasInfoMap[lastName].time = Time.realtimeSinceStartup;
                        }
                    }

                    if (mRemoveAtlasInfoMap.ContainsKey(name))
                    {
                        mRemoveAtlasInfoMap[name].count = mRemoveAtlasInfoMap[name].count + 1;
                    }
                    else
                    {
                        RemoveAtlasInfo info = new RemoveAtlasInfo();
                        mRemoveAtlasInfoMap.Add(name, info);
                        mRemoveAtlasInfoMap[name].count = 1;
                    }
                }
            }

            // Written last on every path, so after the call the sprite always maps to name.
            mUISpriteAtlasNameMap[sprite] = name;
        }
    }

    /// <summary>
    /// Called when a sprite gives up its atlas. It subtracts from the atlas the sprite is mapped
    /// to, stamps the time when that count reaches zero and forgets the sprite. Null or unknown
    /// sprites are ignored.
    /// </summary>
    public void ReduceAtlasCount(UISprite sprite, string name)
    {
        if (null != sprite && mUISpriteAtlasNameMap.ContainsKey(sprite))
        {
            string sName = mUISpriteAtlasNameMap[sprite];
            if (mRemoveAtlasInfoMap.ContainsKey(sName) && mRemoveAtlasInfoMap[sName].count >= 1)
            {
                mRemoveAtlasInfoMap[sName].count -= 1;
                if (mRemoveAtlasInfoMap[sName].count == 0)
                {
                    mRemoveAtlasInfoMap[sName].time = Time.realtimeSinceStartup;
                }
            }
            // Clearing the atlas stops the sprite drawing from it. A later GetAtlasResource call
            // counts the sprite again as a new one.
            sprite.atlas = null;
            mUISpriteAtlasNameMap.Remove(sprite);
        }
    }

    /// <summary>
    /// Returns the gray copy of an atlas and creates it only once. The atlas is cloned under the
    /// manager with the "_Gray" name and gets its own material copy using the gray shader, so the
    /// original atlas keeps rendering in color. A name that already contains "_Gray" is kept, so a
    /// gray atlas passed in is looked up under its own name. The copy is not reference-counted;
    /// RemoveAtlasData destroys it together with the original.
    /// </summary>
    public UIAtlas GetGrayAtlas(UIAtlas atlas)
    {
        if(null == atlas)
        {
            return null;
        }

        string name = atlas.name;
        if (!name.Contains(GrayName))
        {
            name = atlas.name + GrayName;
        }

        GameObject obj = ObjectCommon.GetChild(gameObject, name, true);
        if(null != obj)
        {
            return obj.GetComponent<UIAtlas>();
        }

        // Instantiating a component clones its whole GameObject. The clone starts at the scene
        // root and is then moved under the manager.
        UIAtlas grayObj = Instantiate(atlas) as UIAtlas;
        grayObj.name = name;
        grayObj.transform.parent = this.gameObject.transform;
        grayObj.transform.localPosition = Vector3.zero;
        grayObj.transform.localScale = Vector3.one;
        grayObj.transform.localRotation = Quaternion.identity;
        if (null != grayObj)
        {
            Material atlasMaterial = Instantiate(grayObj.spriteMaterial)as Material;
            // Shader.Find returns null when this shader is not included in the build.
            atlasMaterial.shader = Shader.Find("Unlit/Transparent Colored(Gray)");
            grayObj.spriteMaterial = atlasMaterial;
            return grayObj;
        }

        return null;
    }

    /// <summary>
    /// All-or-nothing batch lookup. Each missing name starts its download through GetResource, and
    /// if any name is missing the method returns null and queues names with fun for UnLoadResource.
    /// When every name is present, fun runs at once and the full list is returned in the order of
    /// names. An empty names list counts as fully loaded.
    /// </summary>
    public List<T> GetResources<T>(List<string> names, ExUIRichLabel.VoidDelegate fun) where T : class
    {
        List<T> lstRes = new List<T>();
        bool resLoaded = true;
        foreach (string name in names )
        {
            T res = GetResource<T>(name, null);
            if (null != res)
            {
                lstRes.Add(res);
            }
            else
            {
                resLoaded = false;
            }
        }

        if(resLoaded)
        {
            if (null != fun)
            {
                fun.Invoke();
            }
            return lstRes;
        }

        UnLoadResources unLoad = new UnLoadResources();
        // The caller's list is stored by reference, so changing it afterwards changes what the
        // queue waits for.
        unLoad.resources = names;
        unLoad.loadedFun = fun;
        munLoadResourcesList.Add(unLoad);

        return null;
    }

    /// <summary>
    /// Requests an atlas or font prefab listed in the icon config at high priority, together with
    /// the dependency files not yet in mLoadedResources. Dependencies already loaded are neither
    /// requested nor given a reference here. Returns null when the config or the entry is missing,
    /// in which case fun is never attached.
    /// </summary>
    private AssetCollectDepEx ResourceInstantiate(string name, AssetCollectDepEx.AssetCollectDepComplete fun)
    {
        if (null == iconData)
        {
            return null;
        }

        UIResourceData uiResData = iconData.GetData(name);
        if (null == uiResData)
        {
            return null;
        }

        Dictionary<string, int> dependencies = new Dictionary<string, int>();
        for (int i = 0; i < uiResData.mDependence.Count; ++i)
        {
            ResourceData resData = uiResData.mDependence[i];
            if (!mLoadedResources.Contains(resData.mPath))
            {
                dependencies[resData.mPath] = resData.mSize;
            }
        }

        AssetCollectDepEx assetDep = AssetManager.instance.GetCollectDepAsset(uiResData.mPanelData.mPath, uiResData.mPanelData.mSize,
            dependencies, ResourceInstantiateComplete, false, AssetPRI.DownloadPRI_High);
        assetDep.mLoadedCompleteHandler += fun;
        assetDep.CreateEnd();

        return assetDep;
    }

    /// <summary>
    /// Finishes an atlas or font download. It registers newly loaded dependency textures,
    /// instantiates the prefab and parents it under the manager, where GetResource and
    /// UnLoadResource find it by name. If a child with the asset's name already exists, it returns
    /// at once, before registering anything.
    /// </summary>
    private void ResourceInstantiateComplete(AssetCollectDepEx assetDep)
    {
        // 解决在下载的过程中，由于其他操作导致已下载Atlas被实例化多次的问题
        GameObject instObj = ObjectCommon.GetChild(gameObject, assetDep.GetAsset()._name, true);
        if (null != instObj)
        {
            return;
        }

        AssetEx[] depAssets = assetDep.GetDeps();
        if (null != depAssets)
        {
            for (int i = 0; i < depAssets.Length; i++)
            {
                AssetEx asset = depAssets[i];
                if(null == asset)
                {
                    continue;
                }

                //到这里依赖资源已经全下载下来，只考虑以Texture形式
                UnityEngine.Object[] objs = asset.LoadAll();
                if (null == objs)
                {
                    continue;
                }

                //将已加载的纹理资源放入map中
                if (!mLoadedResources.Contains(asset.url))
                {
                    if (objs.Length > 0)
                    {
                        // Dependencies whose first object is not a Texture are loaded but not
                        // recorded here.
                        Texture tex = objs[0] as Texture;
                        if(null != tex)
                        {
                            ResourceInfo info = mLoadedResources.AddResourceInfo(asset.url, tex.name);
                            info.mTexture = tex;
                        }
                    }
                }
                else
                {
                    mLoadedResources.AddRefCount(asset.url);
                }
            }
        }

        instObj = assetDep.GetAsset().Instantiate() as GameObject;
        if(null == instObj)
        {
            return;
        }

        // The prefab's local position, scale and rotation are saved and restored because assigning
        // parent keeps the world transform instead. That would shift the object under a manager
        // not at the origin; the getter places it at y = -1000.
        Transform transform = instObj.transform;
        Vector3 position = transform.localPosition;
        Vector3 scale = transform.localScale;
        Quaternion quat = transform.localRotation;
        transform.parent = this.gameObject.transform;
        transform.localPosition = position;
        transform.localScale = scale;
        transform.localRotation = quat;
        UIAtlas atlas = instObj.GetComponent<UIAtlas>();
        if(null != atlas)
        {
            atlas.spriteMaterial = atlas.spriteMaterial;
            if (null != atlas.spriteMaterial)
            {
                atlas.spriteMaterial.mainTexture = atlas.spriteMaterial.mainTexture;
            }
        }
        else
        {
            UIFont font = instObj.GetComponent<UIFont>();
            if(null != font)
            {
                font.material = font.material;
                if (null != font.material)
                {
                    font.material.mainTexture = font.material.mainTexture;
                }
            }
        }
    }

    /// <summary>
    /// Single-asset variant without dependency handling. It instantiates the asset under the
    /// manager unless a child with its name exists, keeping the asset's local transform.
    /// </summary>
    private void ResourceInstantiateComplete(AssetEx asset)
    {
        GameObject instObj = ObjectCommon.GetChild(gameObject, asset._name, true);
        if (null != instObj)
        {
            return;
        }

        instObj = asset.Instantiate() as GameObject;
        if(null == instObj)
        {
            return;
        }

        Transform transform = instObj.transform;
        Vector3 position = transform.localPosition;
        Vector3 scale = transform.localScale;
        Quaternion quat = transform.localRotation;
        transform.parent = this.gameObject.transform;
        transform.localPosition = position;
        transform.localScale = scale;
        transform.localRotation = quat;
    }

    /// <summary>
    /// Builds &lt;BasePath&gt;Data/GUI/Icon/&lt;name&gt;.asset; e.g. name "icon_ui" gives BasePath
    /// followed by "Data/GUI/Icon/icon_ui.asset". No separator is inserted after BasePath.
    /// </summary>
    private string GetAssetPath(string name)
    {
        return string.Format("{0}{1}{2}{3}{4}{5}{6}", StreamingLoader.Instance().BasePath().ToString(),
                "Data".ToString(), 
                "/".ToString(), 
                "GUI/Icon".ToString(), 
                "/".ToString(), 
                name.ToString(), 
                ".asset".ToString());
    }

    /// <summary>
    /// Same as the two-argument GetResource, but when a download starts, its depParams are replaced
    /// by paramList, which the completion handlers then see. CreateEnd has already run on that
    /// request when the swap happens.
    /// </summary>
    public T GetResource<T>(string name, List<object> paramList, AssetCollectDepEx.AssetCollectDepComplete fun) where T : class
    {
        GameObject instObj = ObjectCommon.GetChild(gameObject, name, true);
        T comp = null;
        if (null != instObj)
        {
            comp = instObj.GetComponent(typeof(T)) as T;
            if (null != comp)
            {
                return comp;
            }
        }

        if (null == instObj || null == comp)
        {
            AssetCollectDepEx assetDep = ResourceInstantiate(name, fun);
            if (null != assetDep)
                assetDep.depParams = paramList;
        }
        return null;
    }
#endregion
}
