/*
 * Reads one special-effect definition from a stream and exposes its non-empty effect parameters as
 * an ordered list. Serial fills the definition and then runs the base AfterSerial step, and
 * BuildSheet turns the six effect slots into the list.
 */
using System;
using System.Collections.Generic;
using ZenraLix;
using Common;

namespace T3Sheets
{
    public class SpecialEffectSheet : EntitySheet
    {
        /// <summary>
        /// Null until BuildSheet runs. GetEffectParamList returns this same instance, so callers
        /// can see and change the stored list.
        /// </summary>
        private List<String> _SpecialEffectList;

        private DfnSpecialEffect m2SpecialEffect = new DfnSpecialEffect();

        public SpecialEffectSheet() { }

        public override bool Serial(ref MemStream memStream)
        {
            m2SpecialEffect.Serial(ref memStream);
            AfterSerial();
            return true;
        }
        protected override bool BuildSheet()
        { 
            // Slots are taken in order 1 to 6 and null or empty ones are skipped. For example,
            // Effect1="a", Effect2="", Effect3="b" gives ["a","b"].
            _SpecialEffectList = new List<string>();
            if (!string.IsNullOrEmpty(m2SpecialEffect.Effect1))
            {
                _SpecialEffectList.Add(m2SpecialEffect.Effect1);
            }
            if (!string.IsNullOrEmpty(m2SpecialEffect.Effect2))
            {
                _SpecialEffectList.Add(m2SpecialEffect.Effect2);
            }
            if (!string.IsNullOrEmpty(m2SpecialEffect.Effect3))
            {
                _SpecialEffectList.Add(m2SpecialEffect.Effect3);
            }
            if (!string.IsNullOrEmpty(m2SpecialEffect.Effect4))
            {
                _SpecialEffectList.Add(m2SpecialEffect.Effect4);
            }
            if (!string.IsNullOrEmpty(m2SpecialEffect.Effect5))
            {
                _SpecialEffectList.Add(m2SpecialEffect.Effect5);
            }
            if (!string.IsNullOrEmpty(m2SpecialEffect.Effect6))
            {
                _SpecialEffectList.Add(m2SpecialEffect.Effect6);
            }
            return true;
        }

        public List<String> GetEffectParamList()
        {
            return _SpecialEffectList;
        }
    }
}
