using System.Collections.Generic;

namespace FenteDex
{
    /// <summary>
    /// One target of a behaviour: the target's slot plus whether the hit killed it and a
    /// per-target value (damage or heal). A value type: TmpTarget is a scratch record that is
    /// filled in place and copied into a target list.
    /// </summary>
    public struct CMultiTarget
    {
        public static CMultiTarget TmpTarget;

        public byte TargetSlot;
        public bool IsKill;
        public int Info;

        public void Reset()
        {
            TargetSlot = 0xff;
            IsKill = false;
            Info = 0;
        }

        public void Init(byte targetSlot, bool isKill, int info)
        {
            TargetSlot = targetSlot;
            IsKill = isKill;
            Info = info;
        }

        public void Init(int targetSlot, bool isKill, int info)
        {
            Init((byte)targetSlot, isKill, info);
        }
    }

    /// <summary>
    /// Targets of a behaviour. UnPack reads the target-list properties (indices 19-50): each word
    /// holds eight target slots, the first in the lowest byte, and 255 ends the list.
    /// </summary>
    public class CMultiTargets
    {
        public List<CMultiTarget> Targets = new List<CMultiTarget>();

        public void Clear()
        {
            Targets.Clear();
        }

        public void UnPack(ulong[] values, uint count)
        {
            Targets.Clear();
            for (uint i = 0; i < count && i < values.Length; i++)
            {
                ulong word = values[i];
                for (int b = 0; b < 8; b++)
                {
                    byte slot = (byte)((word >> (b * 8)) & 0xFF);
                    if (slot == 0xFF)
                    {
                        return;
                    }
                    CMultiTarget target = new CMultiTarget();
                    target.Init(slot, false, 0);
                    Targets.Add(target);
                }
            }
        }
    }

    /// <summary>
    /// Raw behaviour property value (visual property 5): the low byte is the behaviour kind, the
    /// next 16 bits the skill id and the next 8 the skill level.
    /// </summary>
    public struct CBehaviourValue
    {
        public ulong Value;

        public void Set(ulong value)
        {
            Value = value;
        }

        public byte Behaviour
        {
            get { return (byte)(Value & 0xFF); }
        }

        public short SkillID
        {
            get { return (short)((Value >> 8) & 0xFFFF); }
        }

        public short SkillLevel
        {
            get { return (short)((Value >> 24) & 0xFF); }
        }
    }

    /// <summary>
    /// A behaviour (attack, cast ...) of a character with its targets and the times it was
    /// received and built.
    /// </summary>
    public class CBehaviour
    {
        public CBehaviourValue Behav;
        public CMultiTargets Targets = new CMultiTargets();

        private float mBehavTime;
        private float mBuildTime;

        public void Reset()
        {
            Behav.Set(0);
            Targets.Clear();
            mBehavTime = 0f;
            mBuildTime = 0f;
        }

        public void SetBehavTime(float time)
        {
            mBehavTime = time;
        }

        public float GetBehavTime()
        {
            return mBehavTime;
        }

        public void SetBuildTime(float time)
        {
            mBuildTime = time;
        }

        public float GetBuildTime()
        {
            return mBuildTime;
        }
    }
}
