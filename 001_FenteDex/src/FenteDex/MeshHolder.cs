using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Asset that carries a mesh (or mesh prefab) together with the names of the bones it is
    /// skinned to, so the mesh can be bound to another skeleton.
    /// </summary>
    public class MeshHolder : ScriptableObject
    {
        public Object MeshContent;
        public string[] BoneContent;
    }
}
