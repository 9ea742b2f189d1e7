/*
 * Keeps a name label and optional background over one entity, looked up by slot: pets as object
 * entities, everything else as character entities. Attach binds it to an entity and decides
 * whether it is shown; Detach and SetDeleteFlag unbind it. OnUpdate hides it when the entity is
 * gone, invisible or an effect, applies auto-hide, and positions it while visible. UpdatePos
 * refreshes the label text whenever the entity's refurbish tick changes. AddHeadFx and
 * DeleteHeadFx manage one particle effect placed above the entity's head.
 */
using UnityEngine;
using FenteDex;

public class UIHeadInfoEx : MonoBehaviour
{
    private ExUIRichLabel mLabel;
    private UISlicedSprite mBackSprite;

	/// <summary>
	/// True for pets; selects GetObjEntity over GetEntity for lookups.
	/// </summary>
	public bool mIsObjEntity = false;

	public int mSlotID = 0xff;
	/// <summary>
	/// Entity refurbish tick last applied by UpdatePos; 0 means no position has been placed since
	/// Reset.
	/// </summary>
	public uint mTick = 0;
	public bool mCreated = false;
	public bool mVisible = false;
	public bool mAutoHide = false;
	/// <summary>
	/// Counts down once per OnUpdate call before auto-hide hides the label; 0 hides it at once.
	/// </summary>
	public uint mTimeToHide = 0;
	public bool mShowBack = false;
    public string mShowName;
    public bool bDeleted = false;
    public bool mIsChangeSceneClear = true;

    private float mScale;
	private float mLabelHeight;
	private bool mIsMonster = false;
    /// <summary>
    /// Set once UpdateLabel has built the label; cleared by Reset and UpdateHeadText so the next
    /// show rebuilds it.
    /// </summary>
    private bool mIsShowName = false;

    private ParticleInstance mQuestStateFx = null;

	private Vector3 tmpPosition = Vector3.zero; 
	private Vector3 tmpVector = Vector3.zero;

    /// <summary>
    /// Finds the rich label r1 and the background sprite ss1; the sprite starts active or inactive
    /// according to mShowBack.
    /// </summary>
    public void Init()
    {
        GameObject childObj = ObjectCommon.GetChild(gameObject, "r1", true);
        if (childObj != null)
        {
            mLabel = childObj.GetComponent<ExUIRichLabel>();
        }

        childObj = ObjectCommon.GetChild(gameObject, "ss1", true);
        if (childObj != null)
        {
            mBackSprite = childObj.GetComponent<UISlicedSprite>();

            childObj.SetActive(mShowBack);
        }
    }

    /// <summary>
    /// Clears binding state but keeps mIsMonster and mLabelHeight; Init is repeated so the child
    /// references are looked up again.
    /// </summary>
    private void Reset(int slot)
    {
        Init();

        mSlotID = slot;
        mIsObjEntity = false;
        mTick = 0;
        mCreated = false;
        mVisible = false;
        mAutoHide = false;
        mShowBack = false;
        mShowName = string.Empty;
        mIsShowName = false;
        mTimeToHide = 0;

        tmpVector.Set(0.0f, 0.0f, 0.0f);
    }

    public void Detach()
    {
        Reset(0xff);

        UpdateLabel();
    }

    /// <summary>
    /// Reset is given the current slot, so mSlotID must already be set. Entities that don't need a
    /// name are treated as monsters: hidden, with auto-hide at zero, so OnUpdate keeps them hidden.
    /// </summary>
    public void Attach(FenteDex.EntityCL entityCL)
    {
        SetDeleteFlag(false);
        Reset(mSlotID);

        mIsObjEntity = entityCL.IsPet();
        SetHeadText(entityCL.GetHeadBarInfo());

		mIsMonster = !entityCL.needShowName();

        if (mIsMonster)
        {
            this.Show(false, false);
            mTimeToHide = 0;
            mAutoHide = true;
        }
        else
        {
            this.Show(true, false);
        }
		
		//判断是否需要隐藏别人名字				
		if(PlayerPrefs.GetString("T3.PLAYERNAME") == false.ToString() && entityCL.IsPlayer() && entityCL.IsUser()!=true)
		{
			this.Show(false, false);
            mTimeToHide = 0;
            mAutoHide = true;
		}
    }

    /// <summary>
    /// A deleted label is always forced hidden. Any change of active state also turns the
    /// background off; UpdatePos turns it back on to match mShowBack.
    /// </summary>
    public void Show(bool show, bool force = false)
    {
        if(bDeleted)
        {
            show = false;
            force = true;
        }

        mVisible = show;
        if (show)
        {
            UpdateLabel();
        }
		  
        if (show != gameObject.activeSelf || force)
        {
            gameObject.SetActive(show);

            if (mBackSprite != null)
            {
                mBackSprite.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Marking as deleted detaches first, then forces the object inactive.
    /// </summary>
    public void SetDeleteFlag(bool del)
    {
        bDeleted = del;
        if (del)
        {
            Detach();
            Show(false, true);
        }
    }
	
    /// <summary>
    /// Clicking selects the entity as target, with the slot cast to byte; pet labels are ignored.
    /// </summary>
    public void OnClick()
    {
        if (!mIsObjEntity)
        {
            UserController controller = FenteDex.Singleton<UserController>.GetInstance();
            if (controller != null)
            {
                controller.ProcessTarget((byte)mSlotID);
            }

        }
    }

    /// <summary>
    /// Hides when the entity is gone; otherwise stores new text and clears mIsShowName so the next
    /// show rebuilds the label.
    /// </summary>
    public void UpdateHeadText()
    {
	
		FenteDex.EntityCL entity;
		if ( mIsObjEntity )
		{
			entity =  FenteDex.Singleton<EntityManager>.GetInstance().GetObjEntity(mSlotID);
		}
		else
		{
			entity =  FenteDex.Singleton<EntityManager>.Instance.GetEntity(mSlotID);
		}
	
        if (entity == null)
        {
            Show(false);
        }
        else
        {
            mIsShowName = false;

            SetHeadText(entity.GetHeadBarInfo());
        }
    }

    public void SetHeadText(string strInfo)
    {
        mShowName = strInfo;
    }

    /// <summary>
    /// Runs at most once until mIsShowName is cleared. Sizes the background to the label width plus
    /// 10 and the label height, so a 90 wide label gets a 100 wide half-transparent backing.
    /// </summary>
    private void UpdateLabel()
    {
        if(mIsShowName)
        {
            return;
        }

        mIsShowName = true;
        mLabel.lineInterval = 0;
        mLabel.text = string.Empty; 
        mLabel.text = mShowName;
        mLabelHeight = mLabel.GetShowHeight();
        
        if (mBackSprite != null)
        {
            tmpVector.Set((float)(mLabel.GetShowWidth() + 10), mLabelHeight, 1.0f);
            mBackSprite.transform.localScale = tmpVector;
            mBackSprite.pivot = UIWidget.Pivot.Top;
            mBackSprite.alpha = 0.5f;
        }
    }

    /// <summary>
    /// Skips the update when the entity reports no change and the tick matches; the first placement
    /// after Reset uses GetHeadBarPosNow instead.
    /// </summary>
    private void UpdatePos(FenteDex.EntityCL pEntity)
	{
        bool dirt = true;
        uint refurbishTick = pEntity.GetRefurbishTick();
		if(mTick != 0)
		{
			tmpPosition = pEntity.GetHeadBarPos(ref dirt);
			if(!dirt && mTick == refurbishTick)
			{
				return ;
			}
		}
		else
		{
			tmpPosition= pEntity.GetHeadBarPosNow();
		}

        if (mTick != refurbishTick)
        {
            // A new tick also pulls the label text straight from the entity.
            mLabel.text = pEntity.GetHeadBarInfo();

            mTick = refurbishTick;
        }

        mScale = UIRoot.mScale;

            // Shifts down by the screen height and up by the label height, scales to UI units,
            // then truncates to whole units.
            tmpPosition.y = tmpPosition.y - UIRoot.mScreenHeight + mLabelHeight;
            tmpPosition *= mScale;
            tmpPosition.z = 0.0f;

				if (mBackSprite != null && mBackSprite.gameObject.activeSelf != mShowBack)
				{
					mBackSprite.gameObject.SetActive(mShowBack);
				}
				
                tmpPosition.x = (int)tmpPosition.x;
                tmpPosition.y = (int)tmpPosition.y;
                tmpPosition.z = (int)tmpPosition.z;

                transform.localPosition = tmpPosition;
    }

    /// <summary>
    /// Passes the effect to FxManager.AddFX with zero delay and drops the reference.
    /// </summary>
    public void DeleteHeadFx()
    {
        if (mQuestStateFx != null)
        {
                Singleton<FxManager>.GetInstance().AddFX(mQuestStateFx, 0.0f);
                mQuestStateFx = null;
        }
    }

    /// <summary>
    /// Places a named effect above an NPC; slots that don't hold an NPC get none.
    /// </summary>
    public void AddHeadFx(string fxName)
    {
        NPCEntity targetEntity = Singleton<EntityManager>.GetInstance().GetEntity(mSlotID) as NPCEntity;

        if (targetEntity == null)
        {
            return;
        }

        //取得自身身高，作为偏移.
        float height = 0.0f;
        // Height comes from the character controller, else twice the box collider's y size; with
        // neither, no effect is placed.
        if (targetEntity.GetInstance().CharacterController != null)
        {
            height = targetEntity.GetInstance().CharacterController.height;
        }
        else if( targetEntity.GetInstance().Boxcollider != null)
        {
            height = targetEntity.GetInstance().Boxcollider.size.y * 2f;
        }
        else
        {
            return;
        }


        // A shown name raises the effect per line: height 2 with two lines gives 2 + 0.6 + 0.8 =
        // 3.4 instead of 3.2.
        float newY = height + 1.2f;

        //如果有名字，则加上名字的高度.
        if (mLabel != null && mLabel.GetRichLineList() != null && mLabel.GetRichLineList().GetLineCount() != 0)
        {
            newY = height + 0.6f + mLabel.GetRichLineList().GetLineCount() * 0.4f;
        }

        // An effect already named fxName is kept; any other is passed to AddFX before the new one
        // is created.
        if (mQuestStateFx != null)
        {
            //如果要设置的和现在一样，什么都不做.
            if (mQuestStateFx.InstanceObject != null && mQuestStateFx.InstanceObject.name == fxName)
            {
                return;
            }

            Singleton<FxManager>.GetInstance().AddFX(mQuestStateFx, 0.0f);
            mQuestStateFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(fxName, targetEntity.GetInstance().Pos, 10, false);

            if (mQuestStateFx != null)
            {
                Transform fxBind = mQuestStateFx.InstanceObject.gameObject.transform;

                // Parenting to the entity's transform keeps the effect moving with it.
                fxBind.parent = targetEntity.GetInstance().GetTransform();
                fxBind.localPosition = new Vector3(0.0f, newY, 0.0f);
                mQuestStateFx.Play();
            }
        }
        else
        {
            mQuestStateFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(fxName, targetEntity.GetInstance().Pos, 10, false);

            if (mQuestStateFx != null)
            {
                Transform fxBind = mQuestStateFx.InstanceObject.gameObject.transform;

                fxBind.parent = targetEntity.GetInstance().GetTransform();
                fxBind.localPosition = new Vector3(0.0f, newY, 0.0f);
                mQuestStateFx.Play();
            }
        }
    }

    /// <summary>
    /// Hides when there is no label, no entity, an invisible entity or an effect entity.
    /// </summary>
    public void OnUpdate()
    {
        if (mLabel == null)
        {
            Show(false);
            return;
        }

		FenteDex.EntityCL entity;
		if ( mIsObjEntity )
		{
			entity = FenteDex.Singleton<EntityManager>.GetInstance().GetObjEntity(mSlotID);
		}
		else
		{
			entity = FenteDex.Singleton<EntityManager>.Instance.GetEntity(mSlotID);
		}
	
        if (entity == null)
        {
            Show(false);
            return;
        }
		if (!entity.IsVisible || entity.GetEntityType() == EntityType.FX)
		{
			Show(false);
            return;
		}

	    // Monster labels are shown here only with the debug flag; auto-hide can still hide them in
	    // the same call.
	    if( !mIsMonster || xyjClient.Setting.DebugFlg)
	    {
	        Show(true);
	    }
        if (mAutoHide)
        {
            if (mTimeToHide == 0)
            {
                Show(false);
            }
            else
            {
                mTimeToHide--;
            }
		}

        if (!mVisible)
        {
            return;
        }

        UpdatePos( entity );
    }
}
