/*
 * Loads an item's mesh through an asset batch and places the instance under a parent transform, on
 * the child named by the item's attachment slot when attaching is on. It then runs the registered
 * handlers once. The handler list is emptied every time it runs, so each registration is served by
 * the next completion, whether that is a finished load, an item with no asset path, or a removal.
 * EquipInstance first removes the previous weapon but keeps the handlers, so they fire only when
 * the new load ends.
 */
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Weapon model shown on a character preview (team mates, other players' information): loads
    /// the item's mesh and hangs it on the parent's attachment point; the registered handlers run
    /// once when it is equipped or removed.
    /// </summary>
    public class ExStaticWeapon
    {
        public delegate void LoadCompleteHandle();

        private LoadCompleteHandle mLoadComplete;
        private GameObject mObject;
        private Transform mParent;
        private ItemSheet mSheet;
        private bool mAttach;

        public ExStaticWeapon()
        {
        }

        public GameObject Object
        {
            get { return mObject; }
        }

        public void RegisterLoadCompleteHanle(LoadCompleteHandle handle)
        {
            mLoadComplete += handle;
        }

        /// <summary>
        /// The list is cleared before the call, so a handler that registers again from inside a
        /// handler waits for the next completion.
        /// </summary>
        private void CallLoadComplete()
        {
            LoadCompleteHandle handle = mLoadComplete;
            mLoadComplete = null;
            if (handle != null)
            {
                handle();
            }
        }

        /// <summary>
        /// A null sheet, or a mesh with no asset path, completes at once and leaves no object
        /// shown.
        /// </summary>
        public void EquipInstance(ItemSheet itemSheet, Transform parent, bool attach)
        {
            UnEquip(true);
            mSheet = itemSheet;
            mParent = parent;
            mAttach = attach;
            if (itemSheet == null)
            {
                CallLoadComplete();
                return;
            }
            string assetPath = Singleton<CharacterVersionManager>.GetInstance().GetAssetPath(itemSheet.mItemMesh);
            if (string.IsNullOrEmpty(assetPath))
            {
                CallLoadComplete();
                return;
            }
            BatchAssetEx batch = AssetManager.instance.CreateBatchAsset(new BatchAssetEx.BatchComplete(OnAssetLoaded));
            AssetManager.instance.AddAsset2Batch(batch, assetPath, null, AssetPRI.DownloadPRI_Plain);
            batch.FoundComplete();
        }

        private void OnAssetLoaded(BatchAssetEx batch)
        {
            // Only the first collected asset is used. With none, mObject stays null and the
            // handlers still run below.
            if (batch != null && batch.collectDepAssets.Count > 0 && batch.collectDepAssets[0] != null)
            {
                mObject = batch.collectDepAssets[0].GetAsset().Instantiate() as GameObject;
            }
            if (mObject != null && mParent != null)
            {
                Transform point = null;
                if (mAttach && mSheet != null)
                {
                    point = mParent.FindChild(ObjectCommon.FromSlotToSlotName(mSheet.mAttachment));
                }
                // Falls back to the parent itself when attaching is off or the slot child is not
                // found.
                mObject.transform.parent = point != null ? point : mParent;
                mObject.transform.localPosition = Vector3.zero;
                mObject.transform.localRotation = Quaternion.identity;
                // Applies the parent's layer to the whole instance hierarchy, not only to its
                // root.
                ObjectCommon.SetObjAllChildLayer(mObject, mParent.gameObject.layer);
            }
            CallLoadComplete();
        }

        /// <summary>
        /// Removes the shown weapon; without keepHandlers the waiting handlers are told.
        /// </summary>
        public void UnEquip(bool keepHandlers)
        {
            if (mObject != null)
            {
                // Detached first because Destroy takes effect later in the frame; until then the
                // object would still sit among the parent's children.
                mObject.transform.parent = null;
                GameObject.Destroy(mObject);
            }
            mObject = null;
            mSheet = null;
            // EquipInstance passes true so that its own handlers survive the removal of the old
            // weapon.
            if (!keepHandlers)
            {
                CallLoadComplete();
            }
        }
    }
}
