using Common;
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// An item lying on the ground. Its object (a box a tap picks) appears once its drop animation is
    /// over (EntityManager builds it when the dropping entity is removed).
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
            if (mInstance.Empty())
            {
                // The shown object: a box the finger can tap, on the layer a tap acts on (UserController.PickDown),
                // linked so that the tap finds this entity.
                GameObject go = new GameObject(mHeadBarInfo);
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(0.6f, 0.6f, 0.6f);
                box.center = new Vector3(0f, 0.3f, 0f);
                go.layer = UserController.MousterLayer;
                mInstance.Cast(go);
                mInstance.Pos = mPosition;
                Singleton<SceneObjManager>.GetInstance().Link(go, this);
            }
            ComputeHeight();
            mEntityStatus = TEntityStatus.Ready;
            return true;
        }

        public override void EngineRemove()
        {
            if (!mInstance.Empty())
            {
                Singleton<SceneObjManager>.GetInstance().DeLink(mInstance.InstanceObject);
            }
            base.EngineRemove();
        }
    }
}
