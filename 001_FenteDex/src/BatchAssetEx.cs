/*
 * Tracks a group of collections and decides when every one of them has finished. AssetManager
 * subscribes AssetCollectDepComplete to each added collection, so the group is rechecked when a
 * collection completes. Nothing is marked loaded until FoundComplete sets mFounded, so earlier
 * completions do not finish the batch. Once the batch is loaded, AssetManager moves it to its
 * downloaded list and raises mBatchCompleteEvent. Clear then drops the batch's hold on each
 * collection.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using System.Text;

public class BatchAssetEx
{
	public delegate void BatchComplete(BatchAssetEx batch);

	public BatchComplete mBatchCompleteEvent;
	/// <summary>
	/// Counts holders of this batch; AssetManager.Update releases the batch when the count is zero
	/// or less.
	/// </summary>
	protected int mRefCount = 0;
	protected bool mFounded = false;
	protected float mBeginTime;
	public bool mHasLoaded = false;
	protected List<object> mParams = new List<object>();
	protected List<AssetCollectDepEx> mCollectDepAssets = new List<AssetCollectDepEx>();
	protected List<AssetCollectDepEx> mErrorAssets = new List<AssetCollectDepEx>();

	public BatchAssetEx()
	{
		mBeginTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Lowers each held collection's refCount so AssetManager can release those with no other
	/// holder, and resets mHasLoaded.
	/// </summary>
	public void Clear()
	{
		int count = mCollectDepAssets.Count;
		for (int i = 0; i < count; ++i)
		{
			mCollectDepAssets[i].refCount--;
		}
		mHasLoaded = false;
	}

	public int refCount
	{
		get
		{
			return mRefCount;
		}
		set
		{
			if (mRefCount != value)
			{
				mRefCount = value;
			}
		}
	}

	public List<AssetCollectDepEx> collectDepAssets
	{
		get
		{
			return mCollectDepAssets;
		}
	}

	public List<AssetCollectDepEx> _errorAssets
	{
		get
		{
			return mErrorAssets;
		}
	}

	public bool _error
	{
		get
		{
			// True if any collection reports an error; an empty batch has none.
			int count = mCollectDepAssets.Count;
			for (int i = 0; i < count; ++i)
			{
				if (mCollectDepAssets[i]._error)
				{
					return true;
				}
			}

			return false;
		}
	}

	public List<object> batchParams
	{
		get { return mParams; }
		set 
		{
			if (mParams != value)
			{
				mParams = value;
			}
		}
	}

	public int assetCount
	{
		get
		{
			int totalCount = 0;
			int count = mCollectDepAssets.Count;
			for (int i = 0; i < count; ++i)
			{
				totalCount += mCollectDepAssets[i].assetCount;
			}
			return totalCount;
		}
	}

	public int completeCount
	{
		get
		{
			int totalCount = 0;
			int count = mCollectDepAssets.Count;
			for (int i = 0; i < count; ++i)
			{
				totalCount += mCollectDepAssets[i].completeCount;
			}
			return totalCount;
		}
	}

	/// <summary>
	/// Call after all collections are added. If all have already finished, the batch completes here
	/// and raises its event; otherwise a later AssetCollectDepComplete sets mHasLoaded and
	/// CheckAssetReady delivers the batch.
	/// </summary>
	public void FoundComplete()
	{
		mFounded = true;
		DetectComplete();

		if (mHasLoaded)
		{
			AssetManager.instance.OnBatchDownloaded(this);

			if (null != mBatchCompleteEvent)
			{
				mBatchCompleteEvent(this);
			}
		}
	}

	public bool Contains(AssetEx asset)
	{
		int count = mCollectDepAssets.Count;
		for (int i = 0; i < count; ++i)
		{
			if (mCollectDepAssets[i].Contains(asset))
			{
				return true;
			}
		}

		return false;
	}
	// 检测是否已经完成
	public void DetectComplete()
	{
		if (!mFounded)
		{
			return;
		}

		if (!IsComplete())
		{
			return;
		}

		if (!_error)
		{
			mHasLoaded = true;
		}
		else
		{
			mHasLoaded = true;
		}
	}

	public void AssetCollectDepComplete(AssetCollectDepEx assetCollectDep)
	{
		DetectComplete();
	}

	// 是否都完成了
	private bool IsComplete()
	{

		// Returns false at the first unfinished collection. Once all are done, it updates
		// mErrorAssets to hold exactly the collections flagged with errors. An empty batch counts
		// as complete.
		AssetCollectDepEx assetCD;

		int iMax = mCollectDepAssets.Count;

		for (int i = 0; i < iMax; ++i)
		{
			assetCD = mCollectDepAssets[i];

			if (!assetCD.isDone)
			{
				return false;
			}

			if (assetCD._error)
			{
				if (!mErrorAssets.Contains(assetCD))
				{
					mErrorAssets.Add(assetCD);
				}
			}
			else
			{
				if (mErrorAssets.Contains(assetCD))
				{
					mErrorAssets.Remove(assetCD);
				}
			}
		}

		return true;

	}

	public float GetBeginTime()
	{
		return mBeginTime;
	}

	public string BatchToString()
	{
		StringBuilder sb = new StringBuilder(256);
		int count = mCollectDepAssets.Count;
		for (int i = 0; i < count; ++i)
		{
			sb.AppendLine(mCollectDepAssets[i].ToString());
		}

		return sb.ToString();
	}
}
