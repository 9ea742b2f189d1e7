/*
 * Turns a serialized `DfnAnimationFxSet` into values for one animation effect set: three attack
 * animation ids, a random animation mode, totem and play-on-self flags, optional attached audio
 * and up to four particle effect entries. `Serial` fills the raw record and calls `AfterSerial`.
 * `BuildSheet` then casts integer codes to enums, turns string flags into booleans through
 * `SheetSerialCommon`, and builds one `AnimationFxSheet` per filled `Fx` slot. `NextSkillID` and
 * `GetSpecialEffect` read the raw record directly.
 */
using Common;
using System.Collections.Generic;
using ZenraLix;
namespace T3Sheets
{
    public class AnimationFxSetSheet : EntitySheet
    {
        // 动画
        TAnimStateStateId[] _AttackAnims = new TAnimStateStateId[3];
        public TAnimStateStateId[] AttackAnims { get { return _AttackAnims; } }

        /// <summary>
        /// Stays null, not empty, when none of the four `Fx` slots has a `PSName`, so callers must
        /// check for null.
        /// </summary>
        List<AnimationFxSheet> _FX = null;
        public List<AnimationFxSheet> FX { get { return _FX; } }

        EAnimRandType _RandAnimMode;
        public EAnimRandType RandAnimMode { get { return _RandAnimMode; } }

        //图腾
        bool _IsTotem;
        public bool IsTotem { get { return _IsTotem; } }

        public int NextSkillID
        {
            get { return m2AnimationFxSet.NextSkillEffect; }
        }

        bool _PlayOnSelf;
        public bool PlayOnSelf { get { return _PlayOnSelf; } }

        /// <summary>
        /// Null unless `AttachedAudio` is a non-empty string.
        /// </summary>
        AudioSheet _Audio;
        public AudioSheet Audio
        {
            get { return _Audio; }
        }

        private DfnAnimationFxSet m2AnimationFxSet = new DfnAnimationFxSet();

        public AnimationFxSetSheet() { }
        
        public override bool Serial(ref MemStream memStream)
        {
            m2AnimationFxSet.Serial(ref memStream);
            AfterSerial();

            return true;
        }

        protected override bool BuildSheet()
        {
           mSheetType = SheetType.Animation_fx_set;
            // audio
            if (null != m2AnimationFxSet.AttachedAudio &&
                "" != m2AnimationFxSet.AttachedAudio)
            {
                _Audio = new AudioSheet();
                _Audio.LoadAudioSheet(m2AnimationFxSet.AttachedAudio);
            }

            _AttackAnims[0] = (TAnimStateStateId)m2AnimationFxSet.AtkAnim0;
            _AttackAnims[1] = (TAnimStateStateId)m2AnimationFxSet.AtkAnim1;
            _AttackAnims[2] = (TAnimStateStateId)m2AnimationFxSet.AtkAnim2;
            // Integer codes are cast straight to enums with no range check, so an unknown code
            // becomes an unnamed enum value.
            _RandAnimMode = (EAnimRandType)m2AnimationFxSet.RandAnimMode;
            _IsTotem = SheetSerialCommon.StringToBoolean(m2AnimationFxSet.IsTotem);
            _PlayOnSelf = SheetSerialCommon.StringToBoolean(m2AnimationFxSet.PlayOnSelf);

            // A slot counts only if it exists and has a particle system name. Slots are appended
            // from `Fx0` to `Fx3`, so list index and slot number differ when earlier slots are
            // empty: if only `Fx2` is filled, `FX[0]` is built from `Fx2`.
            if (null != m2AnimationFxSet.Fx0 && 
                !string.IsNullOrEmpty(m2AnimationFxSet.Fx0.PSName))
            {
                // Each item adopts the embedded definition through the `BuildSheet(SheetDfn)`
                // overload instead of reading its own stream.
                AnimationFxSheet item = new AnimationFxSheet();
                item.BuildSheet(m2AnimationFxSet.Fx0);

                if (null == _FX)
                {
                    _FX = new List<AnimationFxSheet>();
                }

                _FX.Add(item);
            }

            if (null != m2AnimationFxSet.Fx1 && 
                !string.IsNullOrEmpty(m2AnimationFxSet.Fx1.PSName))
            {
                AnimationFxSheet item = new AnimationFxSheet();
                item.BuildSheet(m2AnimationFxSet.Fx1);

                if (null == _FX)
                {
                    _FX = new List<AnimationFxSheet>();
                }

                _FX.Add(item);
            }

            if (null != m2AnimationFxSet.Fx2 && 
                !string.IsNullOrEmpty(m2AnimationFxSet.Fx2.PSName))
            {
                AnimationFxSheet item = new AnimationFxSheet();
                item.BuildSheet(m2AnimationFxSet.Fx2);

                if (null == _FX)
                {
                    _FX = new List<AnimationFxSheet>();
                }

                _FX.Add(item);
            }
            
            if (null != m2AnimationFxSet.Fx3 && 
                !string.IsNullOrEmpty(m2AnimationFxSet.Fx3.PSName))
            {
                AnimationFxSheet item = new AnimationFxSheet();
                item.BuildSheet(m2AnimationFxSet.Fx3);

                if (null == _FX)
                {
                    _FX = new List<AnimationFxSheet>();
                }

                _FX.Add(item);
            }

            return true;
        }

        public string GetSpecialEffect()
        {
            return m2AnimationFxSet.SpecialEffect;
        }
    } //public class AnimationFxSetSheet : EntitySheet
} //namespace T3Sheets
