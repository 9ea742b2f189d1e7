/*
 * Groups are built in steps. SetAsset takes the main bundle, SetDepSize sizes the dependency
 * array, and AddDep fills each slot; each of these adds one reference to the bundle it stores.
 * CreateEnd then turns on completion checking, and every later AssetComplete call rechecks the
 * whole group. Finish records whether any member failed and notifies AssetManager, and
 * FireComplete runs the handlers at most once until Clear resets the group for reuse.
 * completeCount and progress read the members live, so they change while the bundles download.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 资源组: a bundle together with the bundles it depends on. Each member bundle is referenced
/// (refCount) while the group holds it; Clear lets them go. Once creation has ended (CreateEnd) and
/// every member is done, AssetManager.OnAssetDepDownloaded runs and the mLoadedCompleteHandler
/// handlers fire. A group whose members were all done already when it was created fires on the
/// next frame, so handlers added right after creation still run.
/// </summary>
public class AssetCollectDepEx
{
	public delegate void AssetCollectDepComplete(AssetCollectDepEx assetCollectDep);

	public AssetCollectDepComplete mLoadedCompleteHandler;

	protected string mUrl = string.Empty;
	protected AssetEx mAsset = null;
	protected AssetEx[] mDeps = null;
	protected int mRefCount = 0;
	protected bool mCreateEnd = false;
	protected bool mDone = false;
	protected bool mFired = false;
	protected bool mError = false;
	protected List<object> mParams = new List<object>();

	public string url
	{
		get { return mUrl; }
		set { mUrl = value; }
	}

	public List<object> depParams
	{
		get { return mParams; }
		set { mParams = value; }
	}

	public int refCount
	{
		get { return mRefCount; }
		set { mRefCount = value; }
	}

	public bool RemoveQuickly
	{
		set
		{
			if (mAsset != null)
				mAsset.RemoveQuickly = value;
			if (mDeps != null)
			{
				for (int i = 0; i < mDeps.Length; ++i)
				{
					if (mDeps[i] != null)
						mDeps[i].RemoveQuickly = value;
				}
			}
		}
	}

	public bool isDone
	{
		get { return mDone; }
	}

	public bool _error
	{
		get { return mError; }
	}

	public int assetCount
	{
		// The main slot is always counted, even when mAsset is null; with 3 dependency slots this
		// gives 4.
		get { return 1 + (mDeps != null ? mDeps.Length : 0); }
	}

	public int completeCount
	{
		get
		{
			int count = (mAsset != null && mAsset.isDone) ? 1 : 0;
			if (mDeps != null)
			{
				for (int i = 0; i < mDeps.Length; ++i)
				{
					if (mDeps[i] != null && mDeps[i].isDone)
						++count;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Averages member progress over assetCount, where an empty slot adds nothing but still counts
	/// in the divisor: main at 1.0 and one of two deps at 0.5 gives 1.5 / 3 = 0.5.
	/// </summary>
	public float progress
	{
		get
		{
			if (mDone)
				return 1.0f;
			float total = (mAsset != null) ? mAsset.progress : 0.0f;
			if (mDeps != null)
			{
				for (int i = 0; i < mDeps.Length; ++i)
				{
					if (mDeps[i] != null)
						total += mDeps[i].progress;
				}
			}
			return total / assetCount;
		}
	}

	public AssetEx GetAsset()
	{
		return mAsset;
	}

	public AssetEx[] GetDeps()
	{
		return mDeps;
	}

	public void SetAsset(AssetEx asset)
	{
		mAsset = asset;
		if (asset != null)
			++asset.refCount;
	}

	/// <summary>
	/// Must come before AddDep, which ignores any index outside the size given here.
	/// </summary>
	public void SetDepSize(int size)
	{
		mDeps = new AssetEx[size];
	}

	public void AddDep(AssetEx asset, int index)
	{
		// An index out of range, or a call made before SetDepSize, is ignored and takes no
		// reference.
		if (mDeps == null || index < 0 || index >= mDeps.Length)
			return;
		mDeps[index] = asset;
		if (asset != null)
			++asset.refCount;
	}

	public bool Contains(AssetEx asset)
	{
		if (asset == null)
			return false;
		if (mAsset == asset)
			return true;
		if (mDeps != null)
		{
			for (int i = 0; i < mDeps.Length; ++i)
			{
				if (mDeps[i] == asset)
					return true;
			}
		}
		return false;
	}

	// 组内某个资源下载完成
	public void AssetComplete(AssetEx asset)
	{
		// Before CreateEnd the group may still lack members, so early completions are ignored, and
		// a finished group never finishes twice. The asset argument is not examined; each call
		// checks every member.
		if (!mCreateEnd || mDone)
			return;
		if (AllMembersDone())
		{
			Finish();
			FireComplete();
		}
	}

	// 组创建完毕,开始检测
	public void CreateEnd()
	{
		mCreateEnd = true;
		if (mDone)
			return;
		if (AllMembersDone())
		{
			Finish();
			// Handlers are not fired during the caller's own CreateEnd call. The main bundle's
			// Update fires them instead, so a handler attached right after CreateEnd still runs.
			if (mAsset != null)
				mAsset.DeferCollectComplete(this);
			else
				FireComplete();
		}
	}

	public void LoadAll()
	{
		if (mAsset != null)
			mAsset.LoadAll();
		if (mDeps != null)
		{
			for (int i = 0; i < mDeps.Length; ++i)
			{
				if (mDeps[i] != null)
					mDeps[i].LoadAll();
			}
		}
	}

	// 释放对组内资源的引用
	public void Clear()
	{
		// Returns the one reference per member taken by SetAsset and AddDep. It then resets every
		// flag and drops the handlers, so the object can hold another group.
		if (mAsset != null)
			--mAsset.refCount;
		if (mDeps != null)
		{
			for (int i = 0; i < mDeps.Length; ++i)
			{
				if (mDeps[i] != null)
					--mDeps[i].refCount;
			}
		}
		mAsset = null;
		mDeps = null;
		mDone = false;
		mFired = false;
		mError = false;
		mCreateEnd = false;
		mLoadedCompleteHandler = null;
	}

	public void FireComplete()
	{
		// Guards against a second firing, from the deferred queue or a direct call, until Clear
		// resets mFired.
		if (mFired)
			return;
		mFired = true;
		if (mLoadedCompleteHandler != null)
			mLoadedCompleteHandler(this);
	}

	protected bool AllMembersDone()
	{
		// A missing main bundle or an unfilled dependency slot counts as not done, so a group with
		// an empty slot never finishes.
		if (mAsset == null || !mAsset.isDone)
			return false;
		if (mDeps != null)
		{
			for (int i = 0; i < mDeps.Length; ++i)
			{
				if (mDeps[i] == null || !mDeps[i].isDone)
					return false;
			}
		}
		return true;
	}

	protected void Finish()
	{
		mDone = true;
		// This runs only after AllMembersDone, so mAsset and every slot are non-null here. One
		// member's error marks the whole group as failed, but the group still counts as done.
		mError = !string.IsNullOrEmpty(mAsset.error);
		if (mDeps != null)
		{
			for (int i = 0; i < mDeps.Length; ++i)
			{
				if (!string.IsNullOrEmpty(mDeps[i].error))
					mError = true;
			}
		}
		AssetManager.instance.OnAssetDepDownloaded(mUrl, this);
	}

	public override string ToString()
	{
		return mUrl;
	}
}
