/*
 * AssetManager sets url, then BeginDownLoad locates the bundle through ResolveLocal. A local
 * directory or file is recorded, an http candidate starts a WWW, and finding nothing sets the
 * error. The per-frame Update finishes the load: it waits for the WWW or opens the local path,
 * marks the bundle done, informs AssetManager and hands the bundle to the one-shot
 * mLoadCompleteHandler. Update also fires the groups queued through DeferCollectComplete. Load
 * caches each object by name in mLoadedObjects, and LoadAll and Instantiate are built on Load.
 * UnLoad and Reset return the component to a blank state for reuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 资源包: one downloadable bundle, kept by AssetManager in a pool. BeginDownLoad starts loading
/// url; the bundle opens on a later frame (from a local folder or file at once, from an http URL
/// when the WWW finishes), then AssetManager.OnAssetDownloaded runs and the mLoadCompleteHandler
/// handlers fire, also on failure (error set).
/// A bundle on disk is a folder: each subfolder of it reads back as a FileHolder, each text file
/// as a TextFileHolder named after the file (without .txt/.bytes/.json/.xml/.csv), anything else (prefabs,
/// textures, sounds) through UnityEngine.AssetBundle. The main asset (Instantiate) is the one
/// named like the bundle.
/// </summary>
public class AssetEx : MonoBehaviour
{
	public enum AssetType
	{
		AssetType_AssetBundle = 0,
	}

	public delegate void LoadComplete(AssetEx asset);

	public LoadComplete mLoadCompleteHandler;

	protected static readonly string[] TextAssetSuffixes = new string[] { ".txt", ".bytes", ".json", ".xml", ".csv" };
	protected static readonly string[] TextSuffixes = new string[] { ".txt", ".bytes", ".json", ".xml", ".csv", ".config" };

	protected string mUrl = string.Empty;
	protected string mName = string.Empty;
	protected string mError = null;
	protected int mRefCount = 0;
	protected int mSize = 0;
	protected long mPRI = 0;
	protected bool mLoading = false;
	protected bool mIsDone = false;
	protected bool mRemoveQuickly = false;
	protected AssetPRI mAssetPRIType = AssetPRI.DownloadPRI_Plain;
	protected AssetType mAssetType = AssetType.AssetType_AssetBundle;

	protected string mFolder = null;				// local bundle folder
	protected string mLocalFile = null;				// local bundle file
	protected WWW mWWW = null;						// remote bundle being downloaded
	protected AssetBundle mBundle = null;
	protected Dictionary<string, Object> mLoadedObjects = new Dictionary<string, Object>();
	protected List<AssetCollectDepEx> mPendingCollects = new List<AssetCollectDepEx>();

	public string url
	{
		get { return mUrl; }
		set
		{
			// Setting url also refreshes _name, which LoadAll and Instantiate use to find the main
			// object.
			mUrl = value;
			mName = BundleName(value);
		}
	}

	public string _name
	{
		get { return mName; }
	}

	public string error
	{
		get { return mError; }
	}

	public bool isDone
	{
		get { return mIsDone; }
	}

	public float progress
	{
		get
		{
			// A local load has no WWW, so it reports 0 until Update marks it done and then reports
			// 1.
			if (mIsDone)
				return 1.0f;
			if (mWWW != null)
				return mWWW.progress;
			return 0.0f;
		}
	}

	public int refCount
	{
		get { return mRefCount; }
		set { mRefCount = value; }
	}

	public int size
	{
		get { return mSize; }
		set { mSize = value; }
	}

	public long nPRI
	{
		get { return mPRI; }
		set { mPRI = value; }
	}

	public AssetPRI assetPRIType
	{
		get { return mAssetPRIType; }
		set { mAssetPRIType = value; }
	}

	public AssetType assetType
	{
		get { return mAssetType; }
		set { mAssetType = value; }
	}

	public bool RemoveQuickly
	{
		get { return mRemoveQuickly; }
		set { mRemoveQuickly = value; }
	}

	// 下载完成(成功或失败)后才能被卸载
	public bool allowDelete
	{
		get { return mIsDone; }
	}

	public void Reset()
	{
		// UnLoad(true) also unloads objects created from the bundle. Every field then returns to
		// its initial value and pending groups are dropped, so the component can take another url.
		UnLoad(true);
		mUrl = string.Empty;
		mName = string.Empty;
		mError = null;
		mRefCount = 0;
		mSize = 0;
		mPRI = 0;
		mLoading = false;
		mIsDone = false;
		mRemoveQuickly = false;
		mAssetPRIType = AssetPRI.DownloadPRI_Plain;
		mAssetType = AssetType.AssetType_AssetBundle;
		mLoadCompleteHandler = null;
		mPendingCollects.Clear();
	}

	// 开始下载
	public void BeginDownLoad()
	{
		// A call made while loading or after finishing does nothing; only Reset allows another
		// load.
		if (mLoading || mIsDone)
			return;

		mLoading = true;
		mError = null;

		string remote;
		string local = ResolveLocal(mUrl, out remote);
		if (local != null)
		{
			// A directory means the folder layout that Load reads file by file. Any other existing
			// path is opened as a bundle file in OpenLocal.
			if (Directory.Exists(local))
				mFolder = local;
			else
				mLocalFile = local;
		}
		else if (remote != null)
		{
			mWWW = new WWW(remote);
		}
		else
		{
			// The error is set now, but the bundle is marked done only by the next Update, so
			// failures are reported the same way as successes.
			mError = "AssetEx: can not find " + mUrl;
		}
	}

	void Update()
	{
		if (mLoading)
		{
			if (mWWW != null)
			{
				// Until the download ends, the frame returns here, which also delays firing any
				// deferred groups.
				if (!mWWW.isDone)
					return;

				if (!string.IsNullOrEmpty(mWWW.error))
					mError = mWWW.error;
				else
				{
					mBundle = mWWW.assetBundle;
					if (mBundle == null)
						mError = "AssetEx: not an asset bundle " + mWWW.url;
				}
				mWWW.Dispose();
				mWWW = null;
			}
			else if (mError == null)
			{
				// Opens a local path found by BeginDownLoad. When BeginDownLoad set an error,
				// nothing is opened and the error is reported as is.
				OpenLocal();
			}

			mLoading = false;
			mIsDone = true;

			if (AssetManager.instance != null)
				AssetManager.instance.OnAssetDownloaded(mUrl, this);

			if (mLoadCompleteHandler != null)
			{
				// The field is cleared before the call, so the handlers run once per load.
				LoadComplete handler = mLoadCompleteHandler;
				mLoadCompleteHandler = null;
				handler(this);
			}
		}

		if (mPendingCollects.Count > 0)
		{
			// The list is copied and emptied first, so a group queued by a handler during this
			// loop lands in the next frame's list.
			AssetCollectDepEx[] pending = mPendingCollects.ToArray();
			mPendingCollects.Clear();
			for (int i = 0; i < pending.Length; ++i)
				pending[i].FireComplete();
		}
	}

	// AssetCollectDepEx that were complete when created fire their handlers on the next frame.
	public void DeferCollectComplete(AssetCollectDepEx collect)
	{
		if (!mPendingCollects.Contains(collect))
			mPendingCollects.Add(collect);
	}

	protected void OpenLocal()
	{
		try
		{
			// A folder is also tried as a bundle, but failure there is not an error, because Load
			// reads the folder's files directly.
			mBundle = AssetBundle.LoadFromFile(mFolder != null ? mFolder : mLocalFile);
		}
		catch (Exception ex)
		{
			mBundle = null;
			if (mFolder == null)
				mError = ex.Message;
		}

		// A file that opens without throwing but yields no bundle still gets an error message.
		if (mFolder == null && mBundle == null && mError == null)
			mError = "AssetEx: not an asset bundle " + mLocalFile;
	}

	public Object Load(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;

		Object obj;
		// A cached object is reused. A destroyed Unity object compares equal to null, so it is
		// loaded again.
		if (mLoadedObjects.TryGetValue(name, out obj) && obj != null)
			return obj;

		obj = null;
		// For a folder, a subfolder of that name comes first (as a FileHolder), then a text file
		// with or without a text suffix. The bundle is tried only when neither exists.
		if (mFolder != null)
		{
			string sub = Path.Combine(mFolder, name);
			if (Directory.Exists(sub))
			{
				obj = CreateFileHolder(name, sub);
			}
			else
			{
				string textFile = FindTextFile(name);
				if (textFile != null)
					obj = CreateTextHolder(name, File.ReadAllText(textFile));
			}
		}

		if (obj == null && mBundle != null)
		{
			// Text assets from the bundle are also wrapped as TextFileHolder, so text reaches
			// callers as one type whatever its source.
			obj = ToHolder(mBundle.Load(name), name);
		}

		if (obj != null)
			mLoadedObjects[name] = obj;

		return obj;
	}

	public Object[] LoadAll()
	{
		// Without a folder, only the object named like the bundle is returned, or null when it is
		// missing.
		if (mFolder == null)
		{
			Object main = Load(mName);
			if (main == null)
				return null;
			return new Object[] { main };
		}

		List<Object> objs = new List<Object>();
		List<string> names = new List<string>();

		// Subfolders come first, then files, each sorted ordinally. A file whose name matches an
		// earlier entry, such as "Icon.png" next to folder "Icon", adds nothing, since Load would
		// return the same object.
		string[] dirs = Directory.GetDirectories(mFolder);
		Array.Sort(dirs, StringComparer.Ordinal);
		for (int i = 0; i < dirs.Length; ++i)
			names.Add(Path.GetFileName(dirs[i]));

		string[] files = Directory.GetFiles(mFolder);
		Array.Sort(files, StringComparer.Ordinal);
		for (int i = 0; i < files.Length; ++i)
		{
			string fileName = Path.GetFileName(files[i]);
			// A text file loses only its text suffix, and any other file loses its last extension:
			// "Audio.config.txt" gives "Audio.config", "Hero.prefab" gives "Hero".
			string name = IsTextFile(fileName) ? TextName(fileName) : Path.GetFileNameWithoutExtension(fileName);
			if (!names.Contains(name))
				names.Add(name);
		}

		for (int i = 0; i < names.Count; ++i)
		{
			Object obj = Load(names[i]);
			if (obj != null)
				objs.Add(obj);
		}

		return objs.ToArray();
	}

	// 实例化主资源
	public Object Instantiate()
	{
		// The fallbacks run in order: the object named like the bundle, then the bundle's
		// mainAsset, then the first GameObject from LoadAll.
		Object main = Load(mName);
		if (main == null && mBundle != null)
			main = mBundle.mainAsset;
		if (main == null)
		{
			Object[] all = LoadAll();
			if (all != null)
			{
				for (int i = 0; i < all.Length && main == null; ++i)
				{
					if (all[i] is GameObject)
						main = all[i];
				}
			}
		}

		if (main == null)
			return null;

		Object inst = Object.Instantiate(main);
		// Copies the source name so the instance does not carry the "(Clone)" suffix Unity
		// appends.
		if (inst != null)
			inst.name = main.name;
		return inst;
	}

	public void UnLoad(bool unloadAllLoadedObjects)
	{
		if (mWWW != null)
		{
			mWWW.Dispose();
			mWWW = null;
		}

		if (mBundle != null)
		{
			mBundle.Unload(unloadAllLoadedObjects);
			mBundle = null;
		}

		// Drops the cache and both local paths, so Load then finds only what a new load provides.
		mLoadedObjects.Clear();
		mFolder = null;
		mLocalFile = null;
	}

	protected Object ToHolder(Object obj, string name)
	{
		TextAsset text = obj as TextAsset;
		if (text == null)
			return obj;
		return CreateTextHolder(name, text.text);
	}

	public static TextFileHolder CreateTextHolder(string name, string text)
	{
		TextFileHolder holder = new TextFileHolder();
		holder.name = name;
		holder.bin = text;
		return holder;
	}

	protected static FileHolder CreateFileHolder(string name, string folder)
	{
		FileHolder holder = new FileHolder();
		holder.name = name;
		holder.SetFolder(folder);
		return holder;
	}

	protected string FindTextFile(string name)
	{
		string exact = Path.Combine(mFolder, name);
		// The exact name is accepted only if it already ends in a text suffix.
		if (File.Exists(exact) && IsTextFile(name))
			return exact;

		// Suffixes are tried in array order, and ".config" is included, so Load("Audio") can find
		// "Audio.config".
		for (int i = 0; i < TextSuffixes.Length; ++i)
		{
			string path = exact + TextSuffixes[i];
			if (File.Exists(path))
				return path;
		}
		return null;
	}

	protected static bool IsTextFile(string fileName)
	{
		// The comparison ignores case, so "Data.TXT" counts as text.
		string lower = fileName.ToLowerInvariant();
		for (int i = 0; i < TextSuffixes.Length; ++i)
		{
			if (lower.EndsWith(TextSuffixes[i]))
				return true;
		}
		return false;
	}

	// Text asset name: the file name without a text extension, as the engine names text assets
	// ("Audio.config.txt" -> "Audio.config", "UIPanelConfig.json" -> "UIPanelConfig"); other
	// names stay whole ("Audio.config").
	protected static string TextName(string fileName)
	{
		string lower = fileName.ToLowerInvariant();
		for (int i = 0; i < TextAssetSuffixes.Length; ++i)
		{
			if (lower.EndsWith(TextAssetSuffixes[i]))
				return fileName.Substring(0, fileName.Length - TextAssetSuffixes[i].Length);
		}
		return fileName;
	}

	// "Data/GUI/PLo_Login.asset" -> "PLo_Login"
	protected static string BundleName(string path)
	{
		if (string.IsNullOrEmpty(path))
			return string.Empty;
		// Backslashes become slashes and a trailing slash is dropped before the last segment is
		// taken.
		string name = path.Replace('\\', '/').TrimEnd('/');
		int slash = name.LastIndexOf('/');
		if (slash >= 0)
			name = name.Substring(slash + 1);
		int dot = name.IndexOf('.');
		// Everything from the first dot is cut, so "Hero.skin.asset" gives "Hero"; a name that
		// starts with a dot stays whole.
		if (dot > 0)
			name = name.Substring(0, dot);
		return name;
	}

	// Finds the bundle on disk: the url as given, then under the loader's base paths and the data
	// folders. An http location is returned in remote when nothing local exists.
	protected static string ResolveLocal(string assetUrl, out string remote)
	{
		remote = null;
		if (string.IsNullOrEmpty(assetUrl))
			return null;

		List<string> candidates = new List<string>();
		// A url with a scheme is tried as it is. A relative url is tried as given and then under
		// each base path in order, and the first path that exists wins.
		if (assetUrl.Contains("://"))
		{
			candidates.Add(assetUrl);
		}
		else
		{
			StreamingLoader loader = StreamingLoader.Instance();
			candidates.Add(assetUrl);
			candidates.Add(loader.BasePath() + assetUrl);
			candidates.Add(loader.GetBasePath(StreamingLoader.PathType.Type_Local) + assetUrl);
			candidates.Add(loader.GetBasePath(StreamingLoader.PathType.Type_StreamingAssets) + assetUrl);
			candidates.Add(Application.streamingAssetsPath + "/" + assetUrl);
			candidates.Add(Application.persistentDataPath + "/" + assetUrl);
			candidates.Add(Application.dataPath + "/" + assetUrl);
		}

		for (int i = 0; i < candidates.Count; ++i)
		{
			string candidate = candidates[i];
			if (candidate.StartsWith("http://") || candidate.StartsWith("https://"))
			{
				// Only the first http(s) candidate is kept, and it is used only if no local
				// candidate exists, since the loop keeps searching.
				if (remote == null)
					remote = candidate;
				continue;
			}

			string path = candidate.StartsWith("file://") ? candidate.Substring("file://".Length) : candidate;
			if (Directory.Exists(path) || File.Exists(path))
				return path;
		}
		return null;
	}
}
