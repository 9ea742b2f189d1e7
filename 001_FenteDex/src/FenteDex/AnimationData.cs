/*
 * Holds the settings for one animation playback request, and Reset restores its defaults.
 */
using UnityEngine;

namespace FenteDex
{
    public struct AnimationData
    {
        public string                   AnimationName;
        public bool                     AnimationBrk;
        public float                    AnimationSpeed;
        public Common.TAnimStateStateId StateID;
        public WrapMode                 AnimWrapMode;
        public bool                     IsCrossFade;

        /// <summary>
        /// The defaults are no clip name, speed 1, StaticStateCount as the state, the default wrap
        /// mode and no cross-fade.
        /// </summary>
        public void Reset()
        {
            AnimationName  = null;
            AnimationBrk   = true;
            AnimationSpeed = 1.0f;
            StateID        = Common.TAnimStateStateId.StaticStateCount;
            AnimWrapMode   = WrapMode.Default;
            IsCrossFade    = false;
        }
    }
}
