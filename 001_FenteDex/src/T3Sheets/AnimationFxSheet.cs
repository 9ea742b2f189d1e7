/*
 * Describes one particle effect entry. It is filled either from its own stream through `Serial`,
 * or from a `DfnAnimationFx` already embedded in a parent set through `BuildSheet(SheetDfn)`. Both
 * paths end in `AfterSerial`, and the protected `BuildSheet` then derives the scale, stick mode,
 * repeat mode and low-quality-device flags. The remaining properties read the record directly,
 * converting units where needed.
 */
using ZenraLix;
namespace T3Sheets
{
    public class AnimationFxSheet : EntitySheet
    {
        bool _ScaleFX;

        public enum TRepeatMode
        {
            Loop,
            Respawn,
            RespawnAndCut
        }

        /// <summary>
        /// Cast from the record's integer code in `BuildSheet`: 0 is `Loop`, 1 is `Respawn` and 2
        /// is `RespawnAndCut`.
        /// </summary>
        TRepeatMode _RepeatMode;
        bool _HideOnLQDevice;

        public FxStickMode StickMode;

        private DfnAnimationFx m2AnimationFx = new DfnAnimationFx();

        public AnimationFxSheet() { }
        
        public override bool Serial(ref MemStream memStream)
        {
            m2AnimationFx.Serial(ref memStream);
            AfterSerial();

            return true;
        }

        public override bool BuildSheet(SheetDfn sheetDfn)
        {
            mSheetType = SheetType.Animation_fx;
            // A definition of another type is ignored. The default empty record stays,
            // `AfterSerial` is not called, and the method still returns true.
            DfnAnimationFx animationFx = sheetDfn as DfnAnimationFx;
            if (null != animationFx)
            {
                m2AnimationFx = animationFx;
                AfterSerial();
            }

            return true;
        }

        protected override bool BuildSheet()
        {
            _ScaleFX = SheetSerialCommon.StringToBoolean(m2AnimationFx.ScaleFx);
            StickMode.Build(m2AnimationFx.StickMode);
            _RepeatMode = (TRepeatMode)m2AnimationFx.RepeatMode;
            _HideOnLQDevice = SheetSerialCommon.StringToBoolean(m2AnimationFx.HideOnLQDevice);

            return true;
        }

        public string PSName { get { return m2AnimationFx.PSName; } }
        public string TrajectoryAnim { get { return string.Empty; } }
        public bool ScaleFX { get { return _ScaleFX; } }
        public TRepeatMode RepeatMode { get { return _RepeatMode; } }
        /// <summary>
        /// Stored in milliseconds, so 250 becomes 0.25 seconds.
        /// </summary>
        public float mPlayDelay { get { return m2AnimationFx.PlayDelay / 1000.0f; } }
        public float mMaxY { get { return (float)m2AnimationFx.TopY; } }
        public float mMaxZ { get { return (float)m2AnimationFx.TopZ; } }
        public int mDeltaYHalfPI { get { return m2AnimationFx.DeltaHalfPiY; } }
        public int mDeltaZHalfPI { get { return m2AnimationFx.DeltaHalfPiZ; } }
        public int mHalfCycleCount { get { return m2AnimationFx.HalfCycleCount; } }
        public bool mHideOnLQDevice { get { return _HideOnLQDevice; } }
    } //public class AnimationFxSheet : EntitySheet
} //namespace T3Sheets
