/*
 * Wraps the GameObject an entity is shown with and caches its components and a map from bone name
 * to bone index. Position and scale are also stored locally. A position set while no object is
 * cast survives and is applied to the next object in Cast. Scale reaches the transform only
 * through its setter. Cast rebuilds the component references and the bone map; UnCast and Reset
 * both clear them, but only UnCast keeps the object's last position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// The scene object an entity shows itself with. Cast takes a loaded GameObject (and its
    /// skinned renderer, character controller or box collider), UnCast hands it back. Bones are
    /// looked up by name in the renderer's bone list, whose index is the bone id.
    /// </summary>
    public class EntityInstance
    {
        public GameObject InstanceObject;
        public SkinnedMeshRenderer Renderer;
        public CharacterController CharacterController;
        public BoxCollider Boxcollider;

        private float mScale = 1f;
        private Vector3 mPos = Vector3.zero;
        /// <summary>
        /// Maps a bone name to its index in Renderer.bones; rebuilt by Cast and cleared whenever
        /// the object is released.
        /// </summary>
        private Dictionary<string, int> mBoneIds = new Dictionary<string, int>();

        public EntityInstance()
        {
        }

        public Vector3 Pos
        {
            get
            {
                // Reading also refreshes the stored position, so it keeps the last transform
                // position once the object is gone.
                if (InstanceObject != null)
                {
                    mPos = InstanceObject.transform.position;
                }
                return mPos;
            }
            set
            {
                mPos = value;
                if (InstanceObject != null)
                {
                    InstanceObject.transform.position = value;
                }
            }
        }

        public float scale
        {
            get
            {
                return mScale;
            }
            set
            {
                mScale = value;
                if (InstanceObject != null)
                {
                    InstanceObject.transform.localScale = new Vector3(value, value, value);
                }
            }
        }

        public bool Empty()
        {
            return InstanceObject == null;
        }

        public Transform GetTransform()
        {
            if (InstanceObject == null)
            {
                return null;
            }
            return InstanceObject.transform;
        }

        /// <summary>
        /// Takes go as the shown object; the previous object is destroyed when destroyOldObject is
        /// set, otherwise simply dropped.
        /// </summary>
        public void Cast(GameObject go, bool destroyOldObject = true)
        {
            // Casting the same object again skips destruction but still rebuilds the references
            // and the bone map.
            if (InstanceObject != null && InstanceObject != go && destroyOldObject)
            {
                GameObject.Destroy(InstanceObject);
            }
            InstanceObject = go;
            Renderer = null;
            CharacterController = null;
            Boxcollider = null;
            mBoneIds.Clear();
            if (go == null)
            {
                return;
            }
            // The stored position is pushed onto the new object, so a Pos set before casting is
            // kept.
            go.transform.position = mPos;
            // The renderer is searched in children as well, while the controller and collider are
            // looked up on go itself.
            Renderer = go.GetComponentInChildren<SkinnedMeshRenderer>();
            CharacterController = go.GetComponent<CharacterController>();
            Boxcollider = go.GetComponent<BoxCollider>();
            if (Renderer != null && Renderer.bones != null)
            {
                Transform[] bones = Renderer.bones;
                for (int i = 0; i < bones.Length; i++)
                {
                    // Duplicate bone names keep their first index: bones [Root, Spine, Root] map
                    // Root to 0.
                    if (bones[i] != null && !mBoneIds.ContainsKey(bones[i].name))
                    {
                        mBoneIds.Add(bones[i].name, i);
                    }
                }
            }
        }

        public GameObject UnCast()
        {
            GameObject go = InstanceObject;
            if (go != null)
            {
                // Saved before release so that Pos keeps returning where the object last stood.
                mPos = go.transform.position;
            }
            InstanceObject = null;
            Renderer = null;
            CharacterController = null;
            Boxcollider = null;
            mBoneIds.Clear();
            return go;
        }

        /// <summary>
        /// Bone id of a bone name, 0xff when the renderer has no such bone.
        /// </summary>
        public int GetBoneIDByName(string boneName)
        {
            int id;
            if (boneName != null && mBoneIds.TryGetValue(boneName, out id))
            {
                return id;
            }
            return 0xff;
        }

        public Transform GetBoneByID(int boneId)
        {
            // A missing renderer or an out-of-range id gives null rather than an exception.
            if (Renderer == null || Renderer.bones == null || boneId < 0 || boneId >= Renderer.bones.Length)
            {
                return null;
            }
            return Renderer.bones[boneId];
        }

        public Transform GetBoneByName(string boneName)
        {
            int id = GetBoneIDByName(boneName);
            // Skinned bones are tried first; any other name falls back to finding a child
            // transform of the object by that name.
            if (id != 0xff)
            {
                return GetBoneByID(id);
            }
            if (InstanceObject == null || string.IsNullOrEmpty(boneName))
            {
                return null;
            }
            return InstanceObject.transform.FindChild(boneName);
        }

        public void Reset()
        {
            // Unlike UnCast, the object is dropped without saving its position and is not
            // destroyed; scale and position go back to 1 and zero.
            InstanceObject = null;
            Renderer = null;
            CharacterController = null;
            Boxcollider = null;
            mBoneIds.Clear();
            mScale = 1f;
            mPos = Vector3.zero;
        }
    }
}
