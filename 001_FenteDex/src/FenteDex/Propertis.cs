/*
 * Stores 64 boolean entity flags decoded from a long and reports each flag that flips through the
 * OnPropertyChanged delegate. SetValue copies the current bits into the previous set before
 * overwriting, and that copy is what changes are compared against. The upper 32 flags expire: once
 * IsOutTime sees more than 30 seconds without a SetValue, it clears them and notifies for each
 * one.
 */
using Common;
using ZenraLix;
using UnityEngine;
using T3Sheets;

namespace FenteDex
{
    public class Propertis
    {
        /// <summary>
        /// Receives the bit index cast to TProperty together with its new value.
        /// </summary>
        public delegate void PropertyChanged(TProperty property, bool value);

        /// <summary>
        /// Holds the bits as they were before the latest SetValue, used only to detect flips.
        /// </summary>
        private BitSet mOldBitSet;
        private BitSet mBitSet;
        private float mUpdateTime;// 上次属性刷新时间

        public PropertyChanged OnPropertyChanged;

        public Propertis()
        {
            mOldBitSet = new BitSet(64);
            mBitSet = new BitSet(64);
            mUpdateTime = 0f;
        }

        /// <summary>
        /// Bits 0–31 come from the low half of value and bits 32–63 from the high half. For
        /// example, value 0x0000000200000000 gives high32Bit = 2, which sets only bit 33.
        /// </summary>
        public void SetValue(long value)
        {
            for (int i = 0; i < 64; i++)
            {
                mOldBitSet.set(i, mBitSet.Get(i));
            }

            // 更新时间戳
            mUpdateTime = Time.realtimeSinceStartup;

            uint low32Bit = (uint)value;
            uint high32Bit = (uint)(value >> 32);

            mBitSet.SetUint(low32Bit, 0, 32);
            mBitSet.SetUint(high32Bit, 32, 32);

            UpdateChanged();
        }

        /// <summary>
        /// With no subscriber it returns early. The old bits were already copied in SetValue, so
        /// flips seen while nobody listened are not reported later.
        /// </summary>
        private void UpdateChanged()
        {
            if (OnPropertyChanged == null)
            {
                return;
            }

            for (int i = 0; i < 64; i++)
            {
                bool newValue = mBitSet.Get(i);
                if (mOldBitSet.Get(i) != newValue)
                {
                    OnPropertyChanged((TProperty)i, newValue);
                }
            }
        }

        /// <summary>
        /// Clears both bit sets without notifying anyone and marks the object as never updated.
        /// </summary>
        public void Reset()
        {
            mOldBitSet.ClearAll();
            mBitSet.ClearAll();
            mUpdateTime = 0f;
        }

        // 是否可攻击
        public bool IsAttackable()
        {
            // The query reads bit 6 of the latest value.
            return mBitSet.Get(6);
        }

        // 刷新时间超时，清空高32位
        public bool IsOutTime()
        {
            
            // A zero timestamp, from a new or reset object or from an earlier timeout, counts as
            // out of time. Past 30 seconds, each bit from 32 to 63 is cleared and reported as
            // false whether or not it was set. The timestamp then resets, so later calls return
            // true through this check.
            if (mUpdateTime == 0) // 新对象
            {
                return true;
            }

            float gap = Time.realtimeSinceStartup - mUpdateTime;

            if (gap > 30f)
            {
                for (int i = 32; i < 64; i++)
                {
                    mBitSet.set(i, false);
                    if (OnPropertyChanged != null)
                    {
                        OnPropertyChanged((TProperty)i, false);
                    }
                }

                mUpdateTime = 0f;
            }
            
            return gap > 30f;
        }

        // 个人属性：whirlwind	旋风技能
        public bool IsWhirlWind()
        {
            // True when either bit 55 or bit 58 is set.
            bool b1 = mBitSet.Get(55);
            bool b2 = mBitSet.Get(58);

            return b1 || b2;
        }

        // 个人属性：giddystate	晕眩
        public bool IsGiddyState()
        {
            bool b = mBitSet.Get(32);
            
            return b;
        }

        // 个人属性：sleepstate	睡眠
        public bool IsSleepState()
        {
            return mBitSet.Get(33);
        }

        // 个人属性：confusionstate	混乱
        public bool IsConfusionState()
        {
            return mBitSet.Get(34);
        }

        // 个人属性：slientstate	沉默
        public bool IsSlientState()
        {
            return mBitSet.Get(35);
        }

        // 个人属性：techspecialactionstate	绯影捆绑
        public bool IsTieState()
        {
            return mBitSet.Get(36);
        }

        // 个人属性：fastenstate	曼陀罗定身
        public bool IsFastenState()
        {
            return mBitSet.Get(37);
        }

        // 个人属性：foxstate	变狐狸
        public bool IsFoxState()
        {
            return mBitSet.Get(38);
        }

        // 个人属性：stonestate	石化
        public bool IsStoneState()
        {
            return mBitSet.Get(39);
        }

        // 个人属性：blindstate	致盲
        public bool IsBlindState()
        {
            return mBitSet.Get(40);				
        }

    }
}
