/*
 * Holds the TextFileHolder configs loaded from one bundle, keyed by object name, behind a lazily
 * created shared instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceConfigManager
{
	protected static ResourceConfigManager mInstance;
	protected Dictionary<string, TextFileHolder> mTextFileList = new Dictionary<string, TextFileHolder>();
	public bool mConfigLoaded = false;

	public static ResourceConfigManager instance
	{
		get 
		{
			if (mInstance == null)
			{
				mInstance = new ResourceConfigManager();
			}

			return mInstance;
		}
	}

	public void Init()
	{
		Clear();
	}

	public void Clear()
	{
		mTextFileList.Clear();
		mConfigLoaded = false;
	}

	/// <summary>
	/// Adds every TextFileHolder in the bundle and skips other objects. Dictionary.Add throws on a
	/// repeated name, so loading again without Clear fails.
	/// </summary>
	public bool LoadAllConfig(AssetEx asset)
	{
		UnityEngine.Object[] objs = asset.LoadAll();
		if (objs == null)
			return false;

		for (int i = 0; i < objs.Length; ++i)
		{
			TextFileHolder txt = objs[i] as TextFileHolder;
			if (txt == null)
				continue;
			
			mTextFileList.Add(txt.name, txt);
		}

		mConfigLoaded = true;
		return true;
	}

	public TextFileHolder GetConfig(string name)
	{
		// Returns null for an unknown name instead of throwing.
		if (!mTextFileList.ContainsKey(name)) 
			return null;	
		return mTextFileList[name];
	}
}
