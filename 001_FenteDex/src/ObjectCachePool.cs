/*
 * Each key's list is kept in insert order: TryHitCache takes the newest object from the end, while
 * ShrinkCache and Update release the oldest from the front. mTotalCount counts the items across
 * all lists and changes with every add and removal. mKeys mirrors the dictionary's keys, so they
 * can be walked by index or copied while ClearCache removes entries.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象缓存池: idle objects (effect and sound GameObjects) kept by name for reuse. Each name keeps at
/// most perKeyMax objects and the pool at most totalMax; AddCache refuses more. TryHitCache takes one
/// out. Objects the pool lets go (ClearCache, ShrinkCache, ClearAllCache, or Update after they sat
/// unused for ExpireSeconds) are handed to the CacheReleaser.
/// </summary>
public class ObjectCachePool
{
	public class CacheReleaser
	{
		public delegate void ReleaseCacheHandle(object obj);

		private ReleaseCacheHandle mHandle = null;

		public void RegisterRelease(ReleaseCacheHandle handle)
		{
			// Handlers combine, so every registered handler receives each released object.
			mHandle += handle;
		}

		public void Release(object obj)
		{
			if (mHandle != null)
				mHandle(obj);
		}
	}

	private class CacheItem
	{
		public object mObject;
		/// <summary>
		/// realtimeSinceStartup at caching time, so the expiry does not depend on the time scale.
		/// </summary>
		public float mTime;
	}

	public const float ExpireSeconds = 60.0f;

	private CacheReleaser mReleaser;
	private int mPerKeyMax;
	private int mTotalMax;
	private int mTotalCount = 0;
	private Dictionary<string, List<CacheItem>> mCaches = new Dictionary<string, List<CacheItem>>();
	private List<string> mKeys = new List<string>();

	public ObjectCachePool(CacheReleaser releaser, int perKeyMax, int totalMax)
	{
		mReleaser = releaser;
		mPerKeyMax = perKeyMax;
		mTotalMax = totalMax;
	}

	public bool AddCache(string key, GameObject obj)
	{
		if (string.IsNullOrEmpty(key) || obj == null)
			return false;
		// The total limit is checked before the key is registered, so a full pool adds no new key.
		if (mTotalCount >= mTotalMax)
			return false;

		List<CacheItem> list;
		if (!mCaches.TryGetValue(key, out list))
		{
			list = new List<CacheItem>();
			mCaches.Add(key, list);
			mKeys.Add(key);
		}
		if (list.Count >= mPerKeyMax)
			return false;

		// Adding an object already cached under this key counts as success and stores nothing.
		for (int i = 0; i < list.Count; ++i)
		{
			if (ReferenceEquals(list[i].mObject, obj))
				return true;
		}

		CacheItem item = new CacheItem();
		item.mObject = obj;
		item.mTime = Time.realtimeSinceStartup;
		list.Add(item);
		++mTotalCount;
		return true;
	}

	public object TryHitCache(string key)
	{
		List<CacheItem> list;
		if (key == null || !mCaches.TryGetValue(key, out list))
			return null;

		while (list.Count > 0)
		{
			CacheItem item = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			--mTotalCount;
			Object unityObj = item.mObject as Object;
			// A destroyed Unity object tests false and is dropped here without being released;
			// other objects only need to be non-null.
			if (item.mObject != null && (unityObj == null || unityObj))
				return item.mObject;
		}
		return null;
	}

	public int GetFreeCacheCount(string key)
	{
		List<CacheItem> list;
		if (key == null || !mCaches.TryGetValue(key, out list))
			return 0;
		return list.Count;
	}

	public void ShrinkCache(string key, int count)
	{
		List<CacheItem> list;
		if (key == null || !mCaches.TryGetValue(key, out list))
			return;

		while (count > 0 && list.Count > 0)
		{
			CacheItem item = list[0];
			list.RemoveAt(0);
			--mTotalCount;
			--count;
			Release(item.mObject);
		}
	}

	public void ClearCache(string key)
	{
		List<CacheItem> list;
		if (key == null || !mCaches.TryGetValue(key, out list))
			return;

		// Releases every object of the key before dropping the key from both collections.
		ShrinkCache(key, list.Count);
		mCaches.Remove(key);
		mKeys.Remove(key);
	}

	public void ClearAllCache()
	{
		// The keys are copied first, because ClearCache removes from mKeys during the loop.
		string[] keys = mKeys.ToArray();
		for (int i = 0; i < keys.Length; ++i)
			ClearCache(keys[i]);
		mTotalCount = 0;
	}

	// 释放长时间未使用的缓存
	public void Update()
	{
		float now = Time.realtimeSinceStartup;
		for (int k = 0; k < mKeys.Count; ++k)
		{
			List<CacheItem> list = mCaches[mKeys[k]];
			// Only the front item of a list, its oldest, is checked; at most one object is
			// released per call.
			if (list.Count > 0 && now - list[0].mTime > ExpireSeconds)
			{
				CacheItem item = list[0];
				list.RemoveAt(0);
				--mTotalCount;
				Release(item.mObject);
				return;
			}
		}
	}

	private void Release(object obj)
	{
		if (mReleaser != null && obj != null)
			mReleaser.Release(obj);
	}
}
