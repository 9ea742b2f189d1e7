/*
 * Client entity for a server NPC. Its kind (function NPC, monster or collection point) is taken
 * from the NpcType string of its sheet during LogicBuild. The kind decides the spawn type, whether
 * the name is shown, and whether removal waits for death. When the base build loads no model, a
 * tap capsule stands in for it. After destruction, OnUpdate holds the entity for two seconds
 * before asking for its deletion.
 */
using Common;
using T3Sheets;
using UnityEngine;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// A server NPC: function NPC (talk, quests) or monster, built from its creature sheet
    /// (NpcSheet). Collection points are NPCs the user can harvest.
    /// </summary>
    public class NPCEntity : CharacterEntity
    {
        public bool mCanCollection = true;
        public bool mCanHitRun = false;

        /// <summary>
        /// Stays Unkown when the sheet type is neither NPC nor Monster, and that includes
        /// collection points.
        /// </summary>
        private NPCType mNpcType = NPCType.Unkown;
        private bool mIsCollection = false;

        public NPCEntity()
            : base()
        {
        }

        public override void Reset()
        {
            base.Reset();
            mCanCollection = true;
            mCanHitRun = false;
            mNpcType = NPCType.Unkown;
            mIsCollection = false;
        }

        public override EntityType GetEntityType()
        {
            return EntityType.NPC;
        }

        public override NPCType GetNPCType()
        {
            return mNpcType;
        }

        /// <summary>
        /// A sheet that is not an NpcSheet leaves the kind Unkown and the show name unchanged; the
        /// head bar text still comes from mBars after the base build.
        /// </summary>
        public override void LogicBuild(byte slot, EntitySheet entitySheet)
        {
            NpcSheet sheet = entitySheet as NpcSheet;
            if (sheet != null)
            {
                if (sheet.NpcType.Equals("NPC"))
                {
                    mNpcType = NPCType.FuncNpc;
                }
                else if (sheet.NpcType.Equals("Monster"))
                {
                    mNpcType = NPCType.Monster;
                }
                // Collection is a separate flag, so mNpcType stays Unkown for a collection point.
                mIsCollection = sheet.NpcType.Equals("Collection");
                mBars.mShowName = sheet.mShowName;
            }
            mDisplayInRadar = true;
            base.LogicBuild(slot, entitySheet);
            mHeadBarInfo = mBars.mShowName;
        }

        protected override CharacterSpawn CreateSpawn()
        {
            // Unkown, which covers collection points, falls back to a monster spawn.
            return new NPCSpawn(mNpcType == NPCType.Unkown ? NPCType.Monster : mNpcType);
        }

        public override bool EngineBuild()
        {
            bool built = base.EngineBuild();
            if (built && mInstance.Empty())
            {
                // No model to load (the creature row names none): a capsule the finger can tap, on the layer a tap
                // acts on (UserController.PickDown), linked so that the tap finds this entity.
                UnityEngine.GameObject go = new UnityEngine.GameObject(mHeadBarInfo);
                UnityEngine.CapsuleCollider capsule = go.AddComponent<UnityEngine.CapsuleCollider>();
                // Height 2 and radius 0.5 centred at 1 span local y from 0 to 2.
                capsule.center = new UnityEngine.Vector3(0f, 1f, 0f);
                capsule.height = 2f;
                capsule.radius = 0.5f;
                go.layer = UserController.MousterLayer;
                mInstance.Cast(go);
                mInstance.Pos = mPosition;
                Singleton<SceneObjManager>.GetInstance().Link(go, this);
                mEntityStatus = TEntityStatus.Ready;
            }
            return built;
        }

        public override string GetShortName()
        {
            NpcSheet sheet = mSheet as NpcSheet;
            if (sheet != null && !string.IsNullOrEmpty(sheet.mShortName()))
            {
                return sheet.mShortName();
            }
            return base.GetShortName();
        }

        public override string GetHeadIconImg()
        {
            NpcSheet sheet = mSheet as NpcSheet;
            if (sheet == null)
            {
                return string.Empty;
            }
            // Wraps the sheet's head icon name in an <I=...> tag. A sheet that is not an NpcSheet
            // gives an empty string.
            return string.Format("<I=0,96,96,0>{0}</I>", sheet.mHeadIcon);
        }

        public override bool needShowName()
        {
            return mNpcType != NPCType.Monster;
        }

        /// <summary>
        /// Monsters stay while their death plays.
        /// </summary>
        public override bool IsDelayRemove()
        {
            // True only for a dead monster. Living monsters and every other kind are removed
            // without delay.
            return mNpcType == NPCType.Monster && EntityIsDead();
        }

        public override void OnEntityDestroy()
        {
            base.OnEntityDestroy();
            // The deadline OnUpdate waits for before deleting: two seconds after destruction.
            mDeleteTime = Time.time + 2f;
        }

        private float mDeleteTime = 0f;

        public override bool OnUpdate(float deltaTime)
        {
            // While removing, the base update is skipped and false is returned. After the deadline
            // the status drops to None, so the delete is requested only once.
            if (mEntityStatus == TEntityStatus.Removing)
            {
                if (Time.time >= mDeleteTime)
                {
                    mEntityStatus = TEntityStatus.None;
                    RequestDelete();
                }
                return false;
            }
            return base.OnUpdate(deltaTime);
        }

        public TNPCMissionGiverState GetNpcMissionGiverState()
        {
            // Casts the quest icon state straight to the enum, so both must keep the same numeric
            // values.
            return (TNPCMissionGiverState)GetQuestStateIcon();
        }

        public bool IsCollection()
        {
            return mIsCollection;
        }

        public bool CanHarvest()
        {
            // Needs a collection point that still allows harvesting and is alive.
            return mIsCollection && mCanCollection && !EntityIsDead();
        }

        public bool CanSelect()
        {
            return mActive && !EntityIsDead();
        }

        /// <summary>
        /// Turns to face the user who starts talking.
        /// </summary>
        public void TalkToPlayer()
        {
            // Entity 0 is treated as the user. If there is none, the NPC keeps its current facing.
            EntityCL user = Singleton<EntityManager>.GetInstance().GetEntity(0);
            if (user == null)
            {
                return;
            }
            Dir(user.GetPosition() - GetPosition());
        }
    }
}
