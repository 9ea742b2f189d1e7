using Common;
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// An item lying on the ground. Its object appears once its drop animation is over
    /// (EntityManager builds it when the dropping entity is removed).
    /// </summary>
    public class ItemEntity : EntityCL
    {
        public ItemEntity()
            : base()
        {
        }

        public override EntityType GetEntityType()
        {
            return EntityType.Item;
        }

        public override bool BuildEntity(byte slot, EntitySheet entitySheet)
        {
            LogicBuild(slot, entitySheet);
            mDisplayInRadar = true;
            ItemSheet sheet = entitySheet as ItemSheet;
            if (sheet != null)
            {
                mHeadBarInfo = sheet.m_Name;
            }
            return EngineBuild();
        }

        public override bool EngineBuild()
        {
            ComputeHeight();
            mEntityStatus = TEntityStatus.Ready;
            return true;
        }
    }
}
