using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Portrait of the user shown in UI panels: a copy of the user's model (or a given object) is
    /// rendered by an Avatar camera into a material that the registered sprites show.
    /// </summary>
    public class AvatarManager : Singleton<AvatarManager>
    {
        private Dictionary<string, UISlicedSprite> mSprites = new Dictionary<string, UISlicedSprite>();
        private Avatar mAvatar = new Avatar();
        private GameObject mAvatarObject;
        private bool mOwnsObject = false;
        private int mLayer = 0;

        public AvatarManager()
        {
        }

        /// <summary>
        /// Registers a sprite (by panel name) that shows the portrait.
        /// </summary>
        public void AddUserAvatarSprite(UISlicedSprite sprite, string key)
        {
            if (sprite == null || string.IsNullOrEmpty(key))
            {
                return;
            }
            mSprites[key] = sprite;
        }

        /// <summary>
        /// Builds the portrait from the user entity's model.
        /// </summary>
        public void InitAvatar()
        {
            PlayerEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (user == null)
            {
                return;
            }
            GameObject avatar = user.GetAvatarInstance();
            if (avatar == null)
            {
                return;
            }
            InitAvatar(avatar, NGUIExTools.mUILayer, true);
        }

        /// <summary>
        /// Builds the portrait from obj on layer; with ownsObject the object is destroyed when the
        /// portrait is removed.
        /// </summary>
        public void InitAvatar(GameObject obj, int layer, bool ownsObject)
        {
            RemoveUserGameObject();
            mAvatarObject = obj;
            mOwnsObject = ownsObject;
            mLayer = layer;
            if (obj == null)
            {
                return;
            }
            ObjectCommon.SetObjAllChildLayer(obj, layer);
            mAvatar.Clear();
            mAvatar.Init(obj, layer);
        }

        public void CreateUserAvatarPreview(UISlicedSprite sprite)
        {
            if (sprite == null || mAvatarObject == null)
            {
                return;
            }
            Material material = mAvatar.GetFullAvatar();
            if (material != null)
            {
                sprite.material = material;
            }
        }

        /// <summary>
        /// The user's look changed: rebuild the portrait and show it again in every sprite.
        /// </summary>
        public void RefreshAvatar()
        {
            if (mAvatarObject == null)
            {
                return;
            }
            if (mOwnsObject)
            {
                InitAvatar();
            }
            foreach (UISlicedSprite sprite in mSprites.Values)
            {
                CreateUserAvatarPreview(sprite);
            }
        }

        /// <summary>
        /// Turns an object (the portrait light) to the angle around the up axis.
        /// </summary>
        public void RefreshObjRotate(GameObject obj, float angle)
        {
            if (obj == null)
            {
                return;
            }
            obj.transform.localEulerAngles = new Vector3(0f, angle, 0f);
        }

        public void RemoveUserGameObject()
        {
            mAvatar.Clear();
            if (mAvatarObject != null && mOwnsObject)
            {
                GameObject.Destroy(mAvatarObject);
            }
            mAvatarObject = null;
            mOwnsObject = false;
        }

        public void Reset()
        {
            RemoveUserGameObject();
            mSprites.Clear();
        }
    }
}
