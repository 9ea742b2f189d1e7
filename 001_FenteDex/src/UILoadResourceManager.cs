/*
 * Keeps a reference-counted list of loaded UI resources keyed by path, each record optionally
 * holding a texture or audio clip that can also be found by name. AddResourceInfo creates a record
 * or raises the count of an existing one, and AddRefCount and CutRefCount adjust the count. Remove
 * drops a record and adds to the shared UIResourceManager.mNeedUnloadResouce counter. CutRefCount
 * never removes anything, so the caller decides when to call Remove.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceInfo
{
	public string mPath;
	public string mName;
	public int mRefCount;
    public Texture mTexture;
    public AudioClip mAudioClip;
}

//用于记录资源加载信息
public class UILoadResource
{
    /// <summary>
    /// Every lookup scans this list in order; it holds at most one record per path because
    /// AddResourceInfo reuses an existing match.
    /// </summary>
    private List<ResourceInfo> mReourceList = new List<ResourceInfo>();
   
    public void AddRefCount(string path)
    {
        ResourceInfo resInfo = GetResourceInfo(path);
        if (resInfo == null)
            return;

        resInfo.mRefCount++;
    }

    /// <summary>
    /// Returns the record so the caller can check mRefCount; the count can reach zero or go
    /// negative without the record leaving the list.
    /// </summary>
    public ResourceInfo CutRefCount(string path)
    {
        ResourceInfo resInfo = GetResourceInfo(path);
        if (resInfo == null)
            return resInfo;

        resInfo.mRefCount--;

        return resInfo;
    }

    /// <summary>
    /// Records not in the list are ignored. Clearing a texture adds 10 and clearing an audio clip
    /// adds 2 to the shared counter, so a record holding both adds 12.
    /// </summary>
    public void Remove(ResourceInfo resInfo)
    {
        if (mReourceList.Contains(resInfo))
        {
            //释放
            if (resInfo.mTexture != null)
            {
                resInfo.mTexture = null;

                UIResourceManager.mNeedUnloadResouce += 10;
            }
            if (resInfo.mAudioClip != null)
            {
                resInfo.mAudioClip = null;

                UIResourceManager.mNeedUnloadResouce += 2;
            }

            mReourceList.Remove(resInfo);
        }
    }

    /// <summary>
    /// A second call with the same path returns the same record with mRefCount 2, and the name
    /// passed that time is ignored.
    /// </summary>
    public ResourceInfo AddResourceInfo(string path, string name)
    {
        ResourceInfo resInfo = GetResourceInfo(path);
        if (resInfo != null)
        {
            resInfo.mRefCount++;
            return resInfo;
        }

        resInfo = new ResourceInfo();
        resInfo.mPath = path;
        resInfo.mName = name;
        resInfo.mRefCount = 1;
        mReourceList.Add(resInfo);

        return resInfo;
    }

    public ResourceInfo GetResourceInfo(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        for (int i = 0; i < mReourceList.Count; ++i)
        {
            ResourceInfo resInfo = mReourceList[i];
            if ((string.Equals(path, resInfo.mPath)))
            {
                return resInfo;
            }
        }

        return null;
    }

	public bool Contains(string path)
	{
		if (string.IsNullOrEmpty(path))
			return false;
		
		for (int i = 0; i < mReourceList.Count; ++i)
		{
			ResourceInfo resInfo = mReourceList[i];
			if ((string.Equals(path, resInfo.mPath)))
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Matches on mName, not mPath, and returns the first record with that name, whose texture may
    /// still be null.
    /// </summary>
    public Texture GetTexture(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        for (int i = 0; i < mReourceList.Count; ++i )
        {
            ResourceInfo resInfo = mReourceList[i];
            if ((string.Equals(name, resInfo.mName)))
            {
                return resInfo.mTexture;
            }
        }

        return null;
    }

    public AudioClip GetAudioClip(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        for (int i = 0; i < mReourceList.Count; ++i)
        {
            ResourceInfo resInfo = mReourceList[i];
            if ((string.Equals(name, resInfo.mName)))
            {
                return resInfo.mAudioClip;
            }
        }

        return null;
    }
}

public class RemoveAtlasInfo
{
    public int count = 0;
    public float time = float.MaxValue;
}
