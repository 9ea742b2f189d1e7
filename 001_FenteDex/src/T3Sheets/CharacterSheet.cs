/*
 * Wraps one race record (DfnRaceStats) and turns it into lookup data for building a character.
 * That data is a bone name per logical body part, default face and hair meshes per sex, static
 * effect names grouped by slot, and four texture names. Serial fills m2RaceStats and then calls
 * AfterSerial, and BuildSheet builds the derived collections. The remaining getters read
 * EntityClient or the male and female DefaultEquipment parts directly, mostly returning an empty
 * string or 0 when that part is null. GetBoneName and GetStaticEffect index the built collections
 * by the integer value of their enum arguments.
 */
using System;
using System.Collections.Generic;
using Common;
using ZenraLix;
namespace T3Sheets
{
    public class CharacterSheet : EntitySheet
    {
        /// <summary>
        /// The number of slots in _CharacterStaticFxList. OtherFx entries with a GroundID of this
        /// value or above are dropped, and GetStaticEffect returns null for such types.
        /// </summary>
        private const int StaticFxTypeCount = 11;
        /// <summary>
        /// Null when the record has no BodyToBone block; GetBoneName then returns an empty string
        /// for every bone.
        /// </summary>
        private List<string> _BodyToBone;
        private string[] _textureName;
        private RaceClass _RaceClass;
        private DfnRaceStats m2RaceStats = new DfnRaceStats();
        /// <summary>
        /// Slot lists are created lazily, so a slot with no effects stays null rather than holding
        /// an empty list.
        /// </summary>
        private List<string>[] _CharacterStaticFxList = new List<string>[StaticFxTypeCount];
        public CharacterSheet()
        {
        }
        public override bool Serial(ref MemStream memStream)
        {
            m2RaceStats.Serial(ref memStream);
            AfterSerial();
            return true;
        }
        protected override bool BuildSheet()
        {
            mSheetType = EntitySheet.SheetType.Player;
            if (m2RaceStats.BodyToBone != null)
            {
                // GetBoneName uses the list position as the integer value of
                // FxStickMode.TStickBone, so this order must not change. The list holds 16 entries
                // and the last is an empty string, so index 15 yields "". Index 16 or above also
                // yields "", through the Count check.
                _BodyToBone = new List<string>
                {
                    m2RaceStats.BodyToBone.Head,
                    m2RaceStats.BodyToBone.Chest,
                    m2RaceStats.BodyToBone.LeftHand,
                    m2RaceStats.BodyToBone.RightHand,
                    m2RaceStats.BodyToBone.LeftArm,
                    m2RaceStats.BodyToBone.RightArm,
                    m2RaceStats.BodyToBone.LeftLeg,
                    m2RaceStats.BodyToBone.RightLeg,
                    m2RaceStats.BodyToBone.LeftFoot,
                    m2RaceStats.BodyToBone.RightFoot,
                    m2RaceStats.BodyToBone.LeftHorn,
                    m2RaceStats.BodyToBone.RightHorn,
                    m2RaceStats.BodyToBone.LeftEye,
                    m2RaceStats.BodyToBone.RightEye,
                    m2RaceStats.BodyToBone.Tail,
                    string.Empty
                };
            }
            // A new RaceClass is created on each build, so meshes from an earlier build are not
            // kept. Each block below is skipped independently when any link in its null chain is
            // missing.
            _RaceClass = new RaceClass();
            if (m2RaceStats.DefaultEquipment != null && m2RaceStats.DefaultEquipment.MaleEquipment != null && m2RaceStats.DefaultEquipment.MaleEquipment.BodySource != null)
            {
                DfnBodySource[] maleFaces = m2RaceStats.DefaultEquipment.MaleEquipment.BodySource.Face;
                if (maleFaces != null)
                {
                    foreach (DfnBodySource source in maleFaces)
                    {
                        // Each DfnBodySource becomes one MeshClass in record order, so index i in
                        // the mesh list matches the i-th Face entry of the record.
                        _RaceClass.maleClass.face.MeshList.Add(new MeshClass(source.ShowName, source.Mesh, source.Texture));
                    }
                }
                DfnBodySource[] maleHairs = m2RaceStats.DefaultEquipment.MaleEquipment.BodySource.Hair;
                if (maleHairs != null)
                {
                    foreach (DfnBodySource source in maleHairs)
                    {
                        _RaceClass.maleClass.hair.MeshList.Add(new MeshClass(source.ShowName, source.Mesh, source.Texture));
                    }
                }
            }
            if (m2RaceStats.DefaultEquipment != null && m2RaceStats.DefaultEquipment.FemaleEquipment != null && m2RaceStats.DefaultEquipment.FemaleEquipment.BodySource != null)
            {
                DfnBodySource[] femaleFaces = m2RaceStats.DefaultEquipment.FemaleEquipment.BodySource.Face;
                if (femaleFaces != null)
                {
                    foreach (DfnBodySource source in femaleFaces)
                    {
                        _RaceClass.femalClass.face.MeshList.Add(new MeshClass(source.ShowName, source.Mesh, source.Texture));
                    }
                }
                DfnBodySource[] femaleHairs = m2RaceStats.DefaultEquipment.FemaleEquipment.BodySource.Hair;
                if (femaleHairs != null)
                {
                    foreach (DfnBodySource source in femaleHairs)
                    {
                        _RaceClass.femalClass.hair.MeshList.Add(new MeshClass(source.ShowName, source.Mesh, source.Texture));
                    }
                }
            }
            // Groups effect names by GroundID. Example: entries (2,"a"), (2,"a"), (2,"b") and
            // (13,"c") give slot 2 = ["a","b"]; "c" is dropped because 13 is not below 11.
            if (m2RaceStats.OtherFx != null)
            {
                int count = m2RaceStats.OtherFx.Length;
                for (int i = 0; i < count; i++)
                {
                    int groundID = m2RaceStats.OtherFx[i].GroundID;
                    if (groundID < StaticFxTypeCount)
                    {
                        if (_CharacterStaticFxList[groundID] == null)
                        {
                            _CharacterStaticFxList[groundID] = new List<string>();
                        }
                        // Duplicates within a slot are skipped, and the first-seen order is kept.
                        if (!_CharacterStaticFxList[groundID].Contains(m2RaceStats.OtherFx[i].FxName))
                        {
                            _CharacterStaticFxList[groundID].Add(m2RaceStats.OtherFx[i].FxName);
                        }
                    }
                }
            }
            // Always four slots. With no EntityClient all four are empty strings; otherwise each
            // holds whatever its texture field contains.
            _textureName = new string[4];
            if (m2RaceStats.EntityClient != null)
            {
                _textureName[0] = m2RaceStats.EntityClient.TextureName;
                _textureName[1] = m2RaceStats.EntityClient.SecondTexture;
                _textureName[2] = m2RaceStats.EntityClient.ThirdTexture;
                _textureName[3] = m2RaceStats.EntityClient.ForthTexture;
            }
            else
            {
                for (int i = 0; i < _textureName.Length; i++)
                {
                    _textureName[i] = string.Empty;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the slot's list itself, not a copy, so callers share the sheet's list. Returns
        /// null when the slot had no effects or the type is 11 or above.
        /// </summary>
        public List<string> GetStaticEffect(TCharacterStaticFXType type)
        {
            if ((int)type < StaticFxTypeCount)
            {
                return _CharacterStaticFxList[(int)type];
            }
            return null;
        }
        public double WalkSpeed
        {
            get
            {
                return 0d;
            }
        }
        public float CreatureOffset
        {
            get
            {
                return 0f;
            }
        }
        /// <summary>
        /// MaleOffset and FemaleOffset return that equipment's NamePosZNormal cast to float, or 0
        /// when the equipment block is missing.
        /// </summary>
        public float MaleOffset
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.MaleEquipment == null)
                {
                    return 0f;
                }
                return (float)m2RaceStats.DefaultEquipment.MaleEquipment.NamePosZNormal;
            }
        }
        public float FemaleOffset
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.FemaleEquipment == null)
                {
                    return 0f;
                }
                return (float)m2RaceStats.DefaultEquipment.FemaleEquipment.NamePosZNormal;
            }
        }
        /// <summary>
        /// The check against Count means that a null list, or any index past the built list,
        /// returns an empty string.
        /// </summary>
        public string GetBoneName(FxStickMode.TStickBone logicBone)
        {
            if (_BodyToBone != null && _BodyToBone.Count > (int)logicBone)
            {
                return _BodyToBone[(int)logicBone];
            }
            return string.Empty;
        }
        public RaceClass raceClass
        {
            get
            {
                return _RaceClass;
            }
        }
        public string mShowName
        {
            get
            {
                if (m2RaceStats.EntityClient == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.EntityClient.ShowName;
            }
        }
        public string mAssetPath
        {
            get
            {
                if (m2RaceStats.EntityClient == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.EntityClient.AssetPath;
            }
        }
        public string mMeshName
        {
            get
            {
                if (m2RaceStats.EntityClient == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.EntityClient.MeshName;
            }
        }
        public string WeaponName
        {
            get
            {
                if (m2RaceStats.EntityClient == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.EntityClient.SecondTexture;
            }
        }
        /// <summary>
        /// Returns the four-slot texture array built in BuildSheet; the same instance is handed out
        /// on each call.
        /// </summary>
        public string[] mColorName
        {
            get
            {
                return _textureName;
            }
        }
        public string mFemaleHeadIcon
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.FemaleEquipment == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.DefaultEquipment.FemaleEquipment.HeadIcon;
            }
        }
        public string mMaleHeadIcon
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.MaleEquipment == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.DefaultEquipment.MaleEquipment.HeadIcon;
            }
        }
        public string mFemaleHalfAtlas
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.FemaleEquipment == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.DefaultEquipment.FemaleEquipment.HalfAtlas;
            }
        }
        public string mMaleHalfAtlas
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.MaleEquipment == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.DefaultEquipment.MaleEquipment.HalfAtlas;
            }
        }
        public string mFemaleHalfIcon
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.FemaleEquipment == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.DefaultEquipment.FemaleEquipment.HalfIcon;
            }
        }
        public string mMaleHalfIcon
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.MaleEquipment == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.DefaultEquipment.MaleEquipment.HalfIcon;
            }
        }
        public int mHP
        {
            get
            {
                return 0;
            }
        }
        public int mMP
        {
            get
            {
                return 0;
            }
        }
        public string[] mWeapons
        {
            get
            {
                return null;
            }
        }
        public string mAnimConfig
        {
            get
            {
                if (m2RaceStats.EntityClient == null)
                {
                    return string.Empty;
                }
                return m2RaceStats.EntityClient.AnimConfig;
            }
        }
        /// <summary>
        /// FemaleScale and MaleScale return CharacterScalePos cast to float. They fall back to 0
        /// when the equipment block is missing, while OtherScale is fixed at 1.
        /// </summary>
        public float FemaleScale
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.FemaleEquipment == null)
                {
                    return 0f;
                }
                return (float)m2RaceStats.DefaultEquipment.FemaleEquipment.CharacterScalePos;
            }
        }
        public float MaleScale
        {
            get
            {
                if (m2RaceStats.DefaultEquipment == null || m2RaceStats.DefaultEquipment.MaleEquipment == null)
                {
                    return 0f;
                }
                return (float)m2RaceStats.DefaultEquipment.MaleEquipment.CharacterScalePos;
            }
        }
        public float OtherScale
        {
            get
            {
                return 1f;
            }
        }
    }
}
