/*
 * Holds an item soul's current value, state and level, its previous value and state, and a
 * quality. Both constructors make the previous value and state equal to the current ones and set
 * quality to zero. Only Set can make them differ or give a nonzero quality.
 */
using UnityEngine;
public class ItemSoul
{
    private int mValue;
    private Common.TItemSoulState mState;
	private int mOldValue;
	
	private Common.TItemSoulState mOldState;
	 private int mLevel;
	 public ItemSoul(int value, Common.TItemSoulState state, int level)
    {
        mValue=value;
        mOldValue=value;
        mState=state;
		mOldState=state;
        mLevel=level;
        
		mQuality=0;
    }
	
	/// <summary>
	/// Defaults to value 0, UnKnown state and level 21.
	/// </summary>
	public ItemSoul()
    {
        mValue=0;
        
        mOldValue=0;
        
        mState=Common.TItemSoulState.UnKnown;
		mOldState=Common.TItemSoulState.UnKnown;
        
		mLevel=21;
		
		
		mQuality=0;
    }
	
	/// <summary>
	/// Overwrites all six fields. The previous value and state come from the caller, not from the
	/// current fields.
	/// </summary>
	public void Set(int value ,Common.TItemSoulState state,int level,int oldValue,Common.TItemSoulState oldState,int quality)
	{
		mValue = value;
		mOldValue = oldValue;
		mState =state;
		mOldState = oldState;
		mLevel =level;
		mQuality = quality;
	}
	
	public int GetValue()
	{
		return mValue;
	}
	
	public Common.TItemSoulState GetState()
	{
		return mState;
	}
	
	public int GetLevel()
	{
		return mLevel;
	}
	
	public Common.TItemSoulState GetOldState()
	{
		return mOldState;
	}
	
	public int GetOldValue()
	{
		return mOldValue;
	}
	
	public int GetQuality()
	{
		return mQuality;
	}
	private int mQuality;
}
