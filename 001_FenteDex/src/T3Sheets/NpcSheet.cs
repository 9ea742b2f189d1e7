/*
 * A creature ("creature" sheet): an NPC, monster, collection point, widget, box or gate. NpcType
 * is the creature's entity type as written in the sheet ("NPC", "Monster", "Collection", or a
 * SimpleNpcType name). The names and portraits shown in the UI come from its basics and client
 * rows.
 */
using ZenraLix;

namespace T3Sheets
{
    public class NpcSheet : EntitySheet
    {
        /// <summary>
        /// Kinds of visual bone offsets a creature model may define.
        /// </summary>
        public class VisualBones
        {
            public enum VisualBoneType
            {
                FxStickBone = 0,
                Unknown,
            }
        }

        private DfnCreature m2Creature = new DfnCreature();

        public NpcSheet()
        {
        }

        public override bool Serial(ref MemStream memStream)
        {
            m2Creature.Serial(ref memStream);
            AfterSerial();
            return true;
        }

        protected override bool BuildSheet()
        {
            mSheetType = SheetType.Npc;
            return true;
        }

        public string NpcType
        {
            get { return m2Creature.EntityType; }
        }

        public string mShowName
        {
            get { return m2Creature.EntityClient != null ? m2Creature.EntityClient.ShowName : string.Empty; }
        }

        public string mShortName()
        {
            return m2Creature.Basics != null ? m2Creature.Basics.ShortName : string.Empty;
        }

        public string mHeadIcon
        {
            get { return m2Creature.Basics != null ? m2Creature.Basics.HeadIcon : string.Empty; }
        }

        public string mHalfAtals
        {
            get { return m2Creature.Basics != null ? m2Creature.Basics.HalfAtlas : string.Empty; }
        }

        public string mHalfIcon
        {
            get { return m2Creature.Basics != null ? m2Creature.Basics.HalfIcon : string.Empty; }
        }
    }
}
