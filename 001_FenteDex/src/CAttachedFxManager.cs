/*
 * Singleton that rents AttachedFX objects from one pool, set up with the arguments 20 and 400, and
 * gives each one back by its hash code.
 */
using Common;
using FenteDex;


public class CAttachedFxManager : Singleton<CAttachedFxManager>
{
	private ObjectPool mAttachedFxPool = new ObjectPool();
	
	public CAttachedFxManager()
	{
		mAttachedFxPool.Initialize(typeof(AttachedFX), null, 20, 400);
	}
	
	public AttachedFX	CreateAttachedFx()
	{
		return mAttachedFxPool.RentObject() as AttachedFX;
	}
	
	public void		DestroyAttachedFx(AttachedFX afx)
	{
		mAttachedFxPool.GiveBackObject(afx.GetHashCode());
	}
}
