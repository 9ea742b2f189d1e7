/*
 * Plain records that describe scene resources. ResourceData gives a path and a size in bytes, and
 * GOResource forms a tree of nodes, each with its own resources and children. SceneData groups
 * preload records, two lists of dynamic node trees, a scene bundle record and a music path.
 * GameData and GameDataList map encrypted file names to files and their per-file md5 tables.
 */
using System.Collections.Generic;

public class ResourceData
{
    // Asset Path
	public string mPath;
    //资源尺寸单位 是Byte
	public int mSize;
	public ResourceType mType;
	
	/// <summary>
	/// Only path and size are set; mType keeps its default value.
	/// </summary>
	public static ResourceData Create(string path, int size)
	{
		ResourceData data = new ResourceData();
		data.mPath = path;
		data.mSize = size;
		
		return data;
	}
}

public class GOResource
{
	public string mName;
	public bool mHasResource;
	public List<GOResource> mGoChildren = new List<GOResource>();
	public List<ResourceData> mResources = new List<ResourceData>();
	
	public static GOResource Create()
	{
		GOResource go = new GOResource();
		return go;
	}
	
	/// <summary>
	/// Clears only this node's own lists; the children removed are not cleared themselves.
	/// </summary>
	public void Clear()
	{
		mGoChildren.Clear();
		mResources.Clear();
	}
	
	/// <summary>
	/// Returns the new child so the caller can fill it in place; it is already linked into
	/// mGoChildren.
	/// </summary>
	public GOResource CreateToChildren()
	{
		GOResource go = new GOResource();
		mGoChildren.Add(go);
		return go;
	}
	
	public void AddResource(string path, int size)
	{
		mResources.Add(ResourceData.Create(path, size));
	}
}

//场景数据结构
public class SceneData
{
	//预加载资源，Inspector中指定
	public List<ResourceData> mPreloadObjs = new List<ResourceData>();
	//动态资源,需要静态分析
	public List<GOResource> mDynamicObjs = new List<GOResource>();
	//动态资源(预加载，但是动态设置为不激活),需要静态分析
    public List<GOResource> mDynamicNoActiveObjs = new List<GOResource>();
	//场景打包资源(按需)
    public ResourceData mSceneData = new ResourceData();
	
	/// <summary>
	/// PlayerPrefsx的连接符号已有了_UnitySettingKeyPath_
	/// </summary>
	/// <returns>场景界面上指定的背景音乐路径Value，直接从PlayerPrefsx取出来</returns> 
	public string mMusicPath = string.Empty;
	
    public ResourceData AddPreloadResource(string path, int size)
    {
		ResourceData rd = ResourceData.Create(path, size);
        mPreloadObjs.Add(rd);
        return rd;
    }

	/// <summary>
	/// 为此场景数据动态对象列表增加一个资源节点
	/// </summary>
	/// <returns>一个资源节点</returns>
    public GOResource AddDynamicObjs()
    {
        GOResource go = GOResource.Create();
        mDynamicObjs.Add(go);
        return go;
    }
	
    public GOResource AddDynamicNoActiveObjs()
    {
        GOResource go = GOResource.Create();
        mDynamicNoActiveObjs.Add(go);
        return go;
    }
	
	//如果场景资源有变，先清除（一般在调用_GenerateResourceList之前）
    public void Clear()
    {
		// Top-level nodes are cleared before the lists are emptied; mSceneData and mMusicPath are
		// left as they are.
		foreach(GOResource go in mDynamicObjs)
		{
			go.Clear();
		}

		foreach(GOResource go in mDynamicNoActiveObjs)
		{
			go.Clear();
		}
		
		mPreloadObjs.Clear();
		mDynamicObjs.Clear();
		mDynamicNoActiveObjs.Clear();
    }          
}

public class GameData
{
	public string mFileName;
	public string mPath;
	//key为原始文件名（即未加密的文件名）,val为其对应的md5
	public Dictionary<string,string> mFileToMd5 = null;
	
	/// <summary>
	/// The md5 dictionary reference is stored as passed, not copied, and may be null.
	/// </summary>
	public static GameData Create(string fileName, string path, Dictionary<string,string> FileToMd5 = null)
	{
		GameData data = new GameData();
		data.mFileName = fileName;
		data.mPath = path;
		data.mFileToMd5 = FileToMd5;
		
		return data;
	}
}

public class GameDataList
{
	//key为加密文件名 <GameData.mFileName, GameData>
	public Dictionary<string,GameData> mGameData = new Dictionary<string,GameData>();
	
	public GameData GetData(string name)
	{
		// A missing name yields null rather than throwing, so callers must check the result.
		if(mGameData.ContainsKey(name))
			return mGameData[name];
			
		return null;
	}
	
	public void Clear()
	{
		mGameData.Clear();
	}
}
