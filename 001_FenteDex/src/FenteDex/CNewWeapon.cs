/*
 * A weapon entity whose model attaches to its master entity's model. BuildEntity reads the item
 * sheet for a mesh-colour key, a bone name and the attach slot names, sets up an NPCSpawn and
 * starts generation. OnCharacterCreated then spawns the model from the spawn data under that key
 * and attaches it. SetMount switches between a mounted pose (HP_root to HP_chest, shifted on z and
 * scaled) and the normal slot, and UpdateEntityAttach retries the attachment until it succeeds.
 */
using UnityEngine;
using T3Sheets;
namespace FenteDex
{
    public class CNewWeapon : ObjectEntity
    {
        public CNewWeapon()
        {
            
        }
        public void InitData(ItemSheet itemSheet)
        {
            // The owner point and the weapon point both use the one slot name from the sheet.
            string attachSlotName = ObjectCommon.FromSlotToSlotName(itemSheet.mAttachment);
            AttachObjPointC = attachSlotName;
            AttachObjPointW = attachSlotName;
        }

        public override void Reset()
        {
            mIsMount = false;
            mScale = Vector3.zero;
            // Clearing AttachSuccess makes UpdateEntityAttach try again after the object is
            // reused.
            AttachSuccess = false;

            base.Reset();
        }

        private void SaveFXTrasform()
        {
        }

        private void UpdateAttach()
        {
            GameObject objOwner = null;
            GameObject objWeapon = null;
            // If the master entity is gone, nothing changes and AttachSuccess stays false, so the
            // next UpdateEntityAttach retries.
            EntityCL entity = Singleton<EntityManager>.GetInstance().GetEntityByCompressedIndex(mMasterID);
            if (entity == null) return;
            objOwner = entity.GetInstance().InstanceObject;
            objWeapon = GetInstance().InstanceObject;

            if (null != objWeapon && null != objOwner)
            {
                if (mIsMount)
                {
                    AttachSuccess = EquipmentAttachUtil.AttachObjectTo(entity.GetInstance(), "HP_root", objWeapon, "HP_chest", false);
                    if (AttachSuccess)
                    {
                        Vector3 pos = objWeapon.transform.localPosition;
                        // Moves the weapon back along local z by mLocalZ; a local z of 0.3 with
                        // mLocalZ 0.5 gives -0.2.
                        pos.z = objWeapon.transform.localPosition.z - mLocalZ;
                        objWeapon.transform.localPosition = pos;
                        // The unscaled size is saved so that leaving mount mode can restore it;
                        // the live scale is then multiplied by mMaxScale.
                        mScale = objWeapon.transform.localScale;
                        objWeapon.transform.localScale = mScale * mMaxScale;
                    }
                }
                else
                {
                    AttachSuccess = EquipmentAttachUtil.AttachObjectTo(entity.GetInstance(), AttachObjPointC, objWeapon, AttachObjPointW);
                    // mScale of zero means no mounted scale was saved, so the current scale is
                    // kept.
                    if (mScale != Vector3.zero)
                    {
                        objWeapon.transform.localScale = mScale;
                    }

                    SaveFXTrasform();
                }
            }
            else
            {
                // With either model missing, the saved scale is dropped.
                mScale.Set(0, 0, 0);
            }
        }

        public void UnEquip()
        {
           
            GetInstance().InstanceObject.transform.parent = null;
            Singleton<EntityManager>.GetInstance().RemoveObjEntity(EntitySlot);
        }

        public override void UpdateEntityAttach()
        {
            if (!AttachSuccess)
            {
                UpdateAttach();
            }
        }

        public void SetMount(bool isMount, float localZ, float maxScale)
        {
            // No-op when the mode is unchanged, so repeated calls don't apply the z shift or the
            // scale multiply again.
            if (mIsMount == isMount)
            {
                return;
            }
            
            mIsMount = isMount;
            mMaxScale = maxScale;
            mLocalZ = localZ;
            UpdateAttach();
        }

		public override bool BuildEntity(byte slot, EntitySheet entitySheet)
		{
            ItemSheet sheet = entitySheet as ItemSheet;
            if (sheet == null)
            {
                return false;
            }
            EntitySlot          = slot;
            ObjEntityID         = Singleton<EntityManager>.GetInstance().GetObjEnitytID();
            this.AnimConfig = sheet.mItemAnimConfig;

            EntityCL.mTmpStringBuffer.Remove(0, EntityCL.mTmpStringBuffer.Length);
            // The shared buffer is emptied before each use. Mesh M and colour C give the key M-C
            // and then the bone name M_characterbase.
            EntityCL.mTmpStringBuffer.AppendFormat("{0}-{1}", sheet.mItemMesh, sheet.mItemColor);
            mManagerKey = EntityCL.mTmpStringBuffer.ToString();
            EntityCL.mTmpStringBuffer.Remove(0, EntityCL.mTmpStringBuffer.Length);

            EntityCL.mTmpStringBuffer.AppendFormat("{0}_characterbase", sheet.mItemMesh);
            mBoneName = EntityCL.mTmpStringBuffer.ToString();
			mSheetId        = entitySheet.sheetID;

            InitData(sheet);

            this.mAnimationSheet = GetAnimationSheet(AnimConfig);

			if (mCharacterSpawn == null)
            {
                mCharacterSpawn = new NPCSpawn(NPCType.Monster);
            }
            if (mCharacterSpawn != null)
            {
                mCharacterSpawn.Build(entitySheet);
            }

            OnCharacterGenerate();

            return true;
        }

		public override void OnCharacterCreated()
		{
            // Removes this handler from the spawn's load-complete event before anything else runs.
            mCharacterSpawn.UnRegisterLoadCompleteEvent(OnCharacterCreated);
            // Spawn data is looked up by the mesh-colour key from BuildEntity; with no data the
            // entity gets no model and is not attached.
            SpawnData spawnData = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
            if (spawnData == null) return;
            GameObject newObject = spawnData.Spawn();

            if (newObject != null)
            {
                GetInstance().Cast(newObject, true);
            }
            UpdateAttach();
            base.OnCharacterCreated();
        }

        public override EntityType GetEntityType()
        {
            return EntityType.Weapon;
        }

        private float           mLocalZ                 = 0;
        private float           mMaxScale;
        string                  AttachObjPointC;
        string                  AttachObjPointW;
        bool                    mIsMount;
        Vector3                 mScale                  = Vector3.zero;
	}
}
