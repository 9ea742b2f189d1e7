/*
 * Queues, downloads and caches asset bundles, limits how many download at once, and later releases
 * the ones nothing references. GetAsset looks first in the downloaded cache and then in the
 * waiting queue. If neither has the url, it rents a pooled AssetEx and starts it at once when a
 * download slot is free; OnAssetDownloaded moves each finished asset into the cache and starts the
 * waiting asset with the highest priority. Collections group a main asset with its dependencies,
 * and batches group collections; each kind has a pending list and a downloaded list. Update
 * reports finished batches every frame and, every second frame, releases entries whose reference
 * count has fallen to zero, while a timer derives the download speed.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;

public class AssetManager : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by instance and holds the single manager component.
	/// </summary>
	protected static AssetManager mAssetManager = null;

	public int GetDLThreadNum()
	{
		return mMaxCount;
	}

	/// <summary>
	/// Clamps the requested concurrency to 1..4, so 0 becomes 1 and 7 becomes 4. Going through
	/// instance creates the manager if needed. Downloads already running are not stopped; the new
	/// limit is checked only when the next download is about to start.
	/// </summary>
	public static void SetDLThreadNum(int num)
	{
		if (num < 1)
			num = 1;

		if (num > 4)
			num = 4;

		instance.mMaxCount = num;
	}

	public static AssetManager instance
	{
		get
		{
			// First access reuses a scene object named AssetManager or creates one, keeps it
			// across scene loads, and adds a fresh AssetManager component to it.
			if (null == mAssetManager)
			{
				string sObjectName = "AssetManager";
				GameObject go = GameObject.Find(sObjectName);
				if (null == go)
				{
					go = new GameObject();
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					go.transform.localScale = Vector3.one;
					go.name = sObjectName;
				}
				Object.DontDestroyOnLoad(go);

				mAssetManager = go.AddComponent<AssetManager>();
				// Starting concurrency comes from xyjClient.MaxDownloadCount, or 1 when that value
				// is zero or negative; unlike SetDLThreadNum, it is not capped at 4.
				mAssetManager.mMaxCount = xyjClient.MaxDownloadCount > 0 ? xyjClient.MaxDownloadCount : 1;
				// The pool is set up here, before any CreateAsset call can rent from it, and is
				// given the manager's own GameObject.
				mAssetManager.mAssetPool.Initialize(typeof(AssetEx), null, 2, 500, mAssetManager.gameObject, "Asset");
			}
			return mAssetManager;
		}
	}

	//强制清空管理器中存放的所有已下载成功的对象
	public void Clear()
	{
		// In-flight assets are also kept in mAssetExs, so these two loops fully unload and return
		// to the pool every queued, running and cached asset.
		for (int i = 0; i < mAssetExs.Count; ++i)
		{
			mAssetExs[i].UnLoad(true);
			DestoryAsset(mAssetExs[i]);
		}

		for (int i = 0; i < mDownloadedAssetExs.Count; ++i)
		{
			mDownloadedAssetExs[i].UnLoad(true);
			DestoryAsset(mDownloadedAssetExs[i]);
		}

		mCurrentAsset = null;
		mOldAsset = null;
		// The lists are emptied only after both loops have visited every entry.
		mCurAssets.Clear();
		mAssetExs.Clear();
		mCollectDepAssets.Clear();
		mBatchs.Clear();
		mDownloadedAssetExs.Clear();
		mDownloadedCollectDepAssets.Clear();
		mDownloadedBatchs.Clear();
	}

	// 帧计数
	protected int mFrameCount = 0;
	// 最大下载数量
	protected int mMaxCount = 1;
	//当前正在下载的对象
	public List<AssetEx> mCurAssets = new List<AssetEx>();
	/// <summary>
	/// Holds the most recently started download; it becomes null when a completion finds nothing
	/// left waiting.
	/// </summary>
	protected AssetEx mCurrentAsset = null;
	protected AssetEx mOldAsset = null;
	/// <summary>
	/// Running total, in kilobytes, of finished downloads, added to by OnAssetDownloaded and read
	/// by the speed timer.
	/// </summary>
	protected float mDownloadedSize = 0.0f;
	protected float mOldDownloadSize = 0.0f;
	protected float mCurrentSpeed = 0.0f;
	//下载速度刷新频率
	protected float mTimeInterval = 0.5f; 
	/// <summary>
	/// Caps how many finished batches CheckAssetReady reports in one frame.
	/// </summary>
	public int mAssetPF = 1;
	protected AssetLogger mLogger = null;
	/// <summary>
	/// Assets requested but not yet finished, including those downloading now; FindAsset on this
	/// list is how repeat requests join an existing download.
	/// </summary>
	protected List<AssetEx> mAssetExs = new List<AssetEx>();
	protected List<AssetCollectDepEx> mCollectDepAssets = new List<AssetCollectDepEx>();
	protected List<BatchAssetEx> mBatchs = new List<BatchAssetEx>();
	/// <summary>
	/// Cache of finished assets, searched first by GetAsset and pruned by Update once refCount is
	/// zero or less and allowDelete is set.
	/// </summary>
	protected List<AssetEx> mDownloadedAssetExs = new List<AssetEx>();
	protected List<AssetCollectDepEx> mDownloadedCollectDepAssets = new List<AssetCollectDepEx>();
	protected List<BatchAssetEx> mDownloadedBatchs = new List<BatchAssetEx>();
	/// <summary>
	/// Counter stamped into nPRI and then incremented on every new or repeated request.
	/// </summary>
	protected long mPRI = 1L;
	private MonoBehaviourPool<AssetEx> mAssetPool = new MonoBehaviourPool<AssetEx>();

	protected AssetEx CreateAsset()
	{
		return mAssetPool.RentObject() as AssetEx;
	}

	/// <summary>
	/// Resets the asset before returning it to the pool, keyed by its hash code, so the next rent
	/// gets clean state.
	/// </summary>
	protected void DestoryAsset(AssetEx asset)
	{
		asset.Reset();
		mAssetPool.GiveBackObject(asset.GetHashCode());
	}

	public AssetEx currentAsset
	{
		get { return mCurrentAsset; }
	}

	public int currentSpeed
	{
		get { return (int)mCurrentSpeed; }
	}
	//根据下载的资源的url，将其从引用计数中减1
	public AssetEx CutRetCount(string url)
	{
		AssetEx asset = FindAsset(mDownloadedAssetExs, url);
		if (null == asset)
		{
			return null;
		}

		--asset.refCount;

		return asset;
	}

	/// <summary>
	/// The interval is read once here; changing mTimeInterval later changes the divisor in
	/// OnAssetManagerTimer but not how often the timer fires.
	/// </summary>
	void Start()
	{
		// 2秒后开始运行， 每隔mTimeInterval秒运行
		InvokeRepeating("OnAssetManagerTimer", 2.0f, mTimeInterval);
	}

	// 获取正在下载的资源总大小
	private float GetCurAssetsSize()
	{
		float fSize = 0.0f;

		for (int i = 0; i < mCurAssets.Count; ++i)
		{
			AssetEx asset = mCurAssets[i];
			// Scales each running download by its progress and converts to kilobytes; for example,
			// size 2048000 at progress 0.5 adds 1000.
			fSize += asset.size * asset.progress / 1024.0f;
		}

		return fSize;
	}

	private void OnAssetManagerTimer()
	{
		// Speed is the growth of the kilobyte total since the last tick divided by the interval;
		// at 0.5 s, a rise from 300 to 400 gives 200 per second.
		float fSize = GetCurAssetsSize();
		float fDownloadSize = mDownloadedSize + fSize;
		float fdis = fDownloadSize - mOldDownloadSize;

		mCurrentSpeed = fdis / mTimeInterval;

		mOldDownloadSize = fDownloadSize;
	}

	private void CheckAssetReady()
	{
		// i counts the batches reported this frame; when it reaches mAssetPF the loop stops, and
		// later finished batches wait for the next frame.
		int i = 0;
		//根据assetpf的限制，只执行一定数量的batch的完成状态
		for (int j = 0; j < mBatchs.Count; ++j)
		{
			BatchAssetEx batch = mBatchs[j];
			if (!batch.mHasLoaded)
			{
				continue;
			}

			// OnBatchDownloaded removes this batch from mBatchs, which shifts the later entries
			// down by one.
			OnBatchDownloaded(batch);

			// An exception in a callback is logged, so a failing handler does not break the
			// manager's Update.
			try
			{
				if (batch.mBatchCompleteEvent != null)
				{
					batch.mBatchCompleteEvent(batch);
				}
			}
			catch (System.Exception ex)
			{
				Debug.LogError(ex.ToString());
			}

			++i;
			if (i == mAssetPF)
			{
				break;
			}
		};
	}

	//将不使用的对象在 内存中卸载，包括其压缩包，每隔一帧时间
	void Update()
	{
		CheckAssetReady();

		// The counter goes 1, 0, 1, 0, so the cleanup below runs only on every second frame.
		++mFrameCount;
		if (2 == mFrameCount)
		{
			mFrameCount = 0;
		}

		if (0 != mFrameCount)
		{
			return;
		}
		//对批量管理器进行清理，将引用数为0的移出清理列表
		for (int i = 0; i < mDownloadedBatchs.Count; ++i)
		{
			BatchAssetEx batch = mDownloadedBatchs[i];
			// At most one batch is released per pass. Its Clear lowers the refCount of each
			// collection it holds, which lets the next loop release those collections on later
			// passes.
			if (batch.refCount <= 0)
			{
				batch.Clear();
				mDownloadedBatchs.RemoveAt(i);
				break;
			}
		}
		//对整体管理器进行清理，将引用数为0的移出清理列表
		for (int i = 0; i < mDownloadedCollectDepAssets.Count; ++i )
		{
			AssetCollectDepEx acd = mDownloadedCollectDepAssets[i];
			if (null == acd)
			{
				continue;
			}

			// Likewise, at most one unreferenced collection is cleared and dropped per pass.
			if (acd.refCount <= 0)
			{
				acd.Clear();
				mDownloadedCollectDepAssets.RemoveAt(i);
				break;
			}
		}

		//清空资源管理器中，引用计数<=0的，不应保留的资源
		bool bUsed = false;
		// bUsed lets one unreferenced asset be unloaded per pass; further ones go in the same pass
		// only when RemoveQuickly is set. The index advances only when an entry stays, because
		// RemoveAt shifts the next entry into i.
		for (int i = 0; i < mDownloadedAssetExs.Count; )
		{
			AssetEx asset = mDownloadedAssetExs[i];

			if (null == asset)
			{
				mDownloadedAssetExs.RemoveAt(i);
				continue;
			}

			if (asset.refCount > 0
				|| !asset.allowDelete)
			{
				++i;
				continue;
			}

			if (!bUsed)
			{
				asset.UnLoad(false);
				mDownloadedAssetExs.RemoveAt(i);
				DestoryAsset(asset);
				bUsed = true;
			}
			else
			{
				if (asset.RemoveQuickly)
				{
					asset.UnLoad(false);

					mDownloadedAssetExs.RemoveAt(i);
					DestoryAsset(asset);
				}
				else
				{
					++i;
				}
			}
		}
	}
	//找下载好的资源
	public AssetEx FindAsset(List<AssetEx> list, string path)
	{
		// Linear search that returns the first entry whose url equals path, or null.
		AssetEx asset = null;
		int count = list.Count;
		for (int i = 0; i < count; ++i)
		{
			asset = list[i];

			if (asset.url == path)
			{
				return asset;
			}
		}

		return null;
	}
	
	public AssetCollectDepEx FindAssetCollectDep(List<AssetCollectDepEx> list, string path)
	{
		AssetCollectDepEx assetCD = null;

		int count = list.Count;
		for (int i = 0; i < count; ++i)
		{
			assetCD = list[i];
			if (assetCD.url == path)
			{
				return assetCD;
			}
		}

		return null;
	}
	// 获取AssetEx
	public AssetEx GetAsset(string path, AssetEx.LoadComplete fun,
						AssetEx.AssetType assetType, AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
        AssetEx asset = null;

		//先从缓存列表里找，找到说明已经下载完成，无需下载
		asset = FindAsset(mDownloadedAssetExs, path);
		// A cached hit runs the callback synchronously before returning and ignores the assetType
		// and priority arguments.
		if (null != asset)
		{
			if (fun != null)
			{
				fun(asset);
			}
			return asset;
		}

		//处于队列列表里,找到说明该资源正在等待下载列表，设置个下载优先级
		asset = FindAsset(mAssetExs, path);
		if (null != asset)
		{
			// A repeat request adds its callback and overwrites the priority class with the latest
			// caller's, which then decides the pick order in OnAssetDownloaded.
			asset.mLoadCompleteHandler += fun;
			asset.assetPRIType = assetPRIType;
			asset.nPRI = mPRI++;

			return asset;
		}

		//缓存里也没有，队列里也没有，创建新的任务，准备下载资源
		asset = CreateAsset();
		asset.assetPRIType = assetPRIType;
		asset.url = path;
		asset.mLoadCompleteHandler += fun;
		asset.nPRI = mPRI++;
		asset.assetType = assetType;

		//如果等待下载队列为空，或者正在下载的小于设定的最大下载数目，则开始该资源的下载
		if (mAssetExs.Count <= 0 || mCurAssets.Count < mMaxCount)
		{
			mCurAssets.Add(asset);

			mCurrentAsset = asset;
			asset.BeginDownLoad();
		}

		// Queued whether or not it started, so later requests for the same url find it.
		mAssetExs.Add(asset);

		return asset;
	}

	public AssetEx GetAsset(string path, AssetEx.LoadComplete fun,
		AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
		return GetAsset(path, fun, AssetEx.AssetType.AssetType_AssetBundle, assetPRIType);
	}

	public AssetEx GetAsset(string path, int assetSize, AssetEx.LoadComplete fun,
		AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
		AssetEx asset = GetAsset(path, fun, AssetEx.AssetType.AssetType_AssetBundle, assetPRIType);
		// The size is set after the lookup, so it also overwrites the size of a cached or queued
		// asset.
		asset.size = assetSize;

		return asset;
	}

	/// <summary>
	/// Unlike the list overload, this one creates a new collection without searching either
	/// collection list. Each dependency gets its listed size and an index in the dictionary's
	/// enumeration order.
	/// </summary>
	public AssetCollectDepEx GetCollectDepAsset(string assetUrl, int assetSize, Dictionary<string, int> dependes, AssetCollectDepEx.AssetCollectDepComplete fun, bool isDetect, AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
		AssetCollectDepEx assetCD = null;

		assetCD = new AssetCollectDepEx();
		assetCD.mLoadedCompleteHandler += fun;
		assetCD.url = assetUrl;
		mCollectDepAssets.Add(assetCD);

		AssetEx asset = GetAsset(assetUrl, assetSize, assetCD.AssetComplete, assetPRIType);
		assetCD.SetAsset(asset);
		if (null != dependes)
		{
			assetCD.SetDepSize(dependes.Count);
			int i = 0;
			foreach (KeyValuePair<string, int> item in dependes)
			{
				AssetEx dasset = GetAsset(item.Key, assetCD.AssetComplete, assetPRIType);
				dasset.size = item.Value;
				assetCD.AddDep(dasset, i);
				++i;
			}
		}

		// CreateEnd runs only when isDetect is true.
		if (isDetect)
		{
			assetCD.CreateEnd();
		}
		
		return assetCD;
	}

	public AssetCollectDepEx GetCollectDepAsset(string assetUrl, List<string> dependes, AssetCollectDepEx.AssetCollectDepComplete fun, bool isDetect, AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
		AssetCollectDepEx assetCD = null;

		// Searches finished collections, then pending ones, before building a new collection; a
		// finished one fires fun immediately.
		assetCD = FindAssetCollectDep(mDownloadedCollectDepAssets, assetUrl);
		if (null != assetCD)
		{
			if (fun != null)
			{
				fun(assetCD);
			}
			return assetCD;
		}

		assetCD = FindAssetCollectDep(mCollectDepAssets, assetUrl);
		if (null != assetCD)
		{
			assetCD.mLoadedCompleteHandler += fun;
			return assetCD;
		}

		assetCD = new AssetCollectDepEx();
		assetCD.mLoadedCompleteHandler += fun;
		assetCD.url = assetUrl;
		mCollectDepAssets.Add(assetCD);

		AssetEx asset = GetAsset(assetUrl, assetCD.AssetComplete, assetPRIType);
		assetCD.SetAsset(asset);
		if (null != dependes)
		{
			assetCD.SetDepSize(dependes.Count);
			for (int i = 0; i < dependes.Count; ++i)
			{
				AssetEx dasset = GetAsset(dependes[i], assetCD.AssetComplete, assetPRIType);
				assetCD.AddDep(dasset, i);
			}
		}

		if (isDetect)
		{
			assetCD.CreateEnd();
		}
		
		return assetCD;
	}

	public AssetCollectDepEx GetCollectDepAsset(string assetUrl, List<string> dependes, AssetCollectDepEx.AssetCollectDepComplete fun, AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
		return GetCollectDepAsset(assetUrl, dependes, fun, true, assetPRIType);
	}

	// 在创建资源时即加载
	public BatchAssetEx CreatePreBatchAsset(BatchAssetEx.BatchComplete fun)
	{
		// A pre-batch starts with refCount 1, so Update will not release it until that count is
		// decremented; CreateBatchAsset starts at 0.
		BatchAssetEx e = new BatchAssetEx();
		e.mBatchCompleteEvent += fun;
		e.refCount++;
		mBatchs.Add(e);

		return e;
	}

	// 在父级Bundle确认完成后加载
	public BatchAssetEx CreateBatchAsset(BatchAssetEx.BatchComplete fun)
	{
		BatchAssetEx e = new BatchAssetEx();
		e.mBatchCompleteEvent += fun;
		mBatchs.Add(e);

		return e;
	}

	public AssetCollectDepEx AddAsset2Batch(BatchAssetEx batch, string assetUrl, List<string> dependes, AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
		if (null == batch
			||  string.IsNullOrEmpty(assetUrl))
		{
			return null;
		}

		// The collection's refCount counts the batches that hold it; BatchAssetEx.Clear decrements
		// it again.
		AssetCollectDepEx assetCD = GetCollectDepAsset(assetUrl, dependes, batch.AssetCollectDepComplete, true, assetPRIType);
		++assetCD.refCount;
		batch.collectDepAssets.Add(assetCD);

		return assetCD;
	}

	public AssetCollectDepEx AddAsset2Batch(BatchAssetEx batch, string assetUrl, int assetSize, Dictionary<string, int> dependes, AssetPRI assetPRIType = AssetPRI.DownloadPRI_Plain)
	{
		if (null == batch
			||  string.IsNullOrEmpty(assetUrl))
		{
			return null;
		}
		AssetCollectDepEx assetCD = GetCollectDepAsset(assetUrl, assetSize, dependes, batch.AssetCollectDepComplete, true, assetPRIType);
		++assetCD.refCount;
		batch.collectDepAssets.Add(assetCD);
		
		return assetCD;
	}

	//bundle下载完成的回调函数，将文件从等待下载的队列里删除，加入完成队列，算入下载总数，
	public void OnAssetDownloaded(string path, AssetEx asset)
	{
		AssetEx ex = FindAsset(mAssetExs, path);
		if (null != ex)
		{
			mAssetExs.Remove(ex);
		}

		mCurAssets.Remove(asset);

		// The Contains check keeps the cache free of a second entry when the same asset reports
		// completion twice.
		if (!mDownloadedAssetExs.Contains(asset))
		{
			mDownloadedAssetExs.Add(asset);
		}
		//寻找等待队列的优先级最高的任务，启动下载
		int nMaxPRI = -1;
		AssetEx tempAsset = null;
		int count = mAssetExs.Count;
		for (int i = 0; i < count; ++i)
		{
			AssetEx item = mAssetExs[i];

			if (mCurAssets.Contains(item))
			{
				continue;
			}
			
			//查找优先级最高的
			if ((int)item.assetPRIType > nMaxPRI)
			{
				nMaxPRI = (int)item.assetPRIType;
				tempAsset = item;
			}
		}

		// The full size joins the finished total, so the speed timer still counts it after the
		// asset leaves mCurAssets.
		mDownloadedSize += asset.size / 1024.0f;

		// At most one waiting asset starts per completion, and only when a slot is free; with
		// nothing waiting, currentAsset becomes null.
		if (null != tempAsset)
		{
			if (mCurAssets.Count < mMaxCount && !mCurAssets.Contains(tempAsset))
			{
				mCurAssets.Add(tempAsset);

				mCurrentAsset = tempAsset;
				tempAsset.BeginDownLoad();
			}
		}
		else
		{
			mCurrentAsset = null;
		}
	}

	public void OnAssetDepDownloaded(string path, AssetCollectDepEx assetDep)
	{
		AssetCollectDepEx temp = FindAssetCollectDep(mCollectDepAssets, path);
		if (null != temp)
		{
			mCollectDepAssets.Remove(assetDep);
		}

		assetDep.url = path;

		mDownloadedCollectDepAssets.Add(assetDep);
	}

	/// <summary>
	/// Called from CheckAssetReady and BatchAssetEx.FoundComplete; Update releases the batch from
	/// the downloaded list once its refCount is zero or less.
	/// </summary>
	public void OnBatchDownloaded(BatchAssetEx batch)
	{
		if (mBatchs.Contains(batch))
		{
			mBatchs.Remove(batch);
		}

		mDownloadedBatchs.Add(batch);
	}
}
