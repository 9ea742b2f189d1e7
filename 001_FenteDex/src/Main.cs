/*
 * The start of the game: the script on the first scene's object "Main". Start asks the native layer
 * for the app's version info, reads the Resources settings, creates the memory and UI managers and
 * the client on this object, and enters the update state; the engine's frame calls go on to the
 * client. Native code answers through messages to this object ("Main:OnGetSysInfo",
 * "Main:OnCancleGameStart").
 */
using UnityEngine;
using FenteDex;

public class Main : MonoBehaviour
{
    private xyjClient mClient = null;
    // login_config sits in the config package, which is there only once the game data has loaded.
    private bool mLoginConfigLoaded = false;

    void Start()
    {
        // A built bundle holds its text files as TextFileHolder objects (AssetEx), also the downloaded ones.
        AssetBundle.TextHolder = AssetEx.CreateTextHolder;
        PlatformSysInfo.GetSysInfos();

        ScriptsLoader.LoadStaticConfig();
        ScriptsLoader.LoadLoginSceneConfig();
        ScriptsLoader.LoadSrvListUrl();
        string text = LoadResourceText("ADIDConfig");
        if (text != null)
        {
            xyjClient.LoadADID(text);
        }
        text = LoadResourceText("ResVersion");
        if (text != null)
        {
            xyjClient.LoadResVersionConfig(text);
        }
        text = LoadResourceText("PlatFormCfg");
        if (text != null)
        {
            xyjClient.LoadPlatFormCfg(text);
        }

        T3MemoryManager.CreateInstance().Init();
        GameUIManager.CreateInstance();

        mClient = new xyjClient();
        mClient.gameObject = gameObject;
        mClient.OnInit();

        Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.EGameUpdate);
    }

    void Update()
    {
        if (!mLoginConfigLoaded && xyjClient.mUpdateEnd)
        {
            mLoginConfigLoaded = true;
            ScriptsLoader.LoadLoginConfig(ScriptsLoader.getGameURL("config", "config"));
        }
        // The client clock's per-frame heartbeat (ClientTime: OnUpdateTime must run each frame).
        Common.ClientTime.GetInstance().OnUpdateTime();
        mClient.OnUpdate(Time.deltaTime);
    }

    void LateUpdate()
    {
        mClient.OnLateUpdate(Time.deltaTime);
    }

    void FixedUpdate()
    {
        mClient.OnFixedUpdate(Time.fixedDeltaTime);
    }

    void OnApplicationQuit()
    {
        mClient.ExitGame();
    }

    // Native answer to PlatformSysInfo.GetSysInfos, one value a call: "BundleVersion=1.0.0",
    // "BundleIdentifier=...", "BuildConfiguration=Release".
    void OnGetSysInfo(string info)
    {
        int sep = info.IndexOf('=');
        if (sep < 0)
        {
            return;
        }
        string key = info.Substring(0, sep);
        string value = info.Substring(sep + 1);
        if (key == "BundleVersion")
        {
            PlatformSysInfo.SetBundleVersion(value);
        }
        else if (key == "BundleIdentifier")
        {
            PlatformSysInfo.SetBundleIdentifier(value);
        }
        else if (key == "BuildConfiguration")
        {
            PlatformSysInfo.SetBuildConfiguration(value);
        }
    }

    // The button of the box that says the device cannot run the game: the game does not start.
    void OnCancleGameStart(string param)
    {
        Application.Quit();
    }

    private static string LoadResourceText(string name)
    {
        TextAsset asset = Resources.Load(name) as TextAsset;
        if (asset == null)
        {
            Debug.LogWarning("Resources " + name + " is null");
            return null;
        }
        string text = asset.text;
        Resources.UnloadAsset(asset);
        return text;
    }
}
