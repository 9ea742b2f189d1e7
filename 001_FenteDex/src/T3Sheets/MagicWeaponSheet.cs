/*
 * A magic weapon, which is also a pet ("magic_weapon" sheet): its name and quality, icon, model,
 * level cap and the costs of advancing and of washing its skills. Quality is read from its name in
 * the sheet ("White", "Green", ...); a missing or unknown name gives Quality.Unknown.
 */
using System;
using System.Text;
using Common;
using GalsaTix;
using ZenraLix;

namespace T3Sheets
{
    public class MagicWeaponSheet : EntitySheet
    {
        private DfnMagicWeapon m2MagicWeapon = new DfnMagicWeapon();
        private Quality _Quality = Quality.Unknown;
        private StringBuilder mStrBuilder = new StringBuilder(32);

        public MagicWeaponSheet()
        {
        }

        public override bool Serial(ref MemStream memStream)
        {
            m2MagicWeapon.Serial(ref memStream);
            AfterSerial();
            return true;
        }

        protected override bool BuildSheet()
        {
            mSheetType = SheetType.MagicWeapon;
            _Quality = Quality.Unknown;
            if (!string.IsNullOrEmpty(m2MagicWeapon.Quality))
            {
                Quality quality;
                if (Enum.TryParse<Quality>(m2MagicWeapon.Quality, true, out quality))
                {
                    _Quality = quality;
                }
            }
            return true;
        }

        public Quality GetQuality()
        {
            return _Quality;
        }

        public string GetName()
        {
            return m2MagicWeapon.Name;
        }

        /// <summary>
        /// The name in the tooltip style of its quality (TipNameLv1 for white up to TipNameLv5 for orange).
        /// </summary>
        public string GetNameWithColor()
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("<S={0}>{1}</S>", GetQualityStyle(), m2MagicWeapon.Name);
            return mStrBuilder.ToString();
        }

        /// <summary>
        /// As GetNameWithColor, followed by the static string of its potential.
        /// </summary>
        public string GetNameWithColorAndPotential()
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("<S={0}>{1}{2}</S>", GetQualityStyle(), m2MagicWeapon.Name,
                StringManagerParser.instance().GetStaticStringVal(m2MagicWeapon.Potential.ToString()));
            return mStrBuilder.ToString();
        }

        private string GetQualityStyle()
        {
            switch (_Quality)
            {
                case Quality.Green:
                    return "TipNameLv2";
                case Quality.Blue:
                    return "TipNameLv3";
                case Quality.Purple:
                    return "TipNameLv4";
                case Quality.Orange:
                    return "TipNameLv5";
                default:
                    return "TipNameLv1";
            }
        }

        public uint GetPotential()
        {
            return m2MagicWeapon.Potential;
        }

        public string GetAtlas()
        {
            return m2MagicWeapon.Atlas;
        }

        public string GetSprite()
        {
            return m2MagicWeapon.Sprite;
        }

        public uint GetMaxLevel()
        {
            return m2MagicWeapon.MaxLevel;
        }

        public string GetAdvanceSheet()
        {
            return m2MagicWeapon.AdvanceSheet;
        }

        public DfnMWConsumeCard[] GetConsumeCards()
        {
            return m2MagicWeapon.ConsumCardList;
        }

        public DfnMWConsumeItem[] GetConsumeItems()
        {
            return m2MagicWeapon.ConsumItemList;
        }

        public int GetConsumeLingQi()
        {
            return m2MagicWeapon.ConsumeLingQi;
        }

        public int GetConsumeMoney()
        {
            return m2MagicWeapon.ConsumeMoney;
        }

        public int GetWashSkillLingQi()
        {
            return m2MagicWeapon.WashSkillLingQi;
        }

        public int GetWashSkillMoney()
        {
            return m2MagicWeapon.WashSkillMoney;
        }

        public int GetBringLevel()
        {
            return m2MagicWeapon.BringLevel;
        }

        public string GetPetType()
        {
            return m2MagicWeapon.MagicWeaponType;
        }

        public int GetPrice()
        {
            return m2MagicWeapon.SellPrice;
        }

        public string GetModel()
        {
            return m2MagicWeapon.Model;
        }

        public string GetTexture()
        {
            return m2MagicWeapon.Texture;
        }

        public string GetFx()
        {
            return m2MagicWeapon.Fx;
        }

        public float GetNameHeight()
        {
            return (float)m2MagicWeapon.NamePosZNormal;
        }

        /// <summary>
        /// Scale of the pet shown on its own (in the pet house, with no owner).
        /// </summary>
        public float GetScale()
        {
            return (float)m2MagicWeapon.Scale;
        }

        /// <summary>
        /// Scale of the pet following its owner.
        /// </summary>
        public float GetScaleNotInPetHouse()
        {
            return (float)m2MagicWeapon.ScaleOfInMaster;
        }
    }
}
