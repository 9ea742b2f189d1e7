using Common;
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// The animation being played by an entity, with when it started.
    /// </summary>
    public class EntityAnimation
    {
        /// <summary>
        /// Assumed length of a non-looping animation at speed 1; clip lengths are not read.
        /// </summary>
        public const float DefaultLength = 1f;

        public AnimationData Data;
        public float StartTime;

        public EntityAnimation()
        {
            Data.Reset();
        }

        public bool IsLoop()
        {
            return Data.AnimWrapMode == WrapMode.Loop;
        }

        public bool IsPlaying()
        {
            if (string.IsNullOrEmpty(Data.AnimationName))
            {
                return false;
            }
            if (IsLoop())
            {
                return true;
            }
            float speed = Data.AnimationSpeed > 0f ? Data.AnimationSpeed : 1f;
            return Time.time - StartTime < DefaultLength / speed;
        }

        /// <summary>
        /// Whether the animation may be interrupted now: breakable ones always, others once done.
        /// </summary>
        public bool IsBrk()
        {
            return Data.AnimationBrk || !IsPlaying();
        }
    }

    /// <summary>
    /// Plays the animations of an entity's scene object by state, looking the clip up in the
    /// entity's animation sheet for its current mode.
    /// </summary>
    public class EntityAnimationManager
    {
        public EntityAnimation CurrentAnim = new EntityAnimation();

        private GameObject mObject;

        public void Bind(GameObject go)
        {
            mObject = go;
        }

        public void Reset()
        {
            mObject = null;
            CurrentAnim = new EntityAnimation();
        }

        public TAnimStateStateId CurrentState
        {
            get { return CurrentAnim.Data.StateID; }
        }

        public bool CurrentAnimIsPlaying()
        {
            return CurrentAnim.IsPlaying();
        }

        /// <summary>
        /// Plays the clip the sheet gives for (mode, state); false when there is none.
        /// </summary>
        public bool Play(CAnimationSheet sheet, MBEHAV.EMode mode, TAnimStateStateId state, WrapMode wrapMode)
        {
            CAnimationNameSheet anim = null;
            if (sheet != null)
            {
                anim = sheet.GetAnimation(mode, state);
                if (anim == null && mode != MBEHAV.EMode.NORMAL)
                {
                    anim = sheet.GetAnimation(MBEHAV.EMode.NORMAL, state);
                }
            }

            EntityAnimation next = new EntityAnimation();
            next.Data.StateID = state;
            next.StartTime = Time.time;
            if (anim != null)
            {
                next.Data.AnimationName = anim.AnimaitonName;
                next.Data.AnimationBrk = anim.BrkPlaying;
                next.Data.AnimationSpeed = anim.AnimationSpeed > 0f ? anim.AnimationSpeed : 1f;
                next.Data.AnimWrapMode = (wrapMode != WrapMode.Default) ? wrapMode : anim.AnimWrapMode;
                next.Data.IsCrossFade = anim.IsCrossFade;
            }
            else
            {
                next.Data.AnimWrapMode = wrapMode;
            }
            CurrentAnim = next;

            if (anim == null || mObject == null || mObject.animation == null || string.IsNullOrEmpty(anim.AnimaitonName))
            {
                return false;
            }
            mObject.animation.wrapMode = next.Data.AnimWrapMode;
            mObject.animation.Play(anim.AnimaitonName);
            return true;
        }
    }
}
