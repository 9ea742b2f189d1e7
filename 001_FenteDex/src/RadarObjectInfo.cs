/*
 * Maintains one radar marker for a linked entity: a GameObject with a sliced sprite whose icon,
 * scale and local position follow that entity. A slot is created once by the constructor, bound
 * with SetInfo, then recycled through UnActive (marks it free, hides it, drops the entity) and
 * ReActive (rebinds, shows, re-picks the icon). OnUpdate runs with the scan radius and hides the
 * marker unless the entity is visible and a live CharacterEntity; otherwise it repositions through
 * the UIOverAllRadar instance only when the entity's x or z changed. The static scratch vector,
 * string builder and sprite list are shared by every instance, so their values only hold within
 * one call.
 */
using System.Collections.Generic;
using FenteDex;
using static xyjClient;
using UnityEngine;
using System.Text;



class RadarObjectInfo
{
	/// <summary>
	/// Becomes null after UnActive clears it, which makes AnchorIcon return early and IsUserCanSee
	/// return false.
	/// </summary>
	public EntityCL mLinkedEntity;
	private UIAtlas mAtlatResource = null;

	private GameObject mGameObject = null;
	private UISlicedSprite mIcon;
    private UIResourceManager.SpriteSet mSpriteSet = null;

	/// <summary>
	/// True only after UnActive; Init and ReActive set it back to false.
	/// </summary>
	private bool mIsFree = false;
	/// <summary>
	/// Last entity position the marker was placed for; starting at zero means an entity standing at
	/// x=0, z=0 is not repositioned on the first update.
	/// </summary>
	private Vector3 mEntityPos;

	public RadarObjectInfo(byte slot)
	{
		Init(slot);
	}

	/// <summary>
	/// Replaced by the out argument of each sprite lookup in AnchorIcon, so the initial list is not
	/// kept.
	/// </summary>
	private static List<UIResourceManager.SpriteSet> tempSprite = new List<UIResourceManager.SpriteSet>();
	private static Vector3 mTempVct3Container = new Vector3();
	private static StringBuilder mStrBuilder = new StringBuilder(20);

	public void Init(byte slot)
	{
		// The object is named after the slot, e.g. slot 7 gives "7".
		mGameObject = new GameObject(slot.ToString());
		mIsFree = false;
		mEntityPos = Vector3.zero;
	}


	public bool IsFree()
	{
		return mIsFree;
	}


	// set info
	public void SetInfo(EntityCL entity, Transform parent, int frameCount)
	{
		Transform _transform = mGameObject.transform;

		this.mLinkedEntity = entity;
		_transform.parent = parent.transform;

		mTempVct3Container.Set(0, 0, -0.1f);
		_transform.localPosition = mTempVct3Container;

		// The position set here is overwritten by OnUpdate once it repositions the marker; the
		// scale is overwritten by AnchorIcon below.
		mTempVct3Container.Set(1, 1, 0.1f);
		_transform.localScale = mTempVct3Container;

		mGameObject.layer = NGUIExTools.mUILayer;
		AnchorIcon();
	}


	public void ReActive(EntityCL entity)
	{
		mLinkedEntity = entity;
		mIsFree = false;
		if (mGameObject != null)
		{
			mGameObject.SetActive(true);
			AnchorIcon();
		}
	}


	public void UnActive()
	{
        mIsFree = true;
        if (mGameObject != null)
        {
            mGameObject.SetActive(false);
            ClearInfo();
        }
	}




	// update
	public void OnUpdate(float scanRadius,float mapOriSize,float currentZoom)
	{
        if (mGameObject == null)
        {
            return;
        }
        // Visibility is checked before the entity type, so a hidden entity is deactivated without
        // the CharacterEntity cast.
        if (!IsUserCanSee(scanRadius))
        {
            mGameObject.SetActive(false);
            return;
        }

		CharacterEntity _entity = mLinkedEntity as CharacterEntity;
		if (_entity == null || _entity.EntityIsDead())
		{
			mGameObject.SetActive(false);
			return;
		}
		if(!mGameObject.activeSelf)
		{
			mGameObject.SetActive(true);
		}
        // On platform 0 the marker stays at its current local position and only its visibility is
        // updated.
        if (Setting.Platform == 0)
        {
            return;
        }

		Vector3 _entityPos = mLinkedEntity.GetPosition();
		// Only x and z are compared, so a change in height alone, e.g. y from 0 to 5, does not
		// move the marker.
		if (mEntityPos.x != _entityPos.x || mEntityPos.z != _entityPos.z)
		{
			UIOverAllRadar radarFrame = UIOverAllRadar.GetInstance();

			if (radarFrame == null) return;

			radarFrame.ComputeEntityLocalPos(ref mTempVct3Container, mLinkedEntity);
			mTempVct3Container.z -= 0.5f;
			mGameObject.transform.localPosition = mTempVct3Container;

			// The cache is updated only after a successful placement, so a missing radar frame
			// leaves it stale and the move is retried next update.
			mEntityPos = _entityPos;
		}

	}

	public void ChangeIcon()
	{
		AnchorIcon();
	}
	
    private void AnchorIcon()
	{
        // Default scale per platform, replaced below for teleport and quest-giver icons.
        if (Setting.Platform == 0)
        {
            mTempVct3Container.Set(10, 10, 1);
        }
        else
        {
            mTempVct3Container.Set(4, 4, 1);
        }
        // Cleared before the null checks, so an early return or an unmatched type leaves an empty
        // name and no sprite is found.
        mStrBuilder.Length = 0;

		if(mGameObject == null)
		{
			return;
		}

		if (mLinkedEntity == null) 
		{
			return;
		}

		switch (mLinkedEntity.GetEntityType())
		{
			case EntityType.SimpleNpc:
				 mTempVct3Container.Set(16, 16, 1);
                mStrBuilder.Append("Radar_Icon_Teleport");
				 break;
			case EntityType.NPC:
				if (mLinkedEntity.GetNPCType() == NPCType.Monster)
				{
                    mStrBuilder.Append("Radar_Icon_Monster");
				}
				else
				{
					NPCEntity _npc = mLinkedEntity as NPCEntity;
	                // A non-NPCEntity breaks out with an empty name, which clears the icon below.
	                if (_npc == null)
	                {
	                    break;
	                }
                    else
                    {
                        // Quest-giver states take their sprite name from QuestIconManager and a
                        // larger scale, 16x14 on platform 0 and 16x16 otherwise.
                        switch (_npc.GetNpcMissionGiverState())
                        {
                            case TNPCMissionGiverState.ListHasAlreadyTakenMissions:
                            case TNPCMissionGiverState.ListHasAvailableMission:
                            case TNPCMissionGiverState.ListHasAlreadyDoneMissions:
                                {
                                    mStrBuilder.Append(QuestIconManager.GetInstance().GetQuestSymbol(_npc.GetNpcMissionGiverState()));
                                    if (Setting.Platform == 0)
                                    {
                                        mTempVct3Container.Set(16, 14, 1);
                                    }
                                    else
                                    {
                                        mTempVct3Container.Set(16, 16, 1);
                                    }
                                }
                                break;
                            default:
                                mStrBuilder.Append("Radar_Icon_NPC");
                                break;
                        }
                        break;
                    }					
				}
				break;
			case EntityType.Player:
                {
                    mStrBuilder.Append("Radar_Icon_Player");
                }
				break;
			default: break;
		}

		if (mGameObject != null)
		{
            mGameObject.transform.localScale = mTempVct3Container;
		}

        // Only the first sprite set for the name is used; a missing or empty entry leaves
        // mSpriteSet null and the icon cleared.
        UIResourceManager.instance.mSpriteMap.TryGetValue(mStrBuilder.ToString(), out tempSprite);
        if (tempSprite != null && tempSprite.Count>0)
        {
            mSpriteSet = tempSprite[ 0 ];
            UpdataSpriteIcon(null);
        }
        else
        {
            mSpriteSet = null;
            UpdataSpriteIcon(null);
        }
	}


    /// <summary>
    /// Also passed as the callback to GetResource, so it may be entered again later; the asset
    /// argument is ignored and the atlas is fetched again by name.
    /// </summary>
    private void UpdataSpriteIcon(AssetCollectDepEx assetDep)
    {
        if (mSpriteSet == null || string.IsNullOrEmpty(mSpriteSet.atlas))
        {
            mAtlatResource = null;
        }
        else
        {
            mAtlatResource = UIResourceManager.instance.GetResource<UIAtlas>(mSpriteSet.atlas, UpdataSpriteIcon);
        }

        // The sprite component is added once and reused across rebinds.
        if (mIcon == null)
        {
            mIcon = mGameObject.AddComponent<UISlicedSprite>();
        }

        if (mSpriteSet != null)
        {
            mIcon.atlas = mAtlatResource;
            mIcon.spriteName = mSpriteSet.sprite;
            mIcon.enabled = true;
        }
        else
        {
            // With no sprite set, the name and atlas are cleared but the component stays enabled.
            mIcon.spriteName = string.Empty;
            mIcon.atlas = null;
        }
    }

    /// <summary>
	/// 判断实体对象是否能被侦测到
	/// </summary>
	/// <param name="scanRadius">侦测半径</param>
	/// <returns>true代表可以被侦测到，false代表不能被侦测到</returns>
	private bool IsUserCanSee(float scanRadius)
	{
		if (mLinkedEntity == null)
		{
			return false;
		}
		else
		{
			if (mLinkedEntity.GetInstance() == null)
			{
				return false;
			}
			else 
			{
				if (mLinkedEntity.GetInstance().InstanceObject == null)
				{
					return false;
				}
                else
                {
                    if (!mLinkedEntity.GetInstance().InstanceObject.activeSelf)
                    {
                        return false;
                    }
						   if (!mLinkedEntity.DisplayInRadar)
						   {
							   return false;
						   }
                }
			}
		}
        // On platform 0 the entity must be within scanRadius of the entity with id 0, tested first
        // per axis and then by squared distance; with radius 10, offsets 6 and 9 pass the axis
        // test but 36+81=117 exceeds 100, so it is hidden.
        if (Setting.Platform == 0)
        {
            float range = scanRadius * scanRadius;
            if (mLinkedEntity == null || mLinkedEntity.GetInstance() == null)
            {
                return false;
            }
            float xOffSet;
            float zOffSet;
            float cDis;
            float xDis;
            float zDis;

            EntityCL selfEntity = EntityManager . GetInstance () . GetEntity (0) ;
            if (selfEntity != null)
            {
                xOffSet = selfEntity.GetPosition().x;
                zOffSet = selfEntity.GetPosition().z;
            }
            else
            {
                return false;
            }

            if (((xDis = System.Math.Abs((xOffSet - mLinkedEntity.GetPosition().x))) > scanRadius) ||
                ((zDis = System.Math.Abs(zOffSet - mLinkedEntity.GetPosition().z)) > scanRadius))
            {
                return false;
            }
            if ((cDis = xDis * xDis + zDis * zDis) > range)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        // On other platforms any entity passing the checks above is visible regardless of
        // distance.
        return true;
	}

	private void ClearInfo()
	{
		mLinkedEntity = null;
	}

}
