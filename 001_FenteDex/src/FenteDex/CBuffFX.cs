/*
 * BuffFX owns the pooled attached effects and an optional special effect for one buff ID.
 * BuffFXList reads a packed 64-bit value through the shared EntityCL.mUnionBF as four slots, FX1
 * to FX4, compares each with the last applied value and, on a change, removes the old buff's
 * effects and adds the new one. While the entity is not Ready, IDs are queued and RefreshAllFX
 * replays them later. OnUpdate must run each frame to count down delays and update effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using T3Sheets;

namespace FenteDex
{
	public class BuffFX
	{
		public List<AttachedFX> FXList = new List<AttachedFX>();
		public SpecialEffect mSpecialEffect = null;
		
		public short BuffID = 0;
		public short BuffIndex = -1;
	
		public BuffFX()
		{
		}
	
		/// <summary>
		/// Each effect fades over 0.1 and goes back to the pool. The special effect is stopped only
		/// when an entity is given; Reset passes null, so there only attached effects are released.
		/// </summary>
		public void Clear(CharacterEntity entity)
		{
			foreach (AttachedFX fx in FXList)
			{
				fx.Clear(0.1f);
				Singleton<CAttachedFxManager>.GetInstance().DestroyAttachedFx(fx);
			}
			FXList.Clear();
			
			if (mSpecialEffect != null && entity != null)
			{
				mSpecialEffect.Stop(entity.GetDatasetId());
			}
			
			BuffID = 0;
			BuffIndex = -1;
		}

		public void AddFX(AttachedFX fx)
		{
			FXList.Add(fx);
		}
	
		/// <summary>
		/// Effects not yet started lose the frame time from their delay and start once it reaches
		/// zero: a 0.5 delay at 60 frames a second starts after about 30 frames.
		/// </summary>
		public void UpdateFX(CharacterEntity parent)
		{
			int count = FXList.Count;
			for(int iter = 0; iter < count; ++iter)
			{
				if (FXList[iter].IsPlayingOrPlayed() == false)
				{
					FXList[iter].mPlayDelay -= Time.deltaTime;
					if (FXList[iter].mPlayDelay <= 0)
					{
						FXList[iter].Play();
					}
				}
				FXList[iter].Update(parent);
			}
		}
	}
	
	//自己加的会影响动作的BUFf
	public class BuffFXList
	{
		const int mBuffFXCount = 4;			//一个entity动态buffFx的最大数量
		private List<BuffFX> mBuffList;
		
		/// <summary>
		/// Last applied packed value, compared slot by slot with the new one.
		/// </summary>
		private UnionBuffFX mOldBuff;										//当前的buffFx状态
		private List<int> mBuffIDList;	//如果  entity没有ready，将id存起来
	
		public BuffFXList()
		{
			Init();
		}
		
		public void Init()
		{
			mBuffList = new List<BuffFX>();
			
			mOldBuff = new UnionBuffFX();
			mBuffIDList = new List<int>();
			
		
		}
		
		public void Reset()
		{
			int length = mBuffList.Count;
			for(int iter = 0; iter < length; ++iter)
			{
				mBuffList[iter].Clear(null);
			}
			mBuffList.Clear();
			mOldBuff.FXValue = 0;
			mBuffIDList.Clear();
		}
		
		public void Clear()
		{
			Reset();
		}

		public void	OnUpdate(CharacterEntity entity)
		{
			int length = mBuffList.Count;
			for(int iter = 0; iter < length; ++iter)
			{
				mBuffList[iter].UpdateFX(entity);
			}
		}
		
		//播放特效，如果已播放则不重复播放
		private bool PlayBuffFX(CharacterEntity entity, short buffID,BuffFX buff)
		{
			if(buffID == buff.BuffID)
			{
				return false;
			}
			else if(buffID == 0)
			{
				buff.Clear(entity);
				return false;
			}
			else
			{
				//清除老的buffFX
				buff.Clear(entity);
				
				buff.BuffID = buffID;

				CAttack attack = entity.GetAttack(buffID,1);
				if(attack == null)
				{
					return false;
				}

				AnimationFxSet fxEffect = attack.AttackEndFX;
				if(fxEffect == null || fxEffect.Sheet == null)
				{
					return false;
				}
				
				if(fxEffect.Sheet.AttackAnims[0] != Common.TAnimStateStateId.UnknownState)
				{
					entity.SetAnimation(fxEffect.Sheet.AttackAnims[0], WrapMode.Default, Common.EAnimCrossFadeType.Default);
				}
				
				AttachedFX.msTmpBuildInfo.Reset();
				AttachedFX.msTmpTargeterInfo.Reset();
				for(int i = 0; i < fxEffect.FX.Count; ++i)
				{
					AttachedFX attachedFx = Singleton<CAttachedFxManager>.GetInstance().CreateAttachedFx();
					// The shared static build info is reset each pass so no sheet from the
					// previous pass carries over.
					AttachedFX.msTmpBuildInfo.Reset();
					AttachedFX.msTmpBuildInfo.Sheet = fxEffect.FX[i];
					
					attachedFx.Create(entity, ref AttachedFX.msTmpBuildInfo, ref AttachedFX.msTmpTargeterInfo, AttachedFX.TAttachedFxType.StaticFx, 10);
					if(attachedFx.FX != null)
					{
						if(entity.GetSlot() == 0)
						{
							// Effects on the slot 0 entity are kept across scene loads.
							UnityEngine.Object.DontDestroyOnLoad(attachedFx.FX.InstanceObject);
						}
						buff.FXList.Add(attachedFx);
						
					}
				}
		
				entity.PlayAttachedAudio(fxEffect.Sheet.Audio, Vector3.zero);
				string specialEffectName = fxEffect.Sheet.GetSpecialEffect();
				if( (specialEffectName != null) && (specialEffectName != "") )
				{
					SpecialEffectSheet specialEffect = SheetManager.GetInstance().GetSpecialEffectSheet(specialEffectName);
					if(specialEffect != null)
					{
						buff.mSpecialEffect = SpecialEffect.GetBuiledSpecialEffect(specialEffect);	
						buff.mSpecialEffect.Play(entity.GetDatasetId());
					}
				}

				return true;
			}
		}
		
		public bool UpdateBuffFX(CharacterEntity entity, Int64 fxIds)
		{
			// Writing the packed value into the shared union exposes its four sub-values FX1 to
			// FX4.
			EntityCL.mUnionBF.FXValue = fxIds;

			for(int i = 0; i < mBuffFXCount; ++i)
			{
				switch(i)
				{
					case 0:
					{
						if(EntityCL.mUnionBF.FX1 != mOldBuff.FX1)
						{							
							//播放新的特效，不管会不会成功（比如未读buffUnion号码无数据）先播放（因为要先创建特效数组）
							RemoveBuffFx(entity, mOldBuff.FX1);
							// Remove runs first; if a slot goes from 12 to 0, buff 12 is removed
							// and adding 0 returns at once.
							AddBuffFx(entity, EntityCL.mUnionBF.FX1);
						}
						break;
					}
					
					case 1:
					{
						if(EntityCL.mUnionBF.FX2 != mOldBuff.FX2)
						{
												
							//播放新的特效，不管会不会成功（比如未读buffUnion号码无数据）先播放（因为要先创建特效数组）
							RemoveBuffFx(entity, mOldBuff.FX2);
							AddBuffFx(entity, EntityCL.mUnionBF.FX2);
						}
						break;
					}
					
					case 2:
					{
						if(EntityCL.mUnionBF.FX3 != mOldBuff.FX3)
						{							
							//播放新的特效，不管会不会成功（比如未读buffUnion号码无数据）先播放（因为要先创建特效数组）
							RemoveBuffFx(entity, mOldBuff.FX3);
							AddBuffFx(entity, EntityCL.mUnionBF.FX3);
						}
						break;
					}
					
					case 3:
					{
						if(EntityCL.mUnionBF.FX4 != mOldBuff.FX4)
						{							
							//播放新的特效，不管会不会成功（比如未读buffUnion号码无数据）先播放（因为要先创建特效数组）
							RemoveBuffFx(entity, mOldBuff.FX4);
							AddBuffFx(entity, EntityCL.mUnionBF.FX4);
						}
						break;
					}
					
					default:
					{
						break;
					}
				}
			}
			
			// Stored only after all four slots are handled, so each slot is compared with the
			// previous call's value.
			mOldBuff.FXValue = EntityCL.mUnionBF.FXValue;
			return true;
		}

		/// <summary>
		/// A fresh BuffFX has BuffID 0, so any nonzero ID passes PlayBuffFX's same-ID check; 0
		/// means no buff and is ignored.
		/// </summary>
		public bool	AddBuffFx(CharacterEntity entity, int buffID)
		{
			if(buffID == 0)
				return true;
			
			if(entity.GetEntityStatus() == EntityCL.TEntityStatus.Ready)
			{
				BuffFX tempBuff = new BuffFX();
				if(true == PlayBuffFX(entity, (short)buffID, tempBuff))
				{
					mBuffList.Add(tempBuff);
				}
			}
			else
			{
				mBuffIDList.Add(buffID);
			}
			return true;
		}
		/// <summary>
		/// Removes only the first match, from the live list when Ready and from the pending queue
		/// otherwise.
		/// </summary>
		public bool RemoveBuffFx(CharacterEntity entity,int buffID)
		{
			if(buffID == 0)
				return true;
			
			if(entity.GetEntityStatus() == EntityCL.TEntityStatus.Ready)
			{
				for(int i = 0; i<mBuffList.Count; ++i)
				{
					if(mBuffList[i].BuffID == buffID)
					{
						mBuffList[i].Clear(entity);
						mBuffList.RemoveAt(i);
						return true;
					}
				}
			}
			else
			{
				for(int i = 0; i < mBuffIDList.Count; ++i)
				{
					if(mBuffIDList[i] == buffID)
					{
						mBuffIDList.RemoveAt(i);
						return true;
					}
				}				
			}
			return false;
		}
		public void RefreshAllFX(CharacterEntity entity)
		{
			// The queue is copied and cleared first, because AddBuffFx queues the ID again if the
			// entity is still not Ready; looping over the live queue would keep growing it.
			List<int> pendingIDs = new List<int>(mBuffIDList);
			mBuffIDList.Clear();
			for(int i = 0; i < pendingIDs.Count; ++i)
			{
				AddBuffFx(entity, pendingIDs[i]);
			}
		}
	}
}
