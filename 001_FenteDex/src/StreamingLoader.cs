/*
 * Builds the base URLs that asset bundles are loaded from and passes a per-frame update event on
 * to its subscribers. The sources are the app's Raw folder, a DataIOS folder under persistent
 * data, or a server path built by SetAssetbundlePath from ServiceManager's DataPath. BasePath
 * chooses among them from the mode flags, while GetBasePath uses an explicit PathType.
 */
using UnityEngine;
using Object=UnityEngine.Object;
using FenteDex;

public class StreamingLoader 
{	
	public enum PathType
	{
		Type_Assets,
		Type_StreamingAssets,
		Type_Local,
		Type_Server
	}

	public StreamingLoadError LoadError { get; set; }
	public string ErrorMessage { get; set; }
	public GameObject gameObject = null;
	public delegate void UpdateEventHandler();

	private static StreamingLoader __Loader;
	/// <summary>
	/// Stays empty until SetAssetbundlePath runs, so server lookups made before that return an
	/// empty base.
	/// </summary>
	public static string  __WebAssetbundleBasePath = string.Empty;
	protected string mResPath = string.Empty;
	protected bool mUseLocalPath = false;
	public bool mUseAssets = false;
	public bool mLoadSrvListUrl = false;
	public event UpdateEventHandler UpdateEvent;

	public static StreamingLoader Instance()
	{
		if(__Loader == null)
		{ 
			__Loader = new StreamingLoader();
		}
		return __Loader;
	}

	public bool useLocalPath
	{
		get
		{
			return mUseLocalPath;
		}
		set
		{
			mUseLocalPath = value;
		}
	}
	public string BasePath()
	{
		// The flags are checked in order: mLoadSrvListUrl wins over mUseAssets, which wins over
		// useLocalPath, and with none set the server path is returned.
		if (mLoadSrvListUrl)
		{
			return string.Format("file://{0}/Raw/", Application.dataPath);
		}
		else if (mUseAssets)
		{
			return string.Format("file://{0}/Raw/{1}/", Application.dataPath, "DataIOS");
		}
		else
		{
			if (mUseLocalPath)
			{
				return string.Format("file://{0}/{1}/", Application.persistentDataPath, "DataIOS");
			}
			else
			{
				return __WebAssetbundleBasePath;
			}
		}
	}

	public string GetBasePath(PathType pathType)
	{
		switch (pathType)
		{
		// Type_Assets and Type_StreamingAssets give the same Raw path; any unmatched value falls
		// back to the server path.
		case PathType.Type_Assets:
			return string.Format("file://{0}/Raw/", Application.dataPath);
		case PathType.Type_StreamingAssets:
			return string.Format("file://{0}/Raw/", Application.dataPath);
		case PathType.Type_Local:
			return string.Format("file://{0}/{1}/", Application.persistentDataPath, "DataIOS");
		case PathType.Type_Server:
			return __WebAssetbundleBasePath;
		}

		return __WebAssetbundleBasePath;
	}

	public void SetAssetbundlePath()
	{
		mResPath = "DataIOS";
		__WebAssetbundleBasePath = string.Format("{0}{1}/", ServiceManager.GetInstance().DataPath, mResPath);
	}

	/// <summary>
	/// Makes this object the one Instance() returns and resets its error state.
	/// </summary>
	public void OnInit()
	{
		Object.DontDestroyOnLoad(gameObject);
		__Loader = this;
		__Loader.LoadError = StreamingLoadError.NoneError;
		__Loader.ErrorMessage = string.Empty;
	}

	public void OnStart()
	{
	}

	/// <summary>
	/// Does nothing when no handler is subscribed; otherwise runs the handlers in the order they
	/// subscribed.
	/// </summary>
	public void OnUpdate() 
	{ 
		if (UpdateEvent != null)
		{ 
			UpdateEvent(); 
		} 
	}

	protected void _SceneLoadComplete()
	{
		Debug.Log("Scene Load Completed!");
	}

	protected void _TextureLoadComplete()
	{
		Debug.Log("Texture load Complete!");
	}

	void OnApplicationQuit()
	{
		
	}
}
