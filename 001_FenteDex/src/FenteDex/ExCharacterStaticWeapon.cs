/*
 * Keeps a weapon object shown on a character, together with its item sheet and the slot names used
 * on each side, and switches it between normal and mount display. Mount display lowers the
 * object's local z and scales it up. OnLoadComplete stores the loaded object and runs every
 * registered handler. Clear destroys the object and resets the mount state.
 */
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Weapon shown on a character: the weapon object, the slot names it is attached by on the
    /// character (AttachSlotC) and on the weapon (AttachSlotW), and whether it is worn as a mount.
    /// </summary>
    public class ExCharacterStaticWeapon
    {
        public delegate void LoadCompleteHandle();

        public GameObject Object;
        public string AttachSlotC = string.Empty;
        public string AttachSlotW = string.Empty;
        public T3Sheets.ItemSheet Sheet;

        private LoadCompleteHandle mLoadComplete;
        private bool mIsMount = false;
        private float mLocalZ = 0f;
        private float mMaxScale = 1f;
        /// <summary>
        /// Scale saved when mounting. Vector3.zero means nothing was saved, so unmounting before
        /// any mount leaves the scale as it is.
        /// </summary>
        private Vector3 mScale = Vector3.zero;

        public ExCharacterStaticWeapon()
        {
        }

        public Vector3 Pos
        {
            get
            {
                if (Object == null)
                {
                    return Vector3.zero;
                }
                return Object.transform.position;
            }
        }

        public bool IsMount()
        {
            return mIsMount;
        }

        /// <summary>
        /// Returns at once when the state does not change, so the z shift is applied once per
        /// mount. The values are stored even without an object, but the transform is then left
        /// untouched. Example: localZ 0.5, maxScale 1.5 and scale (1,1,1) lower z by 0.5 and give
        /// scale (1.5,1.5,1.5). Unmounting restores only the saved scale; the position stays where
        /// it is.
        /// </summary>
        public void SetMount(bool isMount, float localZ, float maxScale)
        {
            if (mIsMount == isMount)
            {
                return;
            }
            mIsMount = isMount;
            mLocalZ = localZ;
            mMaxScale = maxScale;
            if (Object == null)
            {
                return;
            }
            if (isMount)
            {
                mScale = Object.transform.localScale;
                Vector3 pos = Object.transform.localPosition;
                pos.z -= mLocalZ;
                Object.transform.localPosition = pos;
                Object.transform.localScale = mScale * mMaxScale;
            }
            else if (mScale != Vector3.zero)
            {
                Object.transform.localScale = mScale;
            }
        }

        public void RegisterLoadCompleteHanle(LoadCompleteHandle handle)
        {
            mLoadComplete += handle;
        }

        public void UnRegisterLoadCompleteHanle(LoadCompleteHandle handle)
        {
            mLoadComplete -= handle;
        }

        /// <summary>
        /// Takes the loaded weapon object and tells the waiting handlers.
        /// </summary>
        public void OnLoadComplete(GameObject weapon)
        {
            Object = weapon;
            if (mLoadComplete != null)
            {
                mLoadComplete();
            }
        }

        public void Clear()
        {
            if (Object != null)
            {
                GameObject.Destroy(Object);
            }
            Object = null;
            Sheet = null;
            mIsMount = false;
            mScale = Vector3.zero;
        }
    }
}
