using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FenteDex;
using Common;

public class InstallDataControl : MonoBehaviour
{
    private static InstallDataControl mInst = null;
    public static InstallDataControl instance
    {
        get { 
            if (mInst == null)
            {
                GameObject obj = new GameObject("Install");
                DontDestroyOnLoad(obj);
                mInst = obj.AddComponent<InstallDataControl>();
            }
            return mInst; 
            
        }
    }

    public delegate void VOIDDeglate();
    public VOIDDeglate OnInstallComplete;

    private int mTotalFileNum = 0;
    private int mCopyedNum = 0;
    protected Texture mBackTexture;

    void OnDestroy()
    {
        mInst = null;
        OnInstallComplete = null;
        mBackTexture = null;
    }

    public void CopyBegin(bool isInstall = true)
    {
        StartCoroutine(InstallData(isInstall));
    }

    protected IEnumerator InstallData(bool isInstall)
    {
        // change back gump first
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GELoadSceneChangeBackTexture);
            eve.AddParameter(false);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        yield return 0;

        // show install front
        GameUIManager.instance.ShowWindow("PLS_LoadScene",true,null);

        string path = string.Format("{0}{1}", StreamingLoader.Instance().GetBasePath(StreamingLoader.PathType.Type_StreamingAssets), xyjClient.mStaticConfigSetting.InstallBack);
        WWW www = new WWW(path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            mBackTexture = www.texture;
        }
        www.Dispose();
        www = null;

        // change back gump
        eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GELoadSceneBack);            
            eve.AddParameter(mBackTexture);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        yield return 1;

        // show install front
        GameUIManager.instance.ShowWindow("PLS_LoadScene",true,null);

        yield return 0;
        // change front dynamic element first
        eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GELoadSceneTopDynamicChange);
            eve.AddParameter(false);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            string strWait = GalsaTix.StringManagerParser.instance().GetCClauseStr("UPDATE_PLEASEWAIT_IOS");
            eve.SetID(GameEventID.GEUpdateTopTextChange);
            eve.AddParameter(strWait);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUpdateProgressChange);
            eve.AddParameter(0f);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        yield return 0;

        yield return 0;

        try
        {
#if UNITY_IPHONE
			string srcFolder = Application.dataPath + "/Raw/DataIOS";
			StartCoroutine(Copy(srcFolder, UpdateControllerEx.instance.mLocalDataFolder));
#elif UNITY_ANDROID
            string srcFolder = PluginTool.instance.GetDownDataPath() + "/Data";
            StartCoroutine(AndroidCopy());
#endif
        }
        catch (System.Exception e)
        {
            Debug.Log("Install Exception: " + e.ToString());
        }
    }

    public void CopyEnd()
    {
        PlayerPrefs.SetInt(xyjClient.GetClientVersionName(), PlatformSysInfo.GetBundleVersionToInt());
        if (Directory.Exists(string.Format("{0}/Raw/{1}", Application.dataPath, "DataIOS")))
        {
            Debug.Log("PlayerPrefs : " + xyjClient.GetResVersionName() + " from " + PlayerPrefs.GetInt(xyjClient.GetResVersionName()) + " to " + xyjClient.mResVersion.ResVersionInt);
            PlayerPrefs.SetInt(xyjClient.GetResVersionName(), xyjClient.mResVersion.ResVersionInt);
            PlayerPrefs.Save();
        }
        else
        {
            Debug.Log("mini client : " + xyjClient.GetResVersionName() + " from " + PlayerPrefs.GetInt(xyjClient.GetResVersionName()) + " to " + xyjClient.mResVersion.ResVersionInt);
        }

        if (OnInstallComplete != null)
        {
            OnInstallComplete();
            OnInstallComplete = null;
        }
    }

    IEnumerator AndroidCopy()
    {
        Debug.Log("AndroidCopy");
        float time = Time.realtimeSinceStartup;
        int fileCount = PluginTool.instance.BeginCopyDataFiles("DataAndroid");
        Debug.Log("BeginCopyDataFiles time = " + (Time.realtimeSinceStartup - time));

        for (int i = 0; i < fileCount; ++i)
        {
            string filePath = PluginTool.instance.GetCopyFile(i);
            string sdFilePath = string.Format("{0}{1}", PluginTool.instance.GetAndroidResPath(), filePath);
            PluginTool.instance.CopyAFile(filePath, sdFilePath);

            if (i % 10 == 0)
            {
                ClientEvent eve1 = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (eve1 != null)
                {
                    float progress = i / (float)fileCount;
                    eve1.SetID(GameEventID.GEUpdateProgressChange);
                    eve1.AddParameter(progress);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve1);
                }
                yield return 0;
            }
        }

        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUpdateProgressChange);
            eve.AddParameter(1f);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        yield return 0;
        CopyEnd();
    }

    IEnumerator Copy(string sourceDirectory, string targetDirectory)
    {
        DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
        DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

        AllFileInDir(diSource);

        yield return StartCoroutine(CopyAll(diSource, diTarget));

        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUpdateProgressChange);
            eve.AddParameter(1f);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        yield return 0;
        
        CopyEnd();
    }

    IEnumerator CopyAll(DirectoryInfo source, DirectoryInfo target)
    {
        if (!Directory.Exists(target.FullName))
        {
            Directory.CreateDirectory(target.FullName);
        }

        // Copy each file into the new directory.
        foreach (FileInfo fi in source.GetFiles())
        {
            fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            mCopyedNum++;

            if (mCopyedNum % 5 == 0)
            {
                ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (eve != null)
                {
                    float progress = mCopyedNum / (float)mTotalFileNum;
                    eve.SetID(GameEventID.GEUpdateProgressChange);
                    eve.AddParameter(progress);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                }

                yield return 0;
            }
        }

        // Copy each subdirectory using recursion.
        foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
        {
            DirectoryInfo nextTargetSubDir =
                target.CreateSubdirectory(diSourceSubDir.Name);
            yield return StartCoroutine(CopyAll(diSourceSubDir, nextTargetSubDir));
        }
    }

    int AllFileInDir(DirectoryInfo source)
    {
        if (!Directory.Exists(source.FullName))
        {
            return 0;
        }
        FileInfo[] files = source.GetFiles();
        foreach (FileInfo file in files)
        {
            if (file != null)
            {
                mTotalFileNum++;
            }
        }

        DirectoryInfo[] dirs = source.GetDirectories();

        foreach (DirectoryInfo dir in dirs)
        {
            AllFileInDir(dir);
        }

        return mTotalFileNum;
    }
}
