/*
 * Lets up to 16 distinct resource keys wait for their asset load, each with up to 16 callbacks.
 * RegisterLoadingResource puts a caller in a slot that already holds its key or in a free slot,
 * and hooks that slot's DelegateAssetLoaded onto the caller's completion delegate. Once that
 * handler sees a good asset, each Update call lets every loaded slot build one instance through
 * the stored creator and hand it to one waiting callback. A slot empties when its callbacks run
 * out or after 25 seconds unloaded. Init must run before Update or registration, since the slot
 * array holds nulls until then.
 */
using Common;
using UnityEngine;

public class CSmallResourceLoadingWaiter
{
	#region Declaration
	public delegate GameObject CreateInstaceFromAsset(string key);
	public delegate void OnSmallResourceLoaded(GameObject go);
	#endregion
	
	private const int WaitingInfoMaxLimit = 16;
	private const int InstanceWaiterMaxLimit = 16;
	
	#region Class SInfo
	public class SInfo
	{
		private const float LoadTimeOutLimit = 25.0f;
		
		private string mKey;
		private OnSmallResourceLoaded[] mHandleInstanceCreated;	// Handle to be called when the Resource is loaded
		private CreateInstaceFromAsset mHandleCreator;			// Handle to be called when the Resource is loaded
		
		/// <summary>
		/// Number of filled callback entries; entries 0 to count-1 are in use.
		/// </summary>
		private int mCurrentDelegateCount;
		
		private bool isLoaded;
		private float mStartLoadingTime;
		
		public SInfo()
		{
			
		}
		
		public void Init()
		{
			mKey = string.Empty;
			mHandleInstanceCreated = new OnSmallResourceLoaded[InstanceWaiterMaxLimit];
			mHandleCreator = null;
			mCurrentDelegateCount = 0;
			isLoaded = false;
		}
		
		public void Clear()
		{
			mKey = string.Empty;
			
			mCurrentDelegateCount = 0;
			
			for(int iCounter=0; iCounter<InstanceWaiterMaxLimit; ++iCounter)
			{
				mHandleInstanceCreated[iCounter] = null;
			}
			
			mHandleCreator = null;
			
			isLoaded = false;
			mStartLoadingTime = 0.0f;
		}
		
		public bool IsEmpty()
		{
			if(string.IsNullOrEmpty(mKey))
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// An empty slot is never full, so the registration scan can still pick it.
		/// </summary>
		public bool IsFull()
		{
			if(IsEmpty() == true)
			{
				return false;
			}
			
			if(mCurrentDelegateCount < InstanceWaiterMaxLimit)
			{
				return false;
			}
			
			return true;
		}
		
		public bool IsEqual(string key)
		{
			if(string.IsNullOrEmpty(key))
			{
				return false;
			}
			
			if(key != mKey)
			{
				return false;
			}
			
			return true;
		}
		
		public bool LoadWaitingInfo(string key, CreateInstaceFromAsset handleCreator, OnSmallResourceLoaded handleOnInstanceCreated)
		{
			if(IsEmpty() != true)
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(key))
			{
				return false;
			}
			
			if(handleCreator == null)
			{
				return false;
			}
			
			if(handleOnInstanceCreated == null)
			{
				return false;
			}
			
			mKey = key;
			
			// Init and Clear both leave the creator null, so on an empty slot this += leaves
			// exactly this one creator.
			mHandleCreator += handleCreator;
			
			mHandleInstanceCreated[0] = handleOnInstanceCreated;
			mCurrentDelegateCount = 1;
			
			// Start time for the 25-second timeout checked in OnUpdate.
			mStartLoadingTime = Time.time;
			
			return true;
		}
		
		/// <summary>
		/// Adds a later caller for the same key; the first caller's creator is kept and builds the
		/// instances for everyone.
		/// </summary>
		public bool TryAddRequirer(OnSmallResourceLoaded handleOnInstanceCreated)
		{
			if(IsEmpty() == true)
			{
				return false;
			}
			
			if(IsFull() == true)
			{
				return false;
			}
			
			mHandleInstanceCreated[mCurrentDelegateCount] = handleOnInstanceCreated;
			++mCurrentDelegateCount;
			
			return true;
		}
		
		public void OnUpdate(float deltaTime)
		{
			if(IsEmpty() == true)
			{
				return;
			}
			
			if(isLoaded == false)
			{
				// Example: loading began at Time.time 10.0, so the slot is cleared at the first
				// update with Time.time at or past 35.0.
				if(Time.time >= mStartLoadingTime + LoadTimeOutLimit)
				{
					Clear();
				}
				
				return;
			}
			
			if(mCurrentDelegateCount == 0)
			{
				Clear();
				return;
			}
			
			// One callback runs per call, taken from the end: with three callbacks the next three
			// updates serve them last to first, and the fourth sees a count of zero and clears the
			// slot.
			if(mHandleInstanceCreated[mCurrentDelegateCount-1] != null)
			{
				GameObject go = null;
				if(mHandleCreator != null)
				{
					go = mHandleCreator(mKey);
				}
				mHandleInstanceCreated[mCurrentDelegateCount-1](go);
			}
			
			mHandleInstanceCreated[mCurrentDelegateCount-1] = null;
			--mCurrentDelegateCount;
		}
		
		/// <summary>
		/// Sets isLoaded only when the load is done, has no error and returned an asset; any other
		/// result leaves the slot waiting until it times out.
		/// </summary>
		public void	DelegateAssetLoaded(AssetCollectDepEx assetDep)
		{
			if(assetDep == null)
			{
				return;
			}
			
			if(assetDep.isDone == false)
			{
				return;
			}
			
			if(assetDep._error == true)
			{
				return;
			}
			
			if(assetDep.GetAsset() == null)
			{
				return;
			}
			
			isLoaded = true;
		}
	}
	#endregion
	
	/// <summary>
	/// Entries stay null until Init fills each one with a fresh SInfo.
	/// </summary>
	private SInfo[] mWaittingLine = new SInfo[WaitingInfoMaxLimit]; 
	
	public CSmallResourceLoadingWaiter()
	{
	}
	
	public void Init()
	{
		for(int iCounter=0; iCounter<WaitingInfoMaxLimit; ++iCounter)
		{
			mWaittingLine[iCounter] = new SInfo();
			mWaittingLine[iCounter].Init();
		}
	}
	
	public void Update(float deltaTime)
	{
		for(int iCounter=0; iCounter<WaitingInfoMaxLimit; ++iCounter)
		{
			if(mWaittingLine[iCounter].IsEmpty() == true)
			{
				continue;
			}
			
			mWaittingLine[iCounter].OnUpdate(deltaTime);
		}
	}
	
	public bool RegisterLoadingResource(string key, CreateInstaceFromAsset handleCreator, OnSmallResourceLoaded handleOnInstanceCreated, ref AssetCollectDepEx.AssetCollectDepComplete loadComplete)
	{
		if(string.IsNullOrEmpty(key))
		{
			return false;
		}

		SInfo info = null;
		int becomeCreating = WaitingInfoMaxLimit;
		bool isExisted = false;
		// The scan runs from high to low, so becomeCreating ends on the lowest free index. Full
		// slots are skipped, so a full slot for this key is not matched and a free slot may be
		// taken for the same key.
		for(int iCounter=WaitingInfoMaxLimit-1; iCounter>=0; --iCounter)
		{
			if(mWaittingLine[iCounter].IsFull() == true)
			{
				continue;
			}
			
			if(mWaittingLine[iCounter].IsEmpty() == true)
			{
				becomeCreating = iCounter;
			}
			else if(mWaittingLine[iCounter].IsEqual(key) == true)
			{
				info = mWaittingLine[iCounter];
				isExisted = true;
				break;
			}
		}
		
		if((isExisted == false) && (becomeCreating == WaitingInfoMaxLimit))
		{
			return false;
		}
		
		if(isExisted == false)
		{
			info = mWaittingLine[becomeCreating];
		}
		
		// Passed by ref so the handler goes onto the caller's own delegate variable. This happens
		// before the slot is filled or extended below.
		loadComplete += info.DelegateAssetLoaded;	
		
		bool rt = false;
		
		// An empty slot means this is the first caller for the key; otherwise the callback is
		// appended.
		if(info.IsEmpty() == true)
		{
			rt = info.LoadWaitingInfo(key, handleCreator, handleOnInstanceCreated);
			if(rt == false)
			{
				return false;
			}
			
			return true;
		}

		rt = info.TryAddRequirer(handleOnInstanceCreated);
		if(rt == false)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Stays true while any slot holds the key, including a loaded slot still handing out
	/// instances.
	/// </summary>
	public bool	IsResourceLoading(string key)
	{
		if(string.IsNullOrEmpty(key))
		{
			return false;
		}
		
		for(int iCounter=0; iCounter<WaitingInfoMaxLimit; ++iCounter)
		{
			if(mWaittingLine[iCounter].IsEmpty() == true)
			{
				continue;
			}
			
			if(mWaittingLine[iCounter].IsEqual(key) == true)
			{
				return true;
			}
		}
		
		return false;
	}
}
