/*
 * Builds a lookup of animations per behaviour mode and state key from a serialized
 * `DfnEntityAnimation`. `CAnimationSheet.BuildSheet` turns each mode record into a `CModeSheet`.
 * That builds one `CStateKeySheet` per state key, which builds a `CAnimationNameSheet` with name,
 * speed, wrap mode, next states and optional audio. After each mode is built, a state whose
 * animation has no audio name gets the shared audio listed for that animation name in the record's
 * `AnimationAudio` table. `GetAnimation` and `GetModeSheet` then search the built arrays one by
 * one by mode and state key.
 */
using Common;
using ZenraLix;
namespace T3Sheets
{
    public class CAnimationNameSheet
    {
        public bool          BrkAtDes;               // 被手动打断后经过结束或死亡时间后是否应该立即改变状态
        public bool          BrkPlaying;             // 这个动作被手动播放的是否应该被打断
        public string        AnimaitonName;          // 动画名称
        public MBEHAV.EMode  NextMode;               // 结束后切换的模式
        public TAnimStateStateId  NestKey;                // 结束后切换状态key
        public float         AnimationSpeed;         // 动画速度
        public AudioSheet    AnimationAudio;         // 附加音效
        public UnityEngine.WrapMode AnimWrapMode;    // 动画的wrap mode
        public bool          IsCrossFade;            // 切换动画的时候是否进行crossfade
        public TAnimStateStateId  OptionalNextKey;        // 可选项
        public float         RandomWeight;           // 随机权重
        
        public CAnimationNameSheet() { }

        public void Build(DfnAnimation sheet)
        {
            // A null record leaves every field at its default, so the name and audio stay null.
            if (null == sheet)
            {
                return;
            }

            BrkAtDes = SheetSerialCommon.StringToBoolean(sheet.BrkAtDes);
            BrkPlaying = SheetSerialCommon.StringToBoolean(sheet.BrkPlay);
            AnimaitonName = sheet.AnimationName;
            // State ids and wrap mode are cast from integer codes without range checks.
            NestKey = (TAnimStateStateId)sheet.DefaultNext;
            AnimationSpeed = (float)sheet.AnimationSpeed;            
            AnimWrapMode = (UnityEngine.WrapMode)sheet.AnimationWrapMode;
            IsCrossFade =  SheetSerialCommon.StringToBoolean(sheet.AnimationCrossFade);
            OptionalNextKey = (TAnimStateStateId)sheet.OptionlNext;
            RandomWeight = sheet.RandomWeight;

            // Left null when the record has no audio string. `CAnimationSheet.BuildSheet` may
            // later fill it from the shared table.
            if (null != sheet.AnimationAudio && 
                sheet.AnimationAudio != string.Empty)
            {
                AnimationAudio = new AudioSheet();
                AnimationAudio.LoadAudioSheet(sheet.AnimationAudio);
            }
        }
    } //public class CAnimationNameSheet

    public class CStateKeySheet
    {
        public TAnimStateStateId	    Key;		   // key
        /// <summary>
        /// Null when the record has no `Animation`. `BuildSheet` skips such states, and
        /// `GetAnimation` returns null for them.
        /// </summary>
        public CAnimationNameSheet	    AnimationName; // name of animation

        public CStateKeySheet () {}

        public void Build(DfnStateKey sheet)
        {
            if (null == sheet)
            {
                return;
            }

            Key = (TAnimStateStateId)sheet.Key;
            if (null != sheet.Animation)
            {
                AnimationName = new CAnimationNameSheet();
                AnimationName.Build(sheet.Animation);
            }
        }
    } //public class CStateKeySheet
    
    public class CModeSheet
    {
        public MBEHAV.EMode mMode;
        /// <summary>
        /// Null, not empty, when the record has no state keys.
        /// </summary>
        public CStateKeySheet[] StateKeys;

        public CModeSheet() { }

        public void Build(DfnAnimationMode sheet)
        {
            if (null == sheet)
            {
                return;
            }

            mMode = (MBEHAV.EMode)sheet.Mode;

            if (null != sheet.StateKey && 
                sheet.StateKey.Length > 0)
            {
                int count = sheet.StateKey.Length;
                // The array matches the record one to one. A null entry in the record still yields
                // a `CStateKeySheet` whose `Key` is the default and whose `AnimationName` is null.
                StateKeys = new CStateKeySheet[count];
                for (int i = 0; i < count; i ++)
                {
                    CStateKeySheet item = new CStateKeySheet();
                    item.Build(sheet.StateKey[i]);

                    StateKeys[i] = item;
                }
            }
        }
    } //public class CModeSheet

    public class CAnimationSheet : EntitySheet
    {
        /// <summary>
        /// Null when the record has no modes; both lookups then return null.
        /// </summary>
        protected CModeSheet[] Modes;

        private DfnEntityAnimation m2Animation = new DfnEntityAnimation();

        public CAnimationSheet() {}
        
        public override bool Serial(ref MemStream memStream)
        {
            m2Animation.Serial(ref memStream);
            AfterSerial();

            return true;
        }
        protected override bool BuildSheet()
        {
            mSheetType = SheetType.Animation;

            if (null != m2Animation.Modes && 
                m2Animation.Modes.Length > 0)
            {
                int modeNum = m2Animation.Modes.Length;
                Modes = new CModeSheet[modeNum];

                for (int modeIndex = 0; modeIndex < modeNum; modeIndex ++)
                {
                    CModeSheet modeSheet = new CModeSheet();
                    modeSheet.Build(m2Animation.Modes[modeIndex]);

                    // Fills in missing audio for each state that has an animation.
                    if (null != modeSheet.StateKeys)
                    {
                        for (int i = 0; i < modeSheet.StateKeys.Length; i ++)
                        {
                            if (null == modeSheet.StateKeys[i].AnimationName)
                            {
                                continue;
                            }

                            // A state keeps its own audio only if the name is non-empty. An
                            // `AudioSheet` with an empty name, for example one loaded from ":500",
                            // falls through and may be replaced by the shared audio.
                            if (null != modeSheet.StateKeys[i].AnimationName.AnimationAudio)
                            {
                                string value = modeSheet.StateKeys[i].AnimationName.AnimationAudio.AudioName;

                                if (!string.IsNullOrEmpty(value))
                                {
                                    continue;
                                }
                            }

                            // For example, a state playing "run" picks the audio of the first
                            // `AnimationAudio` entry whose `AnimationName` is "run". If there is
                            // no match, the state is left as it is.
                            string audio = GetCommonAnimationAudio(modeSheet.StateKeys[i].AnimationName.AnimaitonName);

                            if (string.IsNullOrEmpty(audio))
                            {
                                continue;
                            }

                            // A new `AudioSheet` replaces any existing one, so the delay and loop
                            // of an empty-named sheet are dropped.
                            modeSheet.StateKeys[i].AnimationName.AnimationAudio = new AudioSheet();
                            modeSheet.StateKeys[i].AnimationName.AnimationAudio.LoadAudioSheet(audio);
                        }
                    }

                    // Stored even when the mode record was null. In that case the `CModeSheet` has
                    // the default `mMode` and null `StateKeys`, so no slot in `Modes` is ever
                    // null.
                    Modes[modeIndex] = modeSheet;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the audio string of the first entry whose name matches. Returns empty when the
        /// name is null or empty, or when nothing matches.
        /// </summary>
        private string GetCommonAnimationAudio(string animationName)
        {
            if (null == animationName || animationName == string.Empty)
            {
                return string.Empty;
            }

            if (null != m2Animation.AnimationAudio && 
                  m2Animation.AnimationAudio.Length > 0)
            {
                int count = m2Animation.AnimationAudio.Length;
                for (int i = 0; i < count; i ++)
                {
                    if (animationName == m2Animation.AnimationAudio[i].AnimationName)
                    {
                        return m2Animation.AnimationAudio[i].AnimationAudio;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the same first-match search over `AnimationSpeed`, but returns the whole entry, or
        /// null when there is no match.
        /// </summary>
        private DfnAnimationSpeed GetCommonAnimationSpeed(string animationName)
        {
            if (null == animationName || animationName == string.Empty)
            {
                return null;
            }

            if (null != m2Animation.AnimationSpeed && 
                  m2Animation.AnimationSpeed.Length > 0)
            {
                int count = m2Animation.AnimationSpeed.Length;
                for (int i = 0; i < count; i ++)
                {
                    if (animationName == m2Animation.AnimationSpeed[i].AnimationName)
                    {
                        return m2Animation.AnimationSpeed[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the first mode whose `mMode` matches, then the first state in it whose `Key`
        /// matches. The result is null when `Modes`, the mode or the state is missing, or when that
        /// state has no animation.
        /// </summary>
        public CAnimationNameSheet GetAnimation(MBEHAV.EMode mode , TAnimStateStateId stateID)
        {
            CModeSheet pMode = null;

            if (null == Modes)
            {
                return null;
            }

            for(int modeType = 0 ; modeType < Modes.Length ; ++modeType)
            {
                if (null != Modes[modeType] && Modes[modeType].mMode == mode)
                {
                    pMode = Modes[modeType];
                    break;
                }
            }

            if (null == pMode)
            {
                return null;
            }

            CStateKeySheet pState = null;
            if (null != pMode.StateKeys)
            {
                for (int stateType = 0; stateType < pMode.StateKeys.Length; ++stateType)
                {
                    pState = pMode.StateKeys[stateType];

                    // When keys repeat within a mode, only the first state with that key can be
                    // reached.
                    if (pState.Key == stateID)
                    {
                        return pState.AnimationName;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first mode whose `mMode` equals `mode`, or null when there are no modes or
        /// none match.
        /// </summary>
        public CModeSheet GetModeSheet(MBEHAV.EMode mode)
        {
            CModeSheet pMode = null;

            if (null == Modes)
            {
                return null;
            }

            for(int modeType = 0; modeType < Modes.Length; ++modeType)
            {
                // No null check is needed because `BuildSheet` stores a `CModeSheet` at every
                // index.
                pMode = Modes[modeType];

                if (pMode.mMode == mode)
                {
                    return pMode;
                }
            }

            return null;
        }
    } //public class CAnimationSheet : EntitySheet
} //namespace T3Sheets
