/*
 * Loads the client's configuration from asset packages and from Unity Resources, and hands each
 * piece to the manager that parses it. LoadPkgConfig and GetFileHolder are the shared entry
 * points: they look a package up by url in AssetManager, pull a FileHolder out of it by alias, and
 * read named files as bytes. The sheet, database, message and language loaders build on these.
 * Some results are kept in static fields for a later step: LoadDbAndNetInfo stores mDBString and
 * mMsgString, which InitDbAndMsg and LoadDB later consume, and Clear drops them.
 * SpawnComponentManager keeps per-type pools of Unity components so that objects can be rented and
 * returned instead of created each time.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using T3Sheets;
using GalsaTix;

public class ScriptsLoader
{
    /// <summary>
    /// 以下数组内的文件将会在加载完此包后立马释放
    /// </summary>
    private static string[] mConfsReleaseAfterLoaded = 
    {
	    "sheetid",			// 这个应该在弹出登录框之后释放
	    "visual_slot",      //角色编辑器配置,加在了box2d.alignment.blue里
    };

    /// <summary>
    /// Holders of the three sheet packages, set by LoadSheet and read by the private Load*Sheet
    /// methods that it calls right after.
    /// </summary>
    static FileHolder mBrickStream = null;
    static FileHolder mItemStream = null;
	static FileHolder mOtherStream = null;
    //DB服务器数据
    public static byte[] mDBString=null;
    public static byte[] mMsgString = null;
    public static string mDBXmlString = null;
    public static string mMsgXmlString = null;

	/// <summary>
	/// Set once initialization has run. Clear does not reset these, so after Clear a second LoadDB
	/// call still returns at once.
	/// </summary>
	public static bool mInitMsgDone = false;
    public static bool mInitDBDone = false;

    public static string SingleBrickURL = null;
    protected static System.Text.StringBuilder mBufferText = new System.Text.StringBuilder(64);
    public static List<string> mOtherSheetList = null;
    public static List<string> mItemSheetList = null;
    public static List<string> mBrickSheetList = null;

    /// <summary>
    /// 清除已经不用的资源
    /// </summary>
	public static void Clear()
	{
		mBrickStream = null;
		mItemStream = null;
		mOtherStream = null;
        mDBXmlString = null;
        mMsgXmlString = null;
		mDBString = null;
		mMsgString = null;
        mOtherSheetList = null;
        mItemSheetList = null;
        mBrickSheetList = null;
	}
    /// <summary>
    /// 取得一个包
    /// </summary>
    /// <param name="pkg">包名</param>
    /// <param name="aliasAsset">包内文件名</param>
    /// <returns></returns>
    public static FileHolder GetFileHolder(string pkg, string aliasAsset)
    {
        AssetEx asset = AssetManager.instance.GetAsset(pkg, null);

        if (asset == null)  //因为前面是异步 所以可能为空 Load()会返回一个空对象
        {
            Debug.Log("Get Pkg " + pkg + " faild");

            return null;
        }

        FileHolder fileHolder = asset.Load(aliasAsset) as FileHolder;
        if (fileHolder == null)
        {
            Debug.LogWarning("Get" + pkg + "FileHolder Failure!");
        }

        return fileHolder;   
    }
    /// <summary>
    /// 从包中读取一个文件的内容
    /// </summary>
    /// <param name="pkg">包名(url)</param>
    /// <param name="aliasAsset">包内文件名（类似于DIR PATH这样的线路）</param>
    /// <param name="file">文件名</param>
    /// <returns></returns>
    public static byte[] LoadPkgConfig(string pkg, string aliasAsset, string file,bool removePkg=false)
    {
        AssetEx asset = AssetManager.instance.GetAsset(pkg, null);
        
        if (asset == null)  //因为前面是异步 所以可能为空 Load()会返回一个空对象
        {
            Debug.Log("Get Pkg " + pkg + " faild");

            return null;
        }

        FileHolder fileHolder = asset.Load(aliasAsset) as FileHolder;
        
        for (int i = 0; mConfsReleaseAfterLoaded != null && i < mConfsReleaseAfterLoaded.Length; ++i)
        {
            if (file == mConfsReleaseAfterLoaded[i])
            {
                break;
            }   
        }
        if (fileHolder != null)
        {
            byte[] ret = fileHolder.GetFileBinByName(file);
            if (ret != null)
            {
                if (removePkg)
				{
					asset.refCount = 0; //更新完包立马干掉
                }

                return ret;
            }
            else
            {
                Debug.Log("Error: when load pkg file " + file);
            }
        }
        else
        {
            Debug.Log("load aliasAsset " + aliasAsset + " from pkg " + pkg + " faild");
        }

		return null;
    }
    /// <summary>
    /// Picks the loader by sheetType. "sbrick" reads the single file "NecBricks" from the holder
    /// aliased "NecBricks". "sitem" and "other" use the sheetType itself as the alias, record the
    /// holder's alias list, and load one sheet per alias. Any other value, or a missing holder,
    /// logs an error and loads nothing.
    /// </summary>
    public static void LoadSheet( string url, string sheetType)
    {
        if (sheetType == "sbrick")
        {
            mBrickStream = GetFileHolder(url, "NecBricks");
            if (mBrickStream == null)
            {
                Debug.LogError("NULL OF :" + sheetType);
                return;
            }
            LoadBrickSheet(); 
        }
        else if (sheetType == "sitem")
        {
            mItemStream = GetFileHolder(url,  sheetType);
            
            if (mItemStream == null)
            {
                Debug.LogError("NULL OF :"+sheetType);
                return;
            }
            mItemSheetList = mItemStream.GetAlias();
            LoadItemSheet();
        }
		else if(sheetType == "other")
		{
			mOtherStream = GetFileHolder(url, sheetType);
			
			if(mOtherStream == null)
			{
				Debug.LogError("NULL OF :"+sheetType);
				return;
			}
            mOtherSheetList = mOtherStream.GetAlias();
			LoadOtherSheet();
		}
        else
        {
            Debug.LogError("Wrong Arg Of LoadSheet() :" + sheetType);
            return;
        }
    }
    /// <summary>
    /// An alias counts as a known sheet type only when its string key is in all three SheetManager
    /// maps. Missing from any one of them returns false.
    /// </summary>
    private static bool isInSheetManagerTypeList(string stringType)
    {
        if (!SheetManager.GetInstance().StringTypeToMap.ContainsKey(stringType))
        {
            return false;
        }
        if (!SheetManager.GetInstance().StringTypeToRealType.ContainsKey(stringType))
        {
            return false;
        }
        if (!SheetManager.GetInstance().StringTypeToSheetType.ContainsKey(stringType))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the one "NecBricks" file and registers it under the type name "sbrick". A null read is
    /// logged and then still passed to LoadSheets.
    /// </summary>
    private static void LoadBrickSheet()
    {
        byte []ret = mBrickStream.GetFileBinByName("NecBricks");
        
        if (ret == null)
        {
            Debug.LogError("NULL OF Item Sheet:NecBricks");
        }
        SheetManager.GetInstance().LoadSheets(ret, "sbrick");
    }
    
    /// <summary>
    /// Walks every alias in the item package in order. Each alias is the sheet's type name and is
    /// also used as the file name inside the holder.
    /// </summary>
    private static void LoadItemSheet()
    {
       var count =  (mItemSheetList.Count);
        for(int x =0;  x<count;x++)
        {
            if (!isInSheetManagerTypeList(mItemSheetList[x]))//基于兼容性和扩展性考虑,对于客户端没有配置过的字符串类型将不再进行考虑
            {
                continue;
            }
            byte[] ret = mItemStream.GetFileBinByName(mItemSheetList[x]);
            SheetManager.GetInstance().LoadSheets(ret, mItemSheetList[x]);

        }
    }
    /// <summary>
    /// Same walk as LoadItemSheet, but a file that reads as null is logged and skipped instead of
    /// being passed on.
    /// </summary>
    private static void LoadOtherSheet()
	{
		int count = (mOtherSheetList.Count);
		for(int x =0;  x<count;x++)
		{
            if(!isInSheetManagerTypeList(mOtherSheetList[x]))
            {
                continue;
            }
			byte[] ret = mOtherStream.GetFileBinByName(mOtherSheetList[x]);
			if(ret == null)
			{
				Debug.LogError("NULL OF Other Sheet:" + mOtherSheetList[x]);
			}
			else
			{
				SheetManager.GetInstance().LoadSheets(ret, mOtherSheetList[x]);
			}
		}
    }

    public static void LoadSheetId(string url)
    {
        // The sheet id bytes are wrapped in a MemoryStream because SheetManager.LoadSheetId reads
        // from a stream rather than a byte array.
        byte[] stream = LoadPkgConfig(url, "config", "sheetid");
        if (stream == null)
        {
			Debug.LogError("Load Sheet Id From File Faild!");
			return;
        }
        System.IO.MemoryStream ms = new System.IO.MemoryStream(stream);
        SheetManager.GetInstance().LoadSheetId(ms);  
    }

    /// <summary>
    /// Only reads and stores the raw bytes. The database bytes go straight to InitMd5, which
    /// records their checksum without parsing them. Parsing waits for LoadDB. The msg bytes are
    /// kept for InitDbAndMsg, so this method must run before either of those.
    /// </summary>
    public static void LoadDbAndNetInfo(string url)
    {
        mDBString = LoadPkgConfig(url, "config", "database", false);
		ZenraLix.DBXMLManager.GetInstance().InitMd5(mDBString);  // 初始化ｍd5 但不解析数据库 为了兼容其他包的操作．
        mMsgString = LoadPkgConfig(url, "config", "msg", false);
        if (mMsgString == null)
        {
            Debug.LogError("Load msg.xml Error");            
            return;
        }
    }

    /// <summary>
    /// Relies on mMsgString having been filled by LoadDbAndNetInfo. After Clear it would pass null.
    /// </summary>
    public static void InitDbAndMsg()
    {
        GameClient.GetInstance().InitMsg(mMsgString);
        GameClient.GetInstance().InitServerDatabase();
    }

    /// <summary>
    /// Runs at most once successfully. The text comes from obj when obj is a string, otherwise from
    /// mDBXmlString. DBXMLManager.Init is called with mDBString only when both are null. In every
    /// case InitServerDatabase runs, then the done flag is set, then inventory init starts. An
    /// exception leaves mInitDBDone false, so a later call tries again.
    /// </summary>
    public static void LoadDB(object obj=null)
    {
        if (mInitDBDone)
        {
            return;
        }
        try
        {
            string tmp = mDBXmlString;
            if (obj != null)
            {
                tmp = obj as string;
            }
            if (tmp == null)
            {
                ZenraLix.DBXMLManager.GetInstance().Init(mDBString);
            }            
            GameClient.GetInstance().InitServerDatabase();
            mInitDBDone = true;
            InventoriesManager.instance.StartingInit();
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadDB: " + e.ToString());
        }
    }

	public static void LoadVisualSlot(string url)
	{
		try
		{
            // Reads "visual_slot" from the "visualslot" alias and passes the byte length along
            // with the buffer.
            byte[] visualslotData = LoadPkgConfig(url, "visualslot", "visual_slot");
			if(visualslotData != null)
			{
				VisualSlotManager.GetInstance().Load(visualslotData, visualslotData.Length);
			}
			else
			{
				Debug.Log("[Error]: load visual_slot !");
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError("LoadVisualSlot: " + e.ToString());
		}
	}
		
	public static void LoadMapId(string url)
	{
		try
		{
			var _mapAndSceneNamestream = LoadPkgConfig(url, "config", "mapidtoscenename");
			if (_mapAndSceneNamestream == null)
			{
				Debug.LogError("Load mapidtoscenename.xml Error");
				return;
			}
			// The package file is decoded as UTF-8 text before SceneManager parses it.
			SceneManager.GetInstance().LoadMapid(System.Text.Encoding.UTF8.GetString(_mapAndSceneNamestream));
		}
		catch (System.Exception e)
		{
			Debug.LogError("LoadMapId: " + e.ToString());
		}
	}

    /// <summary>
    /// Always parses as zhCN and makes zhCN the current language before parsing, regardless of
    /// which file was loaded.
    /// </summary>
    public static void LoadSystemLangPhraseFile(byte[] text)
    {
        try
        {
            if (text == null)
            {
                Debug.LogError("Load LangPhraseFile Error");
                return;
            }
          //if add new language , should modify : the enum of StringManagerParser.LangType
            System.Text.StringBuilder phraseText = new System.Text.StringBuilder(System.Text.Encoding.UTF8.GetString(text));
            StringManagerParser.instance().CurrentLangType = StringManagerParser.LangType.zhCN;

            StringManagerParser.instance().parsePhraseDoc(ref phraseText, StringManagerParser.LangType.zhCN);
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadSystemLangPhraseFile: " + e.ToString());
        }
    }

    /// <summary>
    /// Runs in a fixed order: phrase text, then static strings, then help strings, then UI
    /// localization. A null text stops before anything is parsed. A null staticText stops after the
    /// phrases are parsed, so help and UI strings are not loaded. A null uiText only skips
    /// AddLanguage; "langUI_zh-CN" is still selected as the current language.
    /// </summary>
    public static void LoadLangPhraseFile(byte[] text, byte[] staticText, byte[] helpText, byte[] uiText, byte[] loadingTipsText)
    {
        try
        {
            if (text == null)
            {
                Debug.LogError("Load LangPhraseFile Error");
                return;
            }
            System.Text.StringBuilder phraseText = new System.Text.StringBuilder(System.Text.Encoding.UTF8.GetString(text));
            StringManagerParser.instance().CurrentLangType = StringManagerParser.LangType.zhCN;

            StringManagerParser.instance().parsePhraseDoc(ref phraseText, StringManagerParser.LangType.zhCN);

            if (staticText == null)
            {
                Debug.LogError("Load LangPhraseFile Error");
                return;
            }
            StringManagerParser.instance().ParseStaticString(staticText);
            StringManagerParser.instance().ParseStaticString(helpText);

            if (UILocalization.instance != null)
            {
                if(uiText!= null)
                    UILocalization.instance.AddLanguage("langUI_zh-CN", uiText);

                UILocalization.instance.currentLanguage = "langUI_zh-CN";
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadLangPhraseFile: " + e.ToString());
        }
    }
    public static void LoadSystemLangSheetFile(string url)
    {

		try
		{
			// Iterates every enum value from 0 up to e_LangType_CN inclusive, but the check below
			// skips all of them except e_LangType_CN, so exactly one language is loaded.
			for (ELangType eLType = 0; eLType < (ELangType.e_LangType_CN + 1); ++eLType)
			{
                if (eLType != (ELangType.e_LangType_CN))
                    continue;

				string langName = SheetWordsManager.LangToString[eLType];

                // The alias is "systemLang_" plus the language name, and the file is
                // "phrase_messagecode_system_" plus the same name.
                byte[] langSysFile =    LoadPkgConfig(url, "systemLang_" + langName, "phrase_messagecode_system_" + langName);
				LoadSystemLangPhraseFile(langSysFile);
			}
		}
		catch(System.Exception e)
		{
			Debug.Log("LoadSystemLangSheetFile: " + e.ToString());
		}
    }

    public static void LoadLangSheetFile(string url)
    {
        try
        {
			// Same single-language loop as LoadSystemLangSheetFile. Every file of that language
			// comes from the alias "lang_" plus the language name.
			for (ELangType eLType = 0; eLType < (ELangType.e_LangType_CN + 1); ++eLType)
			{
                if (eLType != (ELangType.e_LangType_CN))
                    continue;

				string langName = SheetWordsManager.LangToString[eLType];

                // All files are read before any parsing starts. Each one may be null, and the
                // nulls are handed as they are to the managers below.
                byte[] uiFile				= LoadPkgConfig(url, "lang_" + langName, "langUI_" + langName);
				byte[] langPhraseFile      = LoadPkgConfig(url, "lang_" + langName, "phrase_messagecode_" + langName);
				byte[] staticStringFile     = LoadPkgConfig(url, "lang_" + langName, "static_string_" + langName);
                byte[] staticHelpStringFile = LoadPkgConfig(url, "lang_" + langName, "static_help_string_" + langName);
                byte[] langStoryFile        = LoadPkgConfig(url, "lang_" + langName, "story_" + langName);
                byte[] langStoryGuideFile   = LoadPkgConfig(url, "lang_" + langName, "storyGuide_" + langName);
                byte[] expressionFile       = LoadPkgConfig(url, "lang_" + langName, "expression_" + langName);
				byte[] defPhrasesFile		= LoadPkgConfig(url, "lang_" + langName, "default_phrases_" + langName);
                byte[] guideExFile          = LoadPkgConfig(url, "lang_" + langName, "guideEx_" + langName);
                byte[] guideFile			= LoadPkgConfig(url, "lang_" + langName, "guide_" + langName);
				byte[] assistantFile		= LoadPkgConfig(url, "lang_" + langName, "assistant_" + langName);
				byte[] invalidChatFile		= LoadPkgConfig(url, "lang_" + langName, "invalid_chat_words_" + langName);


                // Phrases, static strings and UI text are parsed first. The final argument is
                // null, so the loading-tips text is handled separately by ParseLoadingTipsString
                // just below.
                LoadLangPhraseFile(langPhraseFile, staticStringFile, staticHelpStringFile, uiFile, null);

				//LoadingTips_string_.xml为含有文字颜色及大小配置的tips文本。
				byte[] loadingTipsPhraseFile = LoadPkgConfig(url, "lang_" + langName, "LoadingTips_string_" + langName);
				StringManagerParser.instance().ParseLoadingTipsString(loadingTipsPhraseFile);

                // Each manager loads its own file. An exception in any of them skips the managers
                // after it, since one catch covers the whole loop.
                StoryManager.GetInstance().Load(langStoryFile);
                StoryGuideManager.GetInstance().Load(langStoryGuideFile);
                GuideExManager.GetInstance().Load(guideExFile);
                ExpressionManager.GetInstance().Load(expressionFile, defPhrasesFile);
				GuideManager.GetInstance().Load(guideFile);
				AssistantManager.GetInstance().Load(assistantFile);
				ChatManager.GetInstance().Load(invalidChatFile);
			}
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadLangSheet Exception: " + e.ToString());
        }
    }

    /// <summary>
    /// A missing package file is only a warning here, unlike the sheet loaders, which log errors.
    /// </summary>
    public static void LoadClientConfig(string url)
    {
        try
        {
            byte[] stream   = LoadPkgConfig(url, "config", "client_config");
            if (stream == null)
            {
                Debug.LogWarning("Load symbol.xml Error");
                return;
            }
            xyjClient.LoadClientConfig(System.Text.Encoding.UTF8.GetString(stream));
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("LoadClientConfig: " + e.ToString());
        }
    }

	public static void LoadNpcFuncConfig(string url)
	{
		try
		{
			byte[] stream = LoadPkgConfig(url, "config", "npc_function");
			if (stream == null)
			{
				Debug.LogWarning("Load npc_function.xml Error");
				return;
			}
			NpcFuncManager.GetInstance().Load(stream);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("LoadNpcFuncConfig: " + e.ToString());
		}
	}
	
	public static void LoadInviteConfig(string url)
	{
		try
		{
			byte[] stream = LoadPkgConfig(url, "config", "invite_conf_client");
			if (stream == null)
			{
				Debug.LogWarning("Load invite_conf_client.xml Error");
				return;
			}
			InviteManager.GetInstance().Load(stream);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("LoadInviteConfig: " + e.ToString());
		}
	}

	public static void LoadLoginConfig(string url)
	{
		try
		{
			byte[] stream = LoadPkgConfig(url, "config", "login_config");
			if (stream == null)
			{
				Debug.LogWarning("Load login_config.xml Error");
				return;
			}
			
			xyjClient.LoadLoginConfig(System.Text.Encoding.UTF8.GetString(stream));
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("LoadClientConfig: " + e.ToString());
		}
	}
	
	public static void LoadStyleConfig(string url)
	{
		try
		{
			byte[] stream = LoadPkgConfig(url, "config", "StyleConfig");
			if (stream == null)
			{
				Debug.LogWarning("Load StyleConfig.xml Error");
				return;
			}
			
			ExUIRichStyle.ParserAllFontInfo(System.Text.Encoding.UTF8.GetString(stream));
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("LoadStyleConfig: " + e.ToString());
		}
	}

	public static void LoadStaticConfig()
	{
		try
		{
			// Reads the file from Unity's Resources folder, not from a package. The TextAsset is
			// unloaded once its text has been handed over, so it is read exactly once.
			var assetPrefab = Resources.Load("static_config") as TextAsset;
			if (assetPrefab == null)
			{
				Debug.LogWarning("LoadStaticConfig static_config is null");
				return;
			}
			xyjClient.LoadStaticConfig(assetPrefab.text);
			Resources.UnloadAsset(assetPrefab);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("LoadStaticConfig: " + e.ToString());
		}
	}

	public static void LoadLoginSceneConfig()
	{
		try
		{
			// No null check: if the resource is missing, reading .text throws, and the catch below
			// logs it as a warning.
			var assetPrefab = Resources.Load("LoginScene") as TextAsset;
			xyjClient.LoadLoginSceneConfig(assetPrefab.text);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("LoadLoginSceneConfig: " + e.ToString());
		}
	}

	public static void LoadSrvListUrl()
	{
		try
		{
			TextAsset assetPrefab = null;
			string path = null;
			// The "srvlist_url_release" resource is preferred, and "srvlist_url" is read only when
			// the release one is absent.
			assetPrefab = Resources.Load("srvlist_url_release") as TextAsset;
			if (null == assetPrefab)
			{
				assetPrefab = Resources.Load("srvlist_url") as TextAsset;
			}
			if (assetPrefab != null)
			{
				xyjClient.LoadSrvListUrlConfig(assetPrefab.text);
			}
			else
			{
				Debug.LogError("File not exisit on path " + path);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("Load ip_config failed ! " + e.ToString());
		}
	}

    public static void LoadGMCommands(string url)
    {
        try
        {
            byte[] stream = LoadPkgConfig(url, "config", "cmd");
            if (stream == null)
            {
                Debug.LogError("Load cmd.xml Error");
                return;
            }
            xyjClient.LoadGMCommands(System.Text.Encoding.UTF8.GetString(stream));
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadGMCommands: " + e.ToString());
        }
    }

    public static void LoadHeadInfoConfig(string url)
    {
        try
        {
            byte[] stream = LoadPkgConfig(url, "config", "headinfo");
            // No null check on stream: a missing file makes Encoding.GetString throw
            // ArgumentNullException, which the catch logs.
            HeadBarInfoDataManager.instance.Load(System.Text.Encoding.UTF8.GetString(stream));
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadHeadInfoConfig: " + e.ToString());
        }
    }

    public static void LoadUISymbol(string url)
    {
        try
        {
            byte[] stream = LoadPkgConfig(url, "config", "symbol");
            if (stream == null)
            {
                Debug.LogError("Load symbol.xml Error");
                return;
            }
            UIResourceManager.instance.InitSprite(System.Text.Encoding.UTF8.GetString(stream));
        }
        catch (System.Exception e)
        {
            Debug.LogError("LoadUISymbol: " + e.ToString());
        }
    }

    /// <summary>
    /// Looks up the config text registered under alias, parses it as JSON into a GameDataList, and
    /// returns the mPath of the entry named fileName. A missing alias or entry logs an error and
    /// returns null. The JSON is parsed again on every call.
    /// </summary>
    public static string getGameURL(string alias, string fileName)
    {
        string realURL;
        TextFileHolder textHolder = ResourceConfigManager.instance.GetConfig(alias);
        if (textHolder == null)
        {
            Debug.LogError("Can Not Find the config of " + alias);
            return null;
        }
        GameDataList configList = LitJson.JsonMapper.ToObject<GameDataList>(textHolder.bin);
        GameData gameData = configList.GetData(fileName);
        if (gameData == null)
        {
            Debug.LogError("Can Not Find the config of " + fileName);
            return null;
        }
        realURL = gameData.mPath;
        return realURL;
    }

    /// <summary>
    /// Always reads the "config" alias and its "config" entry, then looks fileBase up in that
    /// entry's file-to-md5 map. It returns null when the alias, the entry or the key is missing.
    /// </summary>
    public static string getGameMd5(string fileBase)
    {
        string md5;
        TextFileHolder textHolder = ResourceConfigManager.instance.GetConfig("config");
        if (textHolder == null)
        {
            Debug.LogWarning("Can Not Find the config of Config.assetbundle");
            return null;
        }
        GameDataList configList = LitJson.JsonMapper.ToObject<GameDataList>(textHolder.bin);
        GameData gameData = configList.GetData("config");
        if (gameData == null)
        {
            Debug.LogWarning("Can Not Find the config of Config.assetbundle");
            return null;
        }

        if (gameData.mFileToMd5.ContainsKey(fileBase))
        {
            md5 = gameData.mFileToMd5[fileBase];
            return md5;
        }
        Debug.LogWarning("Cand not Get The Md5 Of"+fileBase);
        return null;
    }
}


namespace FenteDex
{
    //提供UnityEngine 继承与MonoBehaviour的物体加载   优化死亡与复活加载效率
    public class SpawnComponentManager : Singleton<SpawnComponentManager>
    {
        //预分配创建资源
        Dictionary<uint, SpawnData> mNPCSpawn;
        /// <summary>
        /// One list of spare components per registered type. Renting takes from the end of the list
        /// and returning appends to it, so the list works as a stack.
        /// </summary>
        Dictionary<System.Type, List<UnityEngine.Object>> mComponetPool;
        /// <summary>
        /// One host GameObject per type. New components of that type are added to it when the pool
        /// is empty.
        /// </summary>
        Dictionary<System.Type, GameObject> mRootGameObject;
        public SpawnComponentManager()
        {
            Init();
        }
        /// <summary>
        /// Creating new dictionaries here discards any existing pools and host objects. Six types
        /// are registered up front.
        /// </summary>
        public void Init()
        {
            mComponetPool = new Dictionary<System.Type, List<UnityEngine.Object>>();
            mRootGameObject = new Dictionary<System.Type, GameObject>();
            //预先分配SkinnedMeshRenderer
            RegisterType(typeof(UnityEngine.SkinnedMeshRenderer));
            //预先分配CameraRenderProperty
            RegisterType(typeof(CameraRenderProperty));
            //预先分配Animation
            RegisterType(typeof(UnityEngine.Animation));
            //预制分配CharacterController
            RegisterType(typeof(UnityEngine.CharacterController));
            //预先分配CharacterGameObjectTracker
            RegisterType(typeof(CharacterGameObjectTracker));
            //预制分配BoxCollider
            RegisterType(typeof(UnityEngine.BoxCollider));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the type is already registered. Each
        /// registration also creates a new empty GameObject to host that type's components.
        /// </summary>
        public void RegisterType(System.Type type) 
        {
            mComponetPool.Add(type, new List<UnityEngine.Object>());
            mRootGameObject.Add(type, new GameObject());
        }

        /// <summary>
        /// The type must already be registered; otherwise the indexer throws KeyNotFoundException.
        /// A pooled item is returned when one exists. Otherwise any component of that type still on
        /// the host object is destroyed immediately, and a new one is added and returned. For
        /// example, with a pool of [a, b], the first call returns b, the second returns a, and the
        /// third creates a new component.
        /// </summary>
        public UnityEngine.Object RentOneComponent(System.Type type)
        {
            List<UnityEngine.Object> vct = mComponetPool[type];
            if (vct == null)
                return null;
            int size = vct.Count;
            if (size > 0)
            {
                UnityEngine.Object item = vct[size - 1];
                vct.RemoveAt(size - 1);
                return item;
            }

            var com = mRootGameObject[type].GetComponent(type);
            if (com != null)
                UnityEngine.Object.DestroyImmediate(com);
            com = mRootGameObject[type].AddComponent(type);
            return com;
        }

        /// <summary>
        /// The pool is chosen by the object's exact runtime type, so an instance of a subclass goes
        /// to its own registered entry, and the indexer throws if that type was never registered.
        /// Nothing stops the same object from being added twice.
        /// </summary>
        public void GiveBackComponent(UnityEngine.Object obj)
        {
            List<UnityEngine.Object> vct = mComponetPool[obj.GetType()];
            if (vct == null)
                return;
            vct.Add(obj);
        }

    }
}
