/*
 * Reads a visual-effect sheet from a binary stream and describes how an effect is attached to a
 * character: a stick mode, an optional bone and a positional offset. FXSheet tags itself as an FX
 * sheet, fills its effect definition, and then runs the shared post-load step. FxStickMode is a
 * value type that is either filled from a stick-mode definition or reset to an invalid state.
 */
using ZenraLix;

namespace T3Sheets
{
    public class FXSheet : EntitySheet
    {
        DfnFx m2Fx = new DfnFx();

        public override bool Serial(ref MemStream memStream)
        {
            mSheetType = SheetType.FX;

            // This must run before AfterSerial, which builds from the loaded data and then marks
            // the sheet as loaded.
            m2Fx.Serial(ref memStream);

            AfterSerial();
            return true;
        }
    }

    public struct FxStickMode 
    {
        public enum TStickBone
        {
			Head			= 0,
            Chest			= 1,
            LeftHand		= 2,
            RightHand		= 3,
            LeftArm			= 4,
            RightArm		= 5,
            LeftLeg			= 6,
            RightLeg		= 7,
            LeftFoot		= 8,
            RightFoot		= 9,
            LeftHorm		= 10,
            RightHorm		= 11,
            LeftEye			= 12,
            RightEye		= 13,
            Tail			= 14,
            /// <summary>
            /// NB_StickBone and UnKnown share the value 15, so they compare equal.
            /// </summary>
            NB_StickBone	= 15,
            UnKnown         = 15
        }

        public enum TStickMode
        {
			Spawn						= 0,
			UserBone                    = 1,
			Follow                      = 2,
			AttachWeapon                = 3,
			VisualBone                  = 4,
			BoxColiderTop               = 5,
			None                        = 6,
			FollowNoRotation            = 7,
			OrientedTowardTargeter      = 8,
			UserBoneOrientedTowardTargeter= 9,
			/// <summary>
			/// StaticMatrix and StaticObjectCastRay share the value 10, so they cannot be told
			/// apart after a read.
			/// </summary>
			StaticMatrix				= 10,
			StaticObjectCastRay			= 10,
			UserBoneRay					= 11,
			SpawnPermanent              = 12,
            Unknown                     = 13,
        }

        public TStickMode Mode;
        public TStickBone UserBoneName;
        public float OffsetX;
        public float OffsetY;
        public float OffsetZ;
		public void Reset() {
			Mode				= TStickMode.Unknown;
			UserBoneName		= TStickBone.NB_StickBone;
			OffsetX				= 0f;
			OffsetY				= 0f;
			OffsetZ				= 0f;
		}

        /// <summary>
        /// Only Mode is checked. After Reset it is Unknown, so the value reports invalid whatever
        /// its bone or offsets hold.
        /// </summary>
        public bool IsValid() {
            return Mode != TStickMode.Unknown;
        }

        public void Build( DfnStickMode sheet ) {
            // A null definition yields the Reset state rather than an exception, so IsValid then
            // returns false.
            if( sheet == null ) {
                Reset();
                return;
            }
			Mode				= sheet.StickMode;
			UserBoneName		= sheet.StickBone;
			OffsetX				= (float)sheet.OffsetX;
			OffsetY				= (float)sheet.OffsetY;
			OffsetZ				= (float)sheet.OffsetZ;
        }

        private void serial(BitMemStream itemStream) {
        }
    }
}
