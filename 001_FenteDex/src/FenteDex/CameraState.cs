using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Per-scene camera settings placed on the main camera: the sight type for
    /// SmoothCameraAdvanced, the map size and the offset of the map origin in the world.
    /// </summary>
    public class CameraState : MonoBehaviour
    {
        public int SightType = 0;
        public int mWidth = 256;
        public int mHeight = 256;
        public float mX = 0f;
        public float mZ = 0f;
    }
}
