/*
 * Plays pooled frame-animation effects on interface objects and removes them when their lifetime
 * ends. An attach call rents a FrameFxInfo from the pool. If the effect's resource is already
 * loaded, the effect plays at once and the info goes into fxToRemove; otherwise the info waits in
 * fxWaitingResource and one load per effect name is started. OnLoadAnFx plays every waiting info
 * for the loaded name, and OnUpdate, which must be called regularly, destroys expired effects and
 * drops waiting entries that expired before their load finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FenteDex;


public class UIFrameFxManager : Singleton<UIFrameFxManager>
{
	private class FrameFxInfo : System.IDisposable, IPooledObjSupporter
	{
		public Transform mMounter;
		//in order to release the game object
		public GameObject fx = null;
		public string mFxName;
		public float mStartTime = 0;
		public float mOutTime = 0;
		public Vector3 mOffset = Vector3.zero;
		public FrameFxInfo()
		{
			Reset();
		}

		public FrameFxInfo(string fxName, Transform mounter, float lifeMax)
		{
			mFxName = fxName;
			mMounter = mounter;
			mStartTime = Time.time;
			
			if(lifeMax == -1)
			{
				mOutTime = -1;
			}
			else
			{
				mOutTime = mStartTime + lifeMax;
			}
		}

		public void SetInfo(string fxName, Transform mounter, float lifeMax, Vector3 offset)
		{
			mFxName = fxName;
			mMounter = mounter;
			mStartTime = Time.time;
			mOffset = offset;
			
			// A lifeMax of -1 means the effect never expires. Otherwise, for example, a lifeMax of
			// 2 at Time.time 10 gives an out time of 12.
			if(lifeMax == -1)
			{
				mOutTime = -1;
			}
			else
			{
				mOutTime = mStartTime + lifeMax;
			}
		}
		
		/// <summary>
		/// Returns false for -1; otherwise it returns true from the out time on, for example at
		/// 12.0 for an out time of 12.
		/// </summary>
		public bool IsOutTime()
		{
			if(mOutTime == -1)
			{
				return false;
			}
			
			float curTime = Time.time;
			if(curTime < mOutTime)
			{
				return false;
			}
			return true;
		}

		public void Reset()
		{
			mFxName = string.Empty;
			mMounter = null;
			mStartTime = 0;
			mOutTime = 0;
			fx = null;
		}

		public void Dispose()
		{

		}
	}

	private ObjectPool fxInfoPool = new ObjectPool();
	//record fx that waiting for resource loading.
	//they have to play as soon as the resource is loaded success.
	private List< UIFrameFxManager.FrameFxInfo > fxWaitingResource = new List<FrameFxInfo> ();
	/// <summary>
	/// Names of effects whose load is in progress, so that several requests for the same effect
	/// start only one load.
	/// </summary>
	private List<string> resourceLoading = new List<string> ();
	private List< UIFrameFxManager.FrameFxInfo > fxToRemove = new List< FrameFxInfo > ();

	public UIFrameFxManager()
	{
		Init();
	}

	private void Init() 
	{
		fxInfoPool.Initialize (typeof(UIFrameFxManager.FrameFxInfo), null, 16, 1024);
	}

	public void AttachFxOnGameObject(string fxName, Transform parent, float lifeMax, Vector3 offset)
	{
		FrameFx fx = GetLoadedResource (fxName);
		FrameFxInfo info = fxInfoPool.RentObject () as FrameFxInfo;
		if (info != null) 
		{
			info.SetInfo (fxName, parent, lifeMax, offset);
		} 
		else 
		{
		    return;
		}

		if (fx == null) 
		{
			fxWaitingResource.Add (info);
			// Each info waits even when a load for its effect is already in progress, because
			// OnLoadAnFx plays all waiting infos for that name.
			if (resourceLoading.Count > 0 && resourceLoading.Contains (fxName)) 
			{
				return;
			} 
			else 
			{
				resourceLoading.Add(fxName);
				UIResourceManager.instance.GetResource<FrameFx>(fxName, new AssetCollectDepEx.AssetCollectDepComplete(OnLoadAnFx));
			}
		} 
		else 
		{
			PlayAFx(fx, info);
			fxToRemove.Add(info);
		}

		return;
	}

	public void AttachFxOnWindow(string fxName, string windowName, float lifeMax, Vector3 offset)
	{
		GameUIPanelBase ui = GameUIManager.instance.GetWindow(windowName);
		if(ui != null)
		{
            GameObject go = ObjectCommon.GetChild(ui.gameObject , "Anchor/Window", true);
            if(go != null)
            {
                AttachFxOnGameObject(fxName, go.transform, lifeMax, offset);
            }
		}
	}

	public void AttachATLFxOnGameObject(string fxName, string takeName, Transform parent, float lifeMax, Vector3 offset)
	{

	}

	public void OnUpdate()
	{
		// Entries are removed in place, so the index advances only when the current entry stays.
		// Effects with a lifeMax of -1 stay in the list.
		if(fxToRemove.Count > 0)
		{
			int num = 0;
			while(num < fxToRemove.Count)
			{
				FrameFxInfo info = fxToRemove[num];
				if(info.IsOutTime() == true)
				{
					if(info.fx != null)
					{
						MonoBehaviour.Destroy(info.fx);
						fxInfoPool.GiveBackObject(info.GetHashCode());
					}
					fxToRemove.Remove(info);
				}
				else
				{
					num ++;
				}
			}
		}

		if(fxWaitingResource.Count > 0)
		{
			int num = 0;
			while(num < fxWaitingResource.Count)
			{
				FrameFxInfo info = fxWaitingResource[num];
				if(info.IsOutTime())
				{
					// An expired waiting entry also removes its name from resourceLoading, so a
					// later request for that effect starts a new load.
					if(resourceLoading.Contains(info.mFxName))
					{
						resourceLoading.Remove(info.mFxName);
					}
					fxWaitingResource.Remove(info);
					fxInfoPool.GiveBackObject(info.GetHashCode());
				}
				else
				{
					num ++;
				}
			}
		}
	}

	private FrameFx GetLoadedResource(string name)
	{
		if (string.IsNullOrEmpty (name)){
			return null;
		}

		if(UIResourceManager.instance != null)
		{
			// A resource counts as loaded once an object with that name is a child of the resource
			// manager's object and carries a FrameFx.
			GameObject res = ObjectCommon.GetChild(UIResourceManager.instance.gameObject , name);
			if(res == null){
				return null;
			}
			return res.GetComponent<FrameFx>();
		}
		return null;
	}

	private void OnLoadAnFx(AssetCollectDepEx assetDep)
	{
		if (assetDep != null && !assetDep._error)
		{
			string fxName = assetDep.GetAsset()._name;
			FrameFx loadedRes = GetLoadedResource (fxName);
			if (string.IsNullOrEmpty (fxName) || loadedRes == null) {
				return;
			}

			if (resourceLoading.Contains (fxName)) {
				resourceLoading.Remove(fxName);
			}

			for(int i = 0; i < fxWaitingResource.Count; )
			{
				FrameFxInfo info = fxWaitingResource[i];
				if(info.mFxName == fxName)
				{
					fxWaitingResource.Remove(info);
					PlayAFx(loadedRes, info);
					fxToRemove.Add(info);
				}
				else
				{
					i++;
				}
			}
		}
	}

	private void PlayAFx(FrameFx resource, FrameFxInfo info)
	{
		if (resource == null || info == null) {
			return;
		}
		//attach to the mounter;
		resource.SetParent (info.mMounter);
		UIExFrameASprite sprite = resource.CreateAFx ();
        if (sprite != null && sprite.gameObject != null)
        {
            sprite.transform.localPosition = info.mOffset;
        }
		if (sprite != null) {
			info.fx = sprite.gameObject;
			sprite.SetIntervalSec (resource.interSec);
			sprite.Play ();
		}
	}

	private string GetFxPath(string fxName)
	{
		return string.Empty;
	}

	private GameObject CreateAMTakeFx(string takeName)
	{
		//no take fx resource right now.
		return null;
	}

	private string GetGameObjectFullPath(GameObject obj)
	{
		if(obj == null)    
			return "";    
		
		Transform parent = obj.transform.parent;    
		string fullPath = "";    
		while(parent != null)    
		{    
			fullPath = string.Format("{0}/{1}", parent.name, fullPath);    
			parent = parent.parent;
		}
		// Example: "Icon" under "Window" under "Root" builds "Root/Window/" in the loop and ends
		// as "/Root/Window/Icon".
		fullPath = '/' + fullPath + obj.name;
		
		return fullPath;
 	}  
}    
