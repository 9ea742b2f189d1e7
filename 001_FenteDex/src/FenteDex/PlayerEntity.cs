/*
 * Represents a player character on top of CharacterEntity. It takes race, sex and role together
 * with a CharacterSheet to choose meshes, weapons, bones, scales and icons, and builds the visible
 * model through mCharacterSpawn. That build runs on load-complete callbacks: OnCharacterGenerate
 * registers OnCharacterCreated, and each handler unregisters itself when it runs. The class also
 * keeps up to two pet entities, one owned and one borrowed, which it creates, refreshes or removes
 * from a packed 64-bit value. Mounting and unmounting move the entity and its collider up or down
 * by the shared fly height. The nested PlayerAudioSource hands out eight AudioSource components
 * grouped into slot ranges.
 */
using System;
using System.Collections.Generic;
using Common;
using ZenraLix;
using T3Sheets;
using UnityEngine;


#region Player Entity
namespace FenteDex
{
    public class PlayerEntity : CharacterEntity
    {
        /// <summary>
        /// Holds the AudioSource components added to one player's instance object. Init must bind
        /// the player before AttachAudioSource can add anything, and Reset unbinds it and forgets
        /// the components.
        /// </summary>
        public class PlayerAudioSource
        {
            /// <summary>
            /// Values are slot indices into the source list. FXSta..FxStaEnd is the inclusive range
            /// 0–1, FXHit..FxHitEnd is 2–6, and Other is 7. Nb_AudioSourceCount is the total of 8,
            /// and None equals it, so asking for None hits the count check and returns null.
            /// </summary>
            public enum TPlayerAudioSourceType : int
            {
                FXSta = 0,      // 0
                FxStaEnd = 1,   // 1
                FXHit = 2,
                FxHitEnd = 6,
                Other = 7,
                Nb_AudioSourceCount = 8,
                None = Nb_AudioSourceCount
            }
            PlayerEntity player;
            List<AudioSource> audioSource;
            public PlayerAudioSource()
            {
                audioSource = new List<AudioSource>();
            }

            public void Init(PlayerEntity entity)
            {
                // Only the references are dropped here. Components added by an earlier
                // AttachAudioSource stay on their GameObject.
                audioSource.Clear();
                player = entity;
            }

            public void Reset()
            {
                audioSource.Clear();
                player = null;            
            }

            /// <summary>
            /// Adds exactly Nb_AudioSourceCount (8) components, so list index i matches enum value
            /// i. It does nothing without a bound player or a live instance object. Calling it
            /// twice appends 8 more, and rentals keep using the first 8.
            /// </summary>
            public void AttachAudioSource()
            {
                if (player == null)
                {
                    return;
                }
                if (player.GetInstance() != null && player.GetInstance().InstanceObject != null)
                {
                    for (int i = 0; i < (int)TPlayerAudioSourceType.Nb_AudioSourceCount; ++i )
                    {
                        AudioSource source = player.GetInstance().InstanceObject.AddComponent<AudioSource>();
                        // Below this distance a 3D AudioSource plays at full volume before
                        // attenuation begins.
                        source.minDistance = 10.0f;
                        audioSource.Add(source);
                    }
                }
            }

            /// <summary>
            /// For a group type it returns the first idle source in that range. If every source in
            /// the range is playing, it picks one at random and reuses it. Other types map straight
            /// to their index, and a list too short for the requested index yields null.
            /// </summary>
            public AudioSource RentAnAudioSource(TPlayerAudioSourceType type)
            {   
                if (audioSource == null || audioSource.Count <= (int)type)
                {
                    return null;
                }

                if (type == TPlayerAudioSourceType.FXSta)
                {
                    for (int i = (int)TPlayerAudioSourceType.FXSta; i <= (int)TPlayerAudioSourceType.FxStaEnd; ++i)
                    {
                        if (audioSource[i] != null && !audioSource[i].isPlaying)
                        {
                            return audioSource[i];
                        }
                    }
                    // The int overload of Random.Range excludes its maximum, hence the +1.
                    // Range(0, 2) returns 0 or 1.
                    int rd = UnityEngine.Random.Range((int)TPlayerAudioSourceType.FXSta, (int)TPlayerAudioSourceType.FxStaEnd + 1);
                    return audioSource[rd];
                }
                else if (type == TPlayerAudioSourceType.FXHit)
                {
                    for (int i = (int)TPlayerAudioSourceType.FXHit; i <= (int)TPlayerAudioSourceType.FxHitEnd; ++i)
                    {
                        if (audioSource[i] != null && !audioSource[i].isPlaying)
                        {
                            return audioSource[i];
                        }
                    }
                    // With all five hit sources busy, Range(2, 7) picks one of slots 2–6 to reuse.
                    int rd = UnityEngine.Random.Range((int)TPlayerAudioSourceType.FXHit, (int)TPlayerAudioSourceType.FxHitEnd + 1);
                    return audioSource[rd];
                }
                // Reached by FxStaEnd, FxHitEnd and Other, which index their own slot without any
                // busy check. For example, Other returns audioSource[7].
                return audioSource[(int)type];
            }
        }
        /// <summary>
        /// These are the pet entities spawned for this player: the player's own pet from the low 32
        /// bits and a borrowed one from the high 32 bits of the pet property. Both are removed
        /// again through EntityManager by slot.
        /// </summary>
        PetEntity mMinePet = null;
        PetEntity mBorrowedPet = null;
        /// <summary>
        /// When true, slot 0 rules no longer apply to hiding: isHideMeshFx stays true for other
        /// slots as well, and the flag is passed on to CreateWithConfig.
        /// </summary>
        protected bool mIsLoadAllAnim = false;
        #region Player Properties
        public Common.ERace mPlayerRace = Common.ERace.NoRace;
        public Common.ESex mPlayerSex = Common.ESex.NoSex;
        public Common.ERole mPlayerRole = Common.ERole.FeiYu;


        #endregion


        #region Setter and Getter
        public bool LoadAllAnim { set { mIsLoadAllAnim = value; } }
        #endregion

        public PlayerEntity()
            : base()
        {


        }

        /// <summary>
        /// The base class initializes first, and then the player fields return to their defaults.
        /// </summary>
        public override void Init()
        {
            base.Init();
            InitCommon();
        }

        /// <summary>
        /// Only the main client resets the spawn helper. The player fields return to their defaults
        /// in every case.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            if (Global.IsMainClient())
            {
                if (mCharacterSpawn != null)
                {
                    mCharacterSpawn.Reset();
                }
            }
            InitCommon();

        }

        /// <summary>
        /// Init and Reset share this step, so a pooled PlayerEntity starts with no race, no sex,
        /// the FeiYu role and partial animation loading.
        /// </summary>
        void InitCommon()
        {
            mPlayerRace = Common.ERace.NoRace;
            mPlayerSex = Common.ESex.NoSex;
            mPlayerRole = Common.ERole.FeiYu;
            mIsLoadAllAnim = false;
        }

        #region CharacterEntity的interface & virtual method

        public override EntityType GetEntityType()
        {
            return EntityType.Player;
        }

        /// <summary>
        /// LogicBuild always runs. Robots stop there and report success without building any model.
        /// </summary>
        public override bool BuildEntity(byte slot, T3Sheets.EntitySheet entitySheet)
        {
            LogicBuild(slot, entitySheet);
            if (Global.IsRobot())
            {
                return true;
            }
            return EngineBuild();
        }

        /// <summary>
        /// Fills model and asset names from the CharacterSheet and sets the default clothes. It
        /// then registers every non-empty weapon entry that resolves to an ItemSheet as a default
        /// weapon, skipping names that do not resolve, before the base engine build runs. It
        /// returns false when mSheet is not a CharacterSheet or when the base build fails.
        /// </summary>
        public override bool EngineBuild()
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            if (sheet == null)
            {
                return false;
            }
            mDisplayInRadar = true;
            mModelName = sheet.mShowName;
            mResourceName = sheet.mMeshName;
            mAssetPath = sheet.mAssetPath;
            mAnimConfig = sheet.mAnimConfig;
            mOrg = 0f;

            mVpInfo.SetDefaultClothe(sheet.mMeshName, sheet.mColorName);
            if (sheet.mWeapons != null)
            {
                int len = sheet.mWeapons.Length;
                for (int i = 0; i < len; i++)
                {
                    if (sheet.mWeapons[i] != null && sheet.mWeapons[i] != string.Empty)
                    {
                        ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(sheet.mWeapons[i]);
                        if (itemSheet == null)
                        {
                            continue;
                        }
                        mVpInfo.SetDefaultWeapon(itemSheet);
                    }
                }
            }

            bool result = base.EngineBuild();
            if (!result)
            {
                return false;
            }

            return true;
        }

        //创建实体表现


        public override void OnEntityShow()
        {
            base.OnEntityShow();
            AddHeadBar();
        }


        public override void SetEntityComponent()
        {
            base.SetEntityComponent();
        }

        /// <summary>
        /// Translates the logical bone into the sheet's bone name, then looks that name up on the
        /// instance. It returns 0xff when mSheet is not a CharacterSheet.
        /// </summary>
        public override int GetBoneIDByName(T3Sheets.FxStickMode.TStickBone logicboneName)
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            if (sheet == null)
            {
                return 0xff;
            }
            string boneName = sheet.GetBoneName(logicboneName);
            return GetInstance().GetBoneIDByName(boneName);
        }

        public override Transform GetBoneByName(T3Sheets.FxStickMode.TStickBone logicBoneName)
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            if (sheet == null)
            {
                return null;
            }
            string boneName = sheet.GetBoneName(logicBoneName);
            return GetInstance().GetBoneByName(boneName);
        }

        /// <summary>
        /// Only Female selects the female value, so NoSex falls back to the male scale. The same
        /// rule applies to the atlas, icon and offset getters below.
        /// </summary>
        public override float GetScaleRef()
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            if (mPlayerSex == ESex.Female)
            {
                return sheet.FemaleScale;
            }
            return sheet.MaleScale;
        }

        public string GetHalfAtlas()
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            if (sheet == null)
            {
                return string.Empty;
            }
            if (mPlayerSex == ESex.Female)
            {
                return sheet.mFemaleHalfAtlas;
            }
            return sheet.mMaleHalfAtlas;
        }

        public virtual string GetHalfIcon()
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            if (sheet == null)
            {
                return string.Empty;
            }
            if (mPlayerSex == ESex.Female)
            {
                return sheet.mFemaleHalfIcon;
            }
            return sheet.mMaleHalfIcon;
        }

        public override float GetHeadOffSetRef()
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            if (mPlayerSex == ESex.Female)
            {
                return sheet.FemaleOffset;
            }
            return sheet.MaleOffset;
        }

        /// <summary>
        /// Unlike the other getters, this reads the sheet by mSheetId through SheetManager. It also
        /// tests for Male, so NoSex gets the female head icon. The icon name is wrapped in the
        /// fixed tag format.
        /// </summary>
        public override string GetHeadIconImg()
        {
            CharacterSheet sheet = SheetManager.GetInstance().GetCharacterSheet(mSheetId.ID);
            if (sheet == null)
            {
                return string.Empty;
            }
            string icon = string.Empty;
            if (mPlayerSex == ESex.Male)
            {
                icon = sheet.mMaleHeadIcon;
            }
            else
            {
                icon = sheet.mFemaleHeadIcon;
            }
            string iconImg = string.Format("<I=0,96,96,0>{0}</I>", icon);
            return iconImg;
        }
        #endregion
        #region CharacterSpawn中的委托函数
        // 角色创建
        public override void OnCharacterCreated()
        {
            // Unregistering first stops a later load completion from running this handler again.
            // If the instance object is still missing, it logs a warning and returns before the
            // base setup, layer change and head refresh.
            mCharacterSpawn.UnRegisterLoadCompleteEvent(OnCharacterCreated);

            SetEntityComponent();

            if (GetInstance().InstanceObject == null)
            {
                Debug.LogWarning("OnCharacterCreated InstanceObject + SLOT" + mSlot);
                return;
            }

             base.OnCharacterCreated();

            GetInstance().InstanceObject.layer = LayerMask.NameToLayer("SPC"); //绘制自己在单独摄像机上面

            // Only the local user's entity asks the UI to refresh its head portrait.
            if (IsUser())
            {
                ClientEventManager.GetInstance().PushEvent(GameEventID.GEUIFreshUserHead);
            }

        }

        public virtual void SetLayer()
        {
        }
        //同步服务器数据
        public override void UpdateVisualPropertyName(uint gameCycle, long prop)
        {
            base.UpdateVisualPropertyName(gameCycle, prop);
        }

        public override bool OnUnvisbleUpdate(float deltaTime)
        {
            return base.OnUnvisbleUpdate(deltaTime);
        }

        /// <summary>
        /// While the MOVE state is Stand1, the animation switches to Stand once more than 8 seconds
        /// have passed since mAttackTime. For example, an attack at 100 s switches the animation at
        /// any update after 108 s.
        /// </summary>
        public override bool OnUpdate(float deltaTime)
        {
            //判断是否长久没有动作，主要针对玩家
            if (GetAnimState(TAnimationType.MOVE) == TAnimStateStateId.Stand1)
            {
                if (Time.time - mAttackTime > 8f)
                {
                    SetAnimation(TAnimStateStateId.Stand);
                }

            }
            return base.OnUpdate(deltaTime);
        }


        /// <summary>
        /// The base refresh runs first, and then the bar's show name is applied as head info.
        /// </summary>
        public override void OnUpdateHeadInfo()
        {

            base.OnUpdateHeadInfo();
            SetHeadInfo(mBars.mShowName);
        }

        /// <summary>
        /// Picks the animation sheet from the role and sex names, hands the dataset ID to the spawn
        /// helper and applies any attached weapon. It then either adopts a spawn prepared in
        /// advance or starts a new configured creation. Both paths end in OnCharacterCreated.
        /// </summary>
        public override void OnCharacterGenerate()
        {
            string roleName = GetRoleName();
            string sexName = GetSexFullName();

            mAnimationSheet = CharacterEntity.GetAnimationSheet(roleName, sexName);

            mCharacterSpawn.SetDataseID(GetDatasetId());

            if (mVpInfo.AttachItemSheet != null)
            {
                OnChangeWeaponInfo(mVpInfo.AttachItemSheet, mVpInfo.FX);
            }

            // Only slot 0 can take over the SelectObjectSpawn prepared by CharacterSpawnManager.
            // If that spawn is already READY it finishes at once; otherwise it waits for the load
            // event. The manager field is then cleared, so the prepared spawn is used once.
            if (mSlot == 0 && Singleton<CharacterSpawnManager>.GetInstance().SelectObjectSpawn != null)
            {

                mCharacterSpawn = Singleton<CharacterSpawnManager>.GetInstance().SelectObjectSpawn;
                if (mCharacterSpawn != null)
                {
                    if (mCharacterSpawn.Status == SpawnData.SpawnStatus.READY)
                    {
                        OnCharacterCreated();
                    }
                    else
                    {
                        mCharacterSpawn.RegisterLoadCompleteEvent(OnCharacterCreated);
                    }
                    Singleton<CharacterSpawnManager>.GetInstance().SelectObjectSpawn = null; //清空

                    return;
                }

            }
            mCharacterSpawn.RegisterLoadCompleteEvent(OnCharacterCreated);

            // For slot 0, or when all animations are loaded, this stays true. Any other slot gets
            // true only while a dungeon is playing.
            bool isHideMeshFx = true;
            if (mSlot != 0 && !mIsLoadAllAnim)
            {
                isHideMeshFx = Singleton<DungeonManager>.GetInstance().DungeonPlaying();
            }
            // The sixth argument to CreateWithConfig follows isHideMeshFx only when the entity is
            // hidden or logically invisible; a visible entity always passes true. For example,
            // slot 3 outside a dungeon that is hidden passes (true, false, false); the same entity
            // when visible passes (true, true, false).
            if (mIsHided || !IsLogicVisible)
            {
                if (isHideMeshFx)
                {
                    mCharacterSpawn.CreateWithConfig(mPlayerSex, mPlayerRace, mVpInfo, GetEntityType(), true, true, isHideMeshFx, mIsLoadAllAnim);
                }
                else
                {
                    mCharacterSpawn.CreateWithConfig(mPlayerSex, mPlayerRace, mVpInfo, GetEntityType(), true, false, isHideMeshFx, mIsLoadAllAnim);
                }
            }
            else
            {
                mCharacterSpawn.CreateWithConfig(mPlayerSex, mPlayerRace, mVpInfo, GetEntityType(), true, true, isHideMeshFx, mIsLoadAllAnim);
            }

        }

        /// <summary>
        /// Hidden or logically invisible players ignore equipment changes. Otherwise the completion
        /// handler is registered before ChangeElement starts, so it is in place when the load
        /// finishes.
        /// </summary>
        public override void OnChangeEquipmentInfo(string partName, string modelName, string[] colorName)
        {
            if (IsHided || !IsLogicVisible)
            {
                return;
            } 

            mCharacterSpawn.RegisterLoadCompleteEvent(OnChangeElement);
            mCharacterSpawn.ChangeElement(partName, modelName, colorName);

        }

        /// <summary>
        /// Unregisters itself so it handles a single change, rebuilds the model onto the existing
        /// instance object and refreshes the avatar view.
        /// </summary>
        public override void OnChangeElement()
        {
            mCharacterSpawn.UnRegisterLoadCompleteEvent(OnChangeElement);
            mCharacterSpawn.Generate(GetInstance().InstanceObject);
            Singleton<AvatarManager>.GetInstance().RefreshAvatar();
        }

        /// <summary>
        /// Handles the weapon's load-complete event once, then refreshes the avatar view.
        /// </summary>
        public override void OnRefreshUI()
        {
            mWeapon.UnRegisterLoadCompleteHanle(OnRefreshUI);
            Singleton<AvatarManager>.GetInstance().RefreshAvatar();
        }


        /// <summary>
        /// Returns a new copy of the generated model for avatar display. If a weapon object is
        /// loaded, a clone of it is moved onto the UI layer and attached between the character and
        /// weapon attach slots. The original weapon object is left as it is.
        /// </summary>
        public override  GameObject GetAvatarInstance()
        {
            GameObject avatar = mCharacterSpawn.InstantiateGenerate();
            if (mWeapon != null)
            {
                if (mWeapon.Object != null)
                {
                    GameObject newWeaponObj = GameObject.Instantiate(mWeapon.Object) as GameObject;
                    ObjectCommon.SetObjAllChildLayer(newWeaponObj, NGUIExTools.mUILayer);

                    EquipmentAttachUtil.AttachObjectTo(avatar, mWeapon.AttachSlotC, newWeaponObj, mWeapon.AttachSlotW, true);
                }
            }

            return avatar;
        }
        #endregion CharacterSpawn中的委托函数


        #region 复合使用的函数

        /// <summary>
        /// Female gives "G"; Male, NoSex and any other value give "B".
        /// </summary>
        public string GetSimpleName()
        {
            switch (mPlayerSex)
            {
                case Common.ESex.Female:
                    return "G";
                case Common.ESex.Male:
                default:
                    return "B";
            }
        }

        public string GetSexFullName()
        {
            return CharacterEntity.GetSexFullName(mPlayerSex);
        }
        public string GetRoleName()
        {
            return CharacterEntity.GetRoleName(mPlayerRole);
        }


        /// <summary>
        /// Plays the level-up effect with a 5-second duration.
        /// </summary>
        public void LevelUp()
        {
            PlayCharacterEventFx(TCharacterStaticFXType.LevelUpFx, 5.0f);
        }

        /// <summary>
        /// 1. 下坐骑 2. 取消dummy 3. collider变化 （假定没用的组件都看不到）
        /// </summary>
        protected override void UnMount()
        {
            // The first branch undoes OnMount's weapon mount by subtracting the same mFlyHeight
            // from the collider and the position, so a mount followed by an unmount returns the
            // player to the original height. mTempPos is shared static scratch storage, so it is
            // used right away.
            if (mWeapon != null && mWeapon.IsMount())
            {
                mWeapon.SetMount(false, 0f, 0f);

                UpdateColliderHeight(-CharacterEntity.mFlyHeight);
                CharacterEntity.mTempPos.Set(GetPosition().x, GetPosition().y - CharacterEntity.mFlyHeight, GetPosition().z);
                SetPosition(CharacterEntity.mTempPos);

                mMountDeltaOrg = 0f;
            }
            else
            {

                // The other branch handles riding a separate mount entity. The entity in child
                // slot 2 is looked up, and if it is a CMountEntity it releases this player.
                if (mWeapon != null)
                    mWeapon.SetMount(false, 0f, 0f);
                mMountDeltaOrg = 0f;

                CMountEntity mountEntity = Singleton<EntityManager>.GetInstance().GetObjEntity(mChildren[2].mSlotID) as CMountEntity;
                if (mountEntity != null)
                {
                    mountEntity.UnMount(this);
                }
            }
        }
        /// <summary>
        /// Runs only for an entity that is neither hidden nor logically invisible. It rebuilds the
        /// model with OnRecoverShow as the completion handler, reapplies the weapon and restores
        /// pets.
        /// </summary>
        public override void OnShowObj()
        {
            if (!mIsHided && mIsLogicVisible)
            {
                mCharacterSpawn.RegisterLoadCompleteEvent(OnRecoverShow);
                mCharacterSpawn.SetDataseID(GetDatasetId());
                mCharacterSpawn.CreateWithConfig(mPlayerSex, mPlayerRace, mVpInfo, GetEntityType(), false, true, false, false);
                if (mVpInfo.AttachItemSheet != null)
                {
                    OnChangeWeaponInfo(mVpInfo.AttachItemSheet, mVpInfo.FX);
                }

                OnShowPet();
            }
      
        }

        /// <summary>
        /// Cancels pending asset callbacks and the recover handler, so a load in progress cannot
        /// repopulate the hidden model. It then clears the mesh, deactivates the weapon object and
        /// lets OnHidePet decide whether pets go.
        /// </summary>
        public override void OnHideObj()
        {
            mCharacterSpawn.BreakAssetCallBack();
            mCharacterSpawn.UnRegisterLoadCompleteEvent(OnRecoverShow);
            if (GetInstance().Renderer != null)
            {
                GetInstance().Renderer.sharedMesh = null;
            }
            if (mWeapon != null)
            {
                if (mWeapon.Object != null)
                {
                    mWeapon.Object.SetActive(false);
                }
            }

            OnHidePet();
         }

        /// <summary>
        /// Reads the packed pet value from child leaf 13 of this entity's DB entry and replays it
        /// against an old value of 0. Any non-zero half therefore counts as changed, and the
        /// missing pet is created.
        /// </summary>
        public override void OnShowPet()
        {
            int dbPetId = RSingleton<DBRoot>.GetInstance().GetChildLeaf(mDBEntry, 13);
            if (!DBRoot.CheckLeafNode(dbPetId))
            {
                return;
            }
            long petMixSheet = RSingleton<DBRoot>.GetInstance().GetValue64(dbPetId);
            UpdateVisualPropertyMountSheet(0, petMixSheet, 0);

            return;
        }

        /// <summary>
        /// Only the owned pet is removed, and only when pets or the player are hidden. The borrowed
        /// pet is left in place.
        /// </summary>
        public override void OnHidePet()
        {
            //重新处理Pet
            if (mIsHidePet || mIsHided)
            {
                if (mMinePet != null)
                {
                    Singleton<EntityManager>.GetInstance().RemoveObjEntity(mMinePet.GetSlot());
                    mMinePet = null;
                }
            }
        }

        /// <summary>
        /// Finishes OnShowObj's rebuild once, by unregistering itself and generating the model onto
        /// the existing instance object.
        /// </summary>
        public void OnRecoverShow()
        {
            mCharacterSpawn.UnRegisterLoadCompleteEvent(OnRecoverShow);
            mCharacterSpawn.Generate(GetInstance().InstanceObject);

        }

        /// <summary>
        /// Acts only in MOUNT_NORMAL or MOUNT_SWIM mode. When feet are shown and a weapon exists,
        /// the weapon is mounted with a sex-specific local Z, and the collider and position are
        /// raised by mFlyHeight; otherwise the weapon mount is cleared.
        /// </summary>
        protected override void OnMount()
        {
            if (mMode != MBEHAV.EMode.MOUNT_NORMAL && mMode != MBEHAV.EMode.MOUNT_SWIM)
            {
                return;
            }
            if (mVpInfo.GetFootShow() && mWeapon != null)
            {
                if (mPlayerSex == Common.ESex.Female)
                {
                    mWeapon.SetMount(true, CharacterEntity.mGLocalZ, CharacterEntity.mMaxScale);
                }
                else
                {
                    mWeapon.SetMount(true, CharacterEntity.mBLocalZ, CharacterEntity.mMaxScale);
                }

                UpdateColliderHeight(CharacterEntity.mFlyHeight);
                CharacterEntity.mTempPos.Set(GetPosition().x, GetPosition().y + CharacterEntity.mFlyHeight, GetPosition().z);
                SetPosition(CharacterEntity.mTempPos);

                mMountDeltaOrg = 90f;//别改回去，为了碰撞合理。
            }
            else
            {
                if (mWeapon != null)
                    mWeapon.SetMount(false, 0f, 0f);
                mMountDeltaOrg = 0f;


                T3Sheets.ItemSheet mountSheet = SheetManager.GetInstance().GetItemSheet((uint)mMountSheet);
                if (mountSheet != null)
                {
                    T3Sheets.NpcSheet horseNPC = SheetManager.GetInstance().GetNpcSheet(mountSheet.GetPetSheet());
                    if (horseNPC == null)
                    {
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Returns current speed as a fraction of run speed, for example 3 / 6 = 0.5. A run speed
        /// of 0 returns 0 instead of dividing.
        /// </summary>
        public override float GetSpeedModifer()
        {
            if (mRunSpeed == 0)
            {
                return 0.0f;
            }
            return mCurMoveSpeed / mRunSpeed;
        }

        /// <summary>
        /// GetEntityType reports Player here, so the base audio runs only for a subclass that
        /// reports Monster. In every other case the request is ignored.
        /// </summary>
        public override void PlayAnimationAudio(AudioSheet audio, bool isLoop = false)
        {
            if (this.GetEntityType() == EntityType.Monster)
            {
                base.PlayAnimationAudio(audio, isLoop);
            }
            else
            {
                //玩家自己处理Audio;
                return;
            }

        }

        /// <summary>
        /// Clears the death-played flag so a later death can play again, returns to Stand and plays
        /// the relive effect for 5 seconds.
        /// </summary>
        public override void OnEntityRelive()
        {
            mIsPlayDeath = false;
            SetAnimation(TAnimStateStateId.Stand);
            PlayCharacterEventFx(TCharacterStaticFXType.ReliveFx, 5.0f);

        }

        /// <summary>
        /// After the base cleanup, both pet entities are removed and their references cleared, so a
        /// pooled instance carries no pets into its next use. The spawn's light object is destroyed
        /// as well.
        /// </summary>
        public override void OnRemoveOldEntity()
        {
            base.OnRemoveOldEntity();
            if (mMinePet != null)
            {
                Singleton<EntityManager>.GetInstance().RemoveObjEntity(mMinePet.GetSlot());
                mMinePet = null;
            }
            if (mBorrowedPet != null)
            {
                Singleton<EntityManager>.GetInstance().RemoveObjEntity(mBorrowedPet.GetSlot());
                mBorrowedPet = null;
            }

            if (mCharacterSpawn != null && mCharacterSpawn.LightObject)
            {
                GameObject.DestroyImmediate(mCharacterSpawn.LightObject);
            }

        }

        /// <summary>
        /// Low 32 bits carry the owned pet's sheet ID and high 32 bits the borrowed pet's, so
        /// 0x0000000500000003 means own 3 and borrowed 5. For each half that differs from oldProp:
        /// a missing pet with a non-zero ID is created, a zero ID removes the existing pet, and any
        /// other ID re-flushes it with the new sheet if that sheet is found. Hidden players and
        /// hidden pets skip all updates.
        /// </summary>
        public override void UpdateVisualPropertyMountSheet(uint gameCycle, long prop, long oldProp)
        {

            if (mIsHided || mIsHidePet)
            {
                return;
            }

            ulong new64 = (ulong)prop;
            ulong low32Bit = 0xFFFFFFFF;
            ulong high32Bit = 0xFFFFFFFF00000000;
            ulong old64 = (ulong)oldProp;
            UInt32 mineNewPetSheet = (UInt32)(new64 & low32Bit);
            UInt32 borrowedNewPetSheet = (UInt32)((new64 & high32Bit) >> 32);

            UInt32 mineOldPetSheet = (UInt32)(old64 & low32Bit);
            UInt32 borrowedOldPetSheet = (UInt32)((old64 & high32Bit) >> 32);
            if (mineOldPetSheet != mineNewPetSheet)
            {
                if (mMinePet == null && mineNewPetSheet != 0)
                {
                    mMinePet = Singleton<EntityManager>.GetInstance().AddObjEntity(GetDatasetId(), mineNewPetSheet) as PetEntity;
                    if (mMinePet != null)
                    {
                        mMinePet.mPetOwner = TPetOwner.Mine;
                    }
                }
                else if (mMinePet != null)
                {
                    if (mineNewPetSheet == 0)
                    {
                        Singleton<EntityManager>.GetInstance().RemoveObjEntity(mMinePet.GetSlot());
                        mMinePet = null;
                    }
                    else
                    {
                        T3Sheets.EntitySheet sheet = SheetManager.GetInstance().GetSheetByID(mineNewPetSheet);
                        if (sheet != null)
                        {
                            mMinePet.Flush(sheet);
                        }

                    }
                }
            }

            if (borrowedOldPetSheet != borrowedNewPetSheet)
            {
                if (mBorrowedPet == null && borrowedNewPetSheet != 0)
                {
                    mBorrowedPet = Singleton<EntityManager>.GetInstance().AddObjEntity(GetDatasetId(), borrowedNewPetSheet) as PetEntity;
                    if (mBorrowedPet != null)
                    {
                        mBorrowedPet.mPetOwner = TPetOwner.Borrowed;
                    }
                }
                else if (mBorrowedPet != null)
                {
                    if (borrowedNewPetSheet == 0)
                    {
                        Singleton<EntityManager>.GetInstance().RemoveObjEntity(mBorrowedPet.GetSlot());
                        mBorrowedPet = null;
                    }
                    else
                    {
                        T3Sheets.EntitySheet sheet = SheetManager.GetInstance().GetSheetByID(borrowedNewPetSheet);
                        if (sheet != null)
                        {
                            mBorrowedPet.Flush(sheet);
                        }
                    }
                }
            }
        }


        #endregion 复合使用的函数

    }

}
#endregion
