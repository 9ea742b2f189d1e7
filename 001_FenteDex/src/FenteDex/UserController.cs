/*
 * Turns the local player's joystick and touch input into movement, targeting, harvesting and menu
 * actions for one controlled character, mUser, which OnInit sets along with the input handlers.
 * Touch-downs go through OnTouchDown and PickDown, which raycast from the camera, keep the nearest
 * hit on an accepted layer and pass character hits to the ProcessTarget overloads. ProcessTarget
 * selects characters, starts NPC talks, opens the pet menu, picks up items, or stores a
 * harvestable entity in mSelectEntity. The long-tap handlers then use mSelectEntity to let the
 * finger drag that entity's pull bone until a collect request is sent. The GetNear and Selection
 * methods pick the nearest valid target by square (x/z) distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using MBEHAV;
using FenteDex;


namespace FenteDex
{
    /// <summary>
    /// A Singleton, so callers reach it through the singleton accessor; every method other than
    /// OnInit assumes OnInit has already supplied mUser.
    /// </summary>
    public class UserController : Singleton<UserController>
    {
        #region layer
        #region layer
        /// <summary>
        /// These layer indices are resolved once, when the type is initialised, and compared
        /// against hit colliders' layers in the raycast filters below; LayerMask.NameToLayer yields
        /// -1 for a layer name the project does not define.
        /// </summary>
        public static int TerrainLayer = LayerMask.NameToLayer("Terrain");
        public static int PointToObjectLayer = LayerMask.NameToLayer("PointToObject");
        public static int AirWallLayer = LayerMask.NameToLayer("AirWall");
        public static int VegetationLayer = LayerMask.NameToLayer("Vegetation");
        public static int ObjectLayer = LayerMask.NameToLayer("Object");
        public static int WatersLayer = LayerMask.NameToLayer("Waters");
        public static int MousterLayer = LayerMask.NameToLayer("Monster");
        public static int UserLayer = LayerMask.NameToLayer("User");
        public static int PlayerLayer = LayerMask.NameToLayer("SPC");
        public static int OutLineLayer = LayerMask.NameToLayer("OutLine");
        public static int NpcLayer = LayerMask.NameToLayer("NPC");
        #endregion layer
        #endregion layer

        public static bool DirKeyDown = true;
        /// <summary>
        /// While true, joystick direction input is ignored by MoveDirectionImpl.
        /// </summary>
        public static bool ScenceChanging = false;
        /// <summary>
        /// Looked up by name once at type initialisation, the same way as the layer indices.
        /// </summary>
        public static Shader CharacterShader = Shader.Find("Custom/Mobile/Mobile_VertexLit");

        public delegate void OnTouchEvent();
        /// <summary>
        /// A static hook that fires at the start of each PickDown call (once a main camera exists),
        /// before the raycast and whether or not anything is hit.
        /// </summary>
        public static OnTouchEvent mTouchEvent;

        /// <summary>
        /// OnInit clears this to null and nothing shown assigns it, so ShowPlan leaves the
        /// indicator alone while it stays null.
        /// </summary>
        GameObject mWalkingTargetPlaneObject = null;

        public UserEntity mUser;//当前控制角色

        /// <summary>
        /// Binds the controller to a character and subscribes to the joystick's move, touch-down
        /// and long-tap events.
        /// </summary>
        public void OnInit(UserEntity user)
        {
            mWalkingTargetPlaneObject = null;

            mUser = user;

            // Removing each handler before adding it means repeated OnInit calls leave exactly one
            // subscription per event, not duplicate calls per input.
            CustomManager.Instance.CustomJoystickInput.OnMoveDirectionEvent -= MoveDirectionImpl;
            CustomManager.Instance.CustomJoystickInput.OnMoveDirectionEvent += MoveDirectionImpl;
            CustomManager.Instance.CustomJoystickInput.OnTouchDownEvent -= OnTouchDown;
            CustomManager.Instance.CustomJoystickInput.OnTouchDownEvent += OnTouchDown;

            CustomManager.Instance.CustomJoystickInput.OnLongTapMoveEvent -= LongTapMove;
            CustomManager.Instance.CustomJoystickInput.OnLongTapMoveEvent += LongTapMove;
            CustomManager.Instance.CustomJoystickInput.OnLongTapStartEvent -= LongTapStart;
            CustomManager.Instance.CustomJoystickInput.OnLongTapStartEvent += LongTapStart;
            CustomManager.Instance.CustomJoystickInput.OnLongTapEndEvent -= LongTapEnd;
            CustomManager.Instance.CustomJoystickInput.OnLongTapEndEvent += LongTapEnd;
        }

        #region 移动目标点指示
        /// <summary>
        /// The instantiated target-marker copy made by ShowPlan; ClearPlan destroys it immediately,
        /// not at the end of the frame.
        /// </summary>
        GameObject plan = null;
        public void ClearPlan()
        {
            if (plan != null)
                GameObject.DestroyImmediate(plan);
        }

        /// <summary>
        /// Adds entitySpeed to the character's current modifier and clamps the result to at least
        /// 1.0. For example, 0.8 + (-0.3) = 0.5 is stored as 1.0, while 1.2 + 0.3 = 1.5 is stored
        /// as 1.5.
        /// </summary>
        private void OnSpeedModifer( float entitySpeed )
        {
            if( mUser != null )
            {
                float speed = mUser.GetSpeedModifer() + entitySpeed;
                if( speed > 1.0f )
                    mUser.SetSpeedModifer( speed );
                else
                    mUser.SetSpeedModifer( 1.0f );
            }
        }

        public void OnUpdate()
        {
        }

        /// <summary>
        /// Cancels every automatic behaviour (pending move-to tasks, auto state, map walking, all
        /// auto actions) and notifies the pet house, so manual movement does not compete with
        /// AI-driven movement.
        /// </summary>
        public void OnPlayerBeginMove()
        {
            AIController.GetInstance().StopMoveToDo();
            PhraseManager.Instance.SetAutoState(false);
            AIController.GetInstance().BreakMapsWalk();
            AIController.GetInstance().StopAllAutoAction();
            PetHouseManager.Instance.OnPlayerMove();
        }

        /// <summary>
        /// Up axis, used by ShowPlan as the starting direction when it rotates the marker.
        /// </summary>
        Vector3 srcNormal = new Vector3(0, 1, 0);

        /// <summary>
        /// Auto-actions are cancelled first, and then the AI pathing is asked to walk to pos.
        /// </summary>
        private void MoveToPosImpl(Vector3 pos)
        {
            OnPlayerBeginMove();
            AIController.GetInstance().MoveToPosByAI( pos );
        }

        /// <summary>
        /// Direct joystick steering; the character faces and moves along dir unless a scene change
        /// is in progress.
        /// </summary>
        private void MoveDirectionImpl(Vector3 dir)
        {
            if (ScenceChanging)
                return;
            mUser.FaceToDirMove(dir);
        }

        private void AttackImpl(int skillIndex)
        {
            mUser.AttackImpl(skillIndex, 0, false);
        }

        private void OnShowEnity()
        {
            EntityManager.Instance.DumpEntitys();
        }
        #endregion

        #region 物体碰撞拾取
        /// <summary>
        /// 获取鼠标碰撞的世界坐标点，没碰到可能就是角色所在点
        /// </summary>
        /// <returns></returns>
        private Vector3 GetMousePosition( ref float x,ref float y ,ref float z)
        {
            // Without a main camera there is nothing to cast from, so the character's own position
            // stands in for the cursor point.
            if( Camera.main == null )
            {
                Vector3 camUserPos = mUser.GetPosition();
                x = camUserPos.x;
                y = camUserPos.y;
                z = camUserPos.z;
                return camUserPos;
            }

            Ray vRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            // RaycastAll results are not sorted by distance, so the loop scans for the smallest
            // distance among the hits it keeps.
            RaycastHit[] vHits = Physics.RaycastAll(vRay);
            int minIndex = -1;
            for (int i = 0; i < vHits.Length; ++i)
            {
                int layer = vHits[i].collider.gameObject.layer;
                // Hits on the layers held by SceneManager's air wall, object, vegetation and
                // terrain fields are skipped.
                if( layer == SceneManager.mAirWall || layer == SceneManager.mObject 
                    || layer == SceneManager.mVegetation || layer == SceneManager.mTerrain )
                    continue;
                if (minIndex < 0)
                {
                    minIndex = i;
                }
                else
                {
                    if (vHits[minIndex].distance > vHits[i].distance)
                        minIndex = i;
                }
            }

            // No usable hit falls back to the character position, so callers always receive a
            // point and the ref outputs always match the return value.
            if (minIndex < 0)
            {
                Vector3 userPos = mUser.GetPosition();
                x = userPos.x;
                y = userPos.y;
                z = userPos.z;
                return userPos;
            }

            x = vHits[minIndex].point.x;
            y = vHits[minIndex].point.y;
            z = vHits[minIndex].point.z;

            return vHits[minIndex].point;
        }

        /// <summary>
        /// Writes the point exactly range units from the character, horizontally toward the cursor
        /// point, with y equal to the character's y. Example: character at (0,0,0), cursor hit at
        /// (3,5,4), range 10 gives direction (0.6,0,0.8) and output (6,0,8).
        /// </summary>
        public void GetMouseDirPos( int range, ref float x, ref float y, ref float z )
        {
            Vector3 srcPos = GetMousePosition( ref x,ref y,ref z ) - mUser.GetPosition();
            srcPos.y = 0;
            // If the cursor point is directly above or below the character, the flattened vector
            // is zero and stays zero, so the output is the character's own position.
            srcPos.Normalize();
            srcPos *= range;
            x = mUser.GetPosition().x  + srcPos.x;
            y = mUser.GetPosition().y  + srcPos.y;
            z = mUser.GetPosition().z  + srcPos.z;
        }

        /// <summary>
        /// Clamps the cursor point to a horizontal radius of range around the character.
        /// </summary>
        public void GetMousePos( int range, ref float x, ref float y, ref float z )
        {
            Vector3 lenVec = GetMousePosition( ref x,ref y, ref z ) - mUser.GetPosition();
            lenVec.y = 0;
            // Inside the range, x/y/z keep the raw hit point written by GetMousePosition,
            // including its height. For example, hit (3,5,4) with range 10 stays (3,5,4). With
            // range 2 it becomes the character position plus (1.2,0,1.6).
            if(lenVec.magnitude > range)
            {
                lenVec.Normalize();
                lenVec *= range;
                x = mUser.GetPosition().x + lenVec.x;
                y = mUser.GetPosition().y + lenVec.y;
                z = mUser.GetPosition().z + lenVec.z;
            }
        } 

        /// <summary>
        /// Moves and rotates the walk-target marker so that it marks pos; this requires
        /// mWalkingTargetPlaneObject to be set.
        /// </summary>
        private void ShowPlan( Vector3 pos )
        {
            ClearPlan();
            if (mWalkingTargetPlaneObject != null)
            {
                if (plan == null)
                {
                    plan = GameObject.Instantiate( mWalkingTargetPlaneObject) as GameObject;
                }
                plan.SetActive(true);
                Vector3 offset = (pos - plan.transform.position);
                // The marker is lifted 0.2 units above the target point.
                offset.y += 0.2f;
                plan.transform.Translate(offset);

                // Tilts the marker from straight up toward the direction of pos from the world
                // origin.
                Vector3 dstNormal = pos.normalized;
                plan.transform.transform.rotation = Quaternion.FromToRotation(srcNormal, dstNormal);
            }
        }
        #endregion 为物体坐标拾取

		/// <summary>
        /// 获得地址为globalID的物体 靠近它并播放动作
        /// 对象为对角玩家，npc
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public bool ProcessTarget(byte slotId)
        {
            // The slot id indexes EntityManager's entity table; a null result makes the EntityCL
            // overload return false.
            EntityCL entity = EntityManager.Instance.GetEntity(slotId);
            return ProcessTarget(entity);
        }

        /// <summary>
        /// 获得点击地址为globalID的物体 靠近它并播放动作
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool ProcessTarget(GameObject obj, int mouseID)
        {
            // Maps a clicked scene object back to its entity; objects that aren't registered with
            // SceneObjManager are rejected before any other handling.
            EntityCL entityCl = SceneObjManager.Instance.GetEntityByGameObject(obj);
            if (entityCl == null)
                return false;

            bool result = ProcessTarget(entityCl);
            // mouseID 0 is the only value that adds an attack, and only after the target was
            // accepted and only for NPCType.Monster.
            if (result && mouseID == 0)
            {
                if(entityCl.GetNPCType() == NPCType.Monster)
                    mUser.AttackImpl();
            }
            return result;
        }

        /// <summary>
        /// 获得点击地址为globalID的物体 靠近它并播放动作
        /// </summary>
        /// <param name="entityCl"></param>
        /// <returns></returns>
        public bool ProcessTarget(EntityCL entityCl)
        {
            // Dispatches by entity kind and returns false only when the user is dead, the entity
            // is null or fails a cast, or the target is a dead monster; every other path returns
            // true, even when nothing was done.
            if (mUser.EntityIsDead())
                return false;

            if (entityCl == null)
                return false;

            if (entityCl.IsCharacter())
            {
                CharacterEntity ch = entityCl as CharacterEntity;
                if (ch == null)
                    return false;

                // A dead monster cannot be targeted, so the current selection stays unchanged.
                if (ch.IsMonster() && ch.EntityIsDead())
                    return false;

                if (ch.IsNPC())
                {
                    NPCEntity npc = ch as NPCEntity;
                    if (npc == null)
                        return false;

                    // A collectable entity returns early without becoming the selection. When it
                    // can be harvested and no harvest is already pending, it becomes
                    // mSelectEntity, which the long-tap drag in LongTapMove needs.
                    if (npc.IsCollection())
                    {
                        if (npc.CanHarvest())
                        {
                            if (mSelectEntity == null)
                                mSelectEntity = entityCl as NPCEntity;

                        }
                        return true;
                    }
                    else if (npc.CanSelect())
                    {
                        // A selectable non-collection NPC starts its talk reaction and sends the
                        // AI to walk to it on the current map; it is then also selected below.
                        npc.TalkToPlayer();
                        AIController.GetInstance().MoveToTalk(GameClient.GetInstance().MapID, npc.GetPosition(), npc.GetNpcAlias());
                    }
                }
                else if (ch.IsMonster())
                {
                    NPCEntity npc = ch as NPCEntity;
                    if (npc == null)
                        return false;
                    if (npc.IsCollection())
                    {
                        if (npc.CanHarvest())
                        {
                            if (mSelectEntity == null)
                                mSelectEntity = entityCl as NPCEntity;

                        }
                        return true;
                    }
                }

                // All character paths that don't return early end here, which sets the user's
                // selection to this entity's slot.
                Singleton<UserController>.GetInstance().mUser.Selection = entityCl.GetSlot();
            }
            else if (entityCl.IsPet())
            {
                PetEntity pet = entityCl as PetEntity;
                if (pet != null)
                {
                    // The player-slot check is against 255; the pet menu path runs only for pets
                    // with that value.
                    if (pet.mPlayerSlot == 255)
                    {
                        pet.PlayAnimation(TAnimStateStateId.Idle, 1);
                        Vector3 pos = pet.GetInstance().Pos;
                        // The menu is opened through a client event whose parameter 0 is the pet's
                        // position; PetId is stored before the event is pushed, so that handlers
                        // can read it.
                        global::ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                        if (evt != null)
                        {
                            PetHouseManager.Instance.PetId = pet.PetId;
                            evt.SetID(Common.GameEventID.GESHOWPETMENU);
                            evt.AddParameter(pos);                                      // Param 0: 位置
                            RealSingleton<ClientEventManager>.GetInstance().PushEvent(evt);
                        }

                        PetHouseManager.Instance.SendTrySwallow();
                    }
                }
            }
            else if (entityCl.IsItem())
            {
                //拾取!
                AIController.GetInstance().MoveToPickItem( entityCl.GetPosition(), entityCl.GetDatasetId() );
            }

            // Items reach this line after the pick-up move is queued, and pets reach it even when
            // the cast or slot check did nothing.
            return true;
        }

        /// <summary>
        /// Handles the start of a touch or click in screen coordinates; UI gets priority over the
        /// 3D world.
        /// </summary>
        public void OnTouchDown( Vector3 pos)
        {
            #region NGUI物体碰撞拾取处理
            // A touch over an NGUI object is consumed by the UI and never reaches world picking;
            // on platform setting 0 it also makes the UI manager select the window.
            if (UICamera.hoveredObject != null)
            {
                if (xyjClient.Setting.Platform == 0)
                {
                    GameUIManager.instance.SelectUIWindow();
                }
                return;
            }
            #endregion 
            // While an icon is being dragged, the touch belongs to that drag.
            UIDragableIcon di = UIDragableIcon.draggedIcon;
            if (di != null)
                return;

            PickDown( pos );
        }

        /// <summary>
        /// Casts a ray from the screen point and keeps the nearest hit that isn't on the air-wall,
        /// object, water, vegetation or outline layers. Terrain and NPC hits can be the nearest
        /// hit, but only the monster, user and SPC layers lead to an action.
        /// </summary>
        bool PickDown( Vector3 pos )
        {
            if (Camera.main == null)
                return false;

            if (mTouchEvent != null)
                mTouchEvent();

            Ray vRay = Camera.main.ScreenPointToRay(pos);

            RaycastHit[] vHits = Physics.RaycastAll(vRay);
            int minIndex = -1;
            for ( int i = 0; i < vHits.Length; ++i )
            {
                int layer = vHits[i].collider.gameObject.layer;
                if (layer == AirWallLayer || layer == ObjectLayer || layer == WatersLayer || layer == VegetationLayer || layer == OutLineLayer )
                    continue;

                if ( minIndex < 0 )
                {
                    minIndex = i;
                }
                else
                {
                    if ( vHits[minIndex].distance > vHits[i].distance )
                        minIndex = i;
                }
            }

            if (minIndex < 0)
                return false;

            // If the nearest hit is a monster, user or SPC-layer object, it is treated as a
            // primary click on a target, which also attacks monsters.
            RaycastHit hitInfo = vHits[minIndex];
            //怪物
            if ( hitInfo.collider.gameObject.layer == MousterLayer || hitInfo.collider.gameObject.layer == UserLayer || hitInfo.collider.gameObject.layer == PlayerLayer )
            {
                bool result = false;
                // While the virtual joystick is active, touches on characters don't retarget, so
                // steering does not also select what lies under the finger.
                if ( CustomManager.Instance.CustomJoystickInput != null && CustomManager.Instance.CustomJoystickInput.easyJoystick != null && CustomManager.Instance.CustomJoystickInput.easyJoystick.onVirtualJoystick())
                {
                    result = true;
                }
                if (!result)
                {
                    ProcessTarget(hitInfo.collider.gameObject, 0);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// A square (Chebyshev) distance on the ground plane, using the larger of the x and z gaps
        /// and ignoring height. Example: entity (3,0,7) and user (0,0,2) give max(3,5) = 5.
        /// </summary>
        private float GetDistanceProx(CharacterEntity entity)
        {
            Vector3 pos1 = entity.GetPosition();
            Vector3 pos2 = mUser.GetPosition();
            return Math.Max(Math.Abs(pos1.x - pos2.x), Math.Abs(pos1.z - pos2.z));
        }

        /// <summary>
        /// The radius and angle parameters aren't read; the search uses square distance only. If no
        /// candidate is closer, the current selection itself is returned, still subject to the
        /// CanBeAttack check.
        /// </summary>
        public CharacterEntity GetNearEntity(float radius = 15.0f, float angle = 180f)
        {
            EntityType types = EntityType.Invalid;
            // The bar to beat starts at 100, or at the current selection's distance when one
            // exists, so a new candidate must be strictly closer than the current selection.
            float proximity = 100;
            CharacterEntity selectEntity = EntityManager.Instance.GetEntity(mUser.Selection) as CharacterEntity;
            if (selectEntity != null)
            {
                proximity = GetDistanceProx(selectEntity);
            }

            EntityCL[] ents = EntityManager.Instance.entityList;
            // Slot 0 is never considered.
            for (int i = 1; i < ents.Length; ++i)
            {
                if (ents[i] == null)
                    continue;

                // The current selection is excluded here because its distance already sets the
                // bar.
                if (mUser.Selection == ents[i].GetSlot())
                    continue;

                CharacterEntity ch = ents[i] as CharacterEntity;
                if (ch == null || ch.GetMode() == MBEHAV.EMode.DEATH)
                    continue;

                if (types != EntityType.Invalid && ch.GetEntityType() != types)
                    continue;

                TDungeonType dunType = DungeonManager.Instance.GetDunType();

                // Non-NPC entity types are considered only while a dungeon is being played, and
                // then only players in a SinglePvP dungeon; all other non-NPC types are skipped.
                if (ch.GetEntityType() != EntityType.NPC)
                {
                    if (!DungeonManager.Instance.DungeonPlaying())
                        continue;

                    if (ch.GetEntityType() == EntityType.Player)
                    {
                        if (dunType != TDungeonType.SinglePvP)
                            continue;
                    }
                    else
                        continue;
                }

                if (ch.IsNPC())
                    continue;

                float prox = GetDistanceProx(ch);
                // Entities with zero walk speed count only within 6 units, however close the other
                // candidates are.
                if (ch.mWalkSpeed == 0)
                {
                    if (prox > 6)
                        continue;
                }
                if (prox < proximity)
                {
                    selectEntity = ch;
                    proximity = prox;
                }
            }
            // Returns null when the final choice can't be attacked, even if a closer
            // non-attackable candidate replaced an attackable selection.
            if (selectEntity == null || !selectEntity.CanBeAttack())
                return null;
            return selectEntity;
        }

        /// <summary>
        /// Entities already handed out by GetNearFriendlyEntityLoop; GetNearFriendlyEntity skips
        /// them, so repeated calls cycle through the nearby candidates.
        /// </summary>
        private List<CharacterEntity> mTabEntityList = new List<CharacterEntity>();

        /// <summary>
        /// Each call returns the nearest candidate not returned yet in the current cycle. Example:
        /// A at distance 2 and B at 4 give A, then B, then (both used) the list is cleared and A is
        /// returned again.
        /// </summary>
        public CharacterEntity GetNearFriendlyEntityLoop()
        {
            if (mUser == null)
                return null;

            CharacterEntity cEntity = GetNearFriendlyEntity();
            // When every nearby candidate has been used, clearing the list starts a new cycle; if
            // the area is empty, the second search also returns null.
            if( cEntity == null )
            {
                mTabEntityList.Clear();
                cEntity = GetNearFriendlyEntity();
            }

            if (cEntity != null)
            {
                mTabEntityList.Add(cEntity);
            }
                
            return cEntity;
        }

        /// <summary>
        /// 选择最近NPC
        /// </summary>
        public CharacterEntity GetNearFriendlyEntity()
        {
            // Searches only visible slots, within a square distance strictly under 6, for living
            // NPC- or Player-typed entities that aren't monsters, keeping the nearest one.
            float distance = 6.0f;
            CharacterEntity retC = null;
            CharacterEntity mEnv = null;
            QuickList<byte> visibleList = EntityManager.Instance.VisibleList;
            EntityCL[] NpcEntityList = EntityManager.Instance.entityList;
            for (int i = 0, j = visibleList.size; i < j; i++)
            {
                byte slotid = visibleList[i];
                mEnv = NpcEntityList[slotid] as CharacterEntity;

                // Skips candidates already used in the current cycle.
                if (mTabEntityList.Contains(mEnv))
                    continue;
                if (mEnv == null || mEnv.GetMode() == MBEHAV.EMode.DEATH)
                    continue;

                if (mEnv.GetEntityType() != EntityType.NPC && mEnv.GetEntityType() != EntityType.Player)
                    continue;

                if( mEnv.IsMonster() )
                    continue;

                float prox = GetDistanceProx(mEnv);
                if (prox < distance)
                {
                    distance = prox;
                    retC = mEnv;
                }
            }

            return retC;
        }

        /// <summary>
        /// 选中最近的npc,为玩家服务
        /// </summary>
        /// <returns></returns>
        public CharacterEntity SelectionNearFriendlyEntity()
        {
            // Selects the next friendly entity in the cycle and turns the character toward it.
            CharacterEntity centity = GetNearFriendlyEntityLoop();
            if (centity != null && mUser != null)
            {
                mUser.Selection = centity.GetSlot();

                Vector3 targetDir = centity.GetPosition() - mUser.GetPosition();
                mUser.Dir(targetDir);
            }

            return centity;
        }

        /// <summary>
        /// 选择附近最近的NPC进行对话
        /// </summary>
        public void TalkToCharacterEntity()
        {
            // Acts on whatever is currently selected through ProcessTarget, e.g. talks to a
            // selected NPC.
            if (mUser == null)
                return;
            //人机聊天
            EntityCL entity = EntityManager.Instance.GetEntity(mUser.Selection);
            if (entity != null)
                ProcessTarget(entity);
        }

        /// <summary>
        /// 选择附近最近最玩家最近的角色
        /// </summary>
        public void TabKeyInput()
        {
            // Bound to tab-style selection: it selects the nearest hostile target, not a friendly
            // one.
            SelectionNear();
        }

        #region 核心战斗逻辑
        /// <summary>
        /// The selection changes only when a target is found and it differs from the current one;
        /// otherwise the current selection is kept.
        /// </summary>
        public CharacterEntity SelectionNear(float radius = 15.0f, float angle = 180.0f)
        {
            CharacterEntity centity = GetNearEntity(radius, angle);
            if ( centity != null && centity.GetSlot() != mUser.Selection)
            {
                mUser.Selection = centity.GetSlot();
            }
            return centity;
        }
        #endregion

        /// <summary>
        /// The drag bone found under the harvest entity's model; it is set in LongTapMove and reset
        /// when the drag ends or completes.
        /// </summary>
        Transform mMoveBoneTran = null;
        public void LongTapStart( Vector3 pos)
        {
            // Only the x/y screen coordinates are forwarded to OnLongTapStart.
            OnLongTapStart(new Vector2(pos.x, pos.y));
        }

        public void LongTapEnd(Vector3 pos, bool IsOver )
        {
            //推力工具长按过程中取消在此做处理
            if (mSelectEntity == null || mMoveBoneTran == null)
            {
                // Ends a long tap that never grabbed a bone: the pending harvest target is
                // dropped, so a later long tap needs a new ProcessTarget click.
                mSelectEntity = null;
                return;
            }
            // An unfinished drag puts the bone back at its original local position and clears
            // mScreenSpace, so the next drag captures a fresh depth.
            mMoveBoneTran.localPosition = mSrcVector;
            mScreenSpace = Vector3.zero;
            mSelectEntity = null;
            mMoveBoneTran = null;
        }

        /// <summary>
        /// Set by ProcessTarget for a harvestable collection entity; it is the target of the
        /// long-tap drag and is cleared when the drag ends or the collect is sent.
        /// </summary>
        private NPCEntity mSelectEntity = null;

        /// <summary>
        /// Screen position of the bone when the drag began; Vector3.zero means no drag depth has
        /// been captured yet.
        /// </summary>
        private Vector3 mScreenSpace;
        private Vector3 mSrcVector;

        /// <summary>
        /// Moves the target's pull bone with the finger, and once it is pulled far enough, moves
        /// the whole model to the bone and sends the collect request.
        /// </summary>
        public void LongTapMove( Vector3 pos ,Vector3 startPos)
        {
            if( mSelectEntity == null || mSelectEntity.GetInstance().InstanceObject == null )
                return;

            //物体跟随手指移动
            if (mMoveBoneTran == null || mMoveBoneTran.name != "H_PullBone")
            {
                // Searches the whole model hierarchy; if several children share the bone name, the
                // last one found is used.
                Transform[] trans = mSelectEntity.GetInstance().InstanceObject.GetComponentsInChildren<Transform>();
                if (trans != null)
                {
                    foreach (Transform tran in trans)
                    {
                        if (tran.name == "H_PullBone")
                        {
                            mMoveBoneTran = tran;
                        }
                    }
                }
            }

            if (mMoveBoneTran == null)
                return;

            // On the first move of a drag, the bone's rest position and its screen depth are
            // recorded; later moves reuse that depth.
            if( mScreenSpace == Vector3.zero )
            {
                mSrcVector = mMoveBoneTran.localPosition;
                mScreenSpace = Camera.main.WorldToScreenPoint(mMoveBoneTran.position);
            }

            // Using depth mScreenSpace.z - 1 keeps the dragged bone in a plane at a constant
            // distance from the camera, just in front of where it started.
            Vector3 p = new Vector3(pos.x, pos.y, mScreenSpace.z-1);     //保证拖拽位置的z值不变
            Vector3 p1 = Camera.main.ScreenToWorldPoint(p);
            mMoveBoneTran.position = p1;

            //当骨骼大幅度移动之后,将模型进行相同的移动
            if( (mMoveBoneTran.localPosition - mSrcVector).sqrMagnitude > 0.7f )
            {
                // The pull completes when the bone is more than about 0.84 local units from rest
                // (squared 0.7). Example: an offset of (0.6,0.6,0) gives 0.72 and triggers it.
                Vector3 hitPoint = mMoveBoneTran.position;
                mMoveBoneTran.localPosition = mSrcVector;
                mMoveBoneTran.parent.position = hitPoint;

                // The collider is turned off and mCanCollection is cleared below, so the collected
                // entity can't be clicked or harvested again.
                mSelectEntity.GetInstance().Boxcollider.enabled = false;

                T3MsgHandle.MsgPhrase.SendCollect(mSelectEntity.GetDatasetId());

                mSelectEntity.PlayCharacterEventFx(TCharacterStaticFXType.Harvest, 5.0f);

                mSelectEntity.mCanCollection = false;

                // Resetting this state ends the drag, so further moves do nothing until a new
                // harvest target is chosen.
                mScreenSpace = Vector3.zero;
                mSelectEntity = null;
                mMoveBoneTran = null;
            }
        }

        /// <summary>
        /// Returns false when there is no user or the user is in any of the listed control states;
        /// showMsg is true by default and false only for the whirlwind state.
        /// </summary>
        public bool UserCanAttack( ref bool showMsg )
        {
            showMsg = true;
            if (mUser == null)
                return false;

            Propertis userAttr = mUser.GetUserPropertys();
            if (userAttr.IsGiddyState())
            {
                // IsOutTime is called on each blocked state before returning; its return value is
                // discarded.
                userAttr.IsOutTime();
                return false;
            }
            if (userAttr.IsSleepState())
            {
                userAttr.IsOutTime();
                return false;
            }
            if (userAttr.IsConfusionState())
            {
                userAttr.IsOutTime();
                return false;
            }
            if (userAttr.IsSlientState())
            {
                userAttr.IsOutTime();
                return false;
            }
            if (userAttr.IsFoxState())
            {
                userAttr.IsOutTime();
                return false;
            }
            if (userAttr.IsStoneState())
            {
                userAttr.IsOutTime();
                return false;
            }
            if (userAttr.IsWhirlWind())
            {
                userAttr.IsOutTime();
                showMsg = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Long press on a character: only hits on the SPC layer count, and the nearest such hit
        /// opens the friend menu for that entity's dataset id.
        /// </summary>
        public void OnLongTapStart(Vector2 pos)
        {
            if (Camera.main == null)
                return;

            Ray vRay = Camera.main.ScreenPointToRay(pos);

            RaycastHit[] vHits = Physics.RaycastAll(vRay);
            int minIndex = -1;
            for (int i = 0; i < vHits.Length; ++i)
            {
                if( vHits[i].collider == null || vHits[i].collider.gameObject == null )
                    continue;
                int layer = vHits[i].collider.gameObject.layer;
                if (layer != PlayerLayer)
                    continue;
                if (minIndex < 0)
                {
                    minIndex = i;
                }
                else
                {
                    if (vHits[minIndex].distance > vHits[i].distance)
                        minIndex = i;
                }
            }

            // Stops when no SPC-layer hit was found or the chosen hit has no collider object.
            if ( minIndex < 0 || minIndex >= vHits.Length || vHits[minIndex].collider == null || vHits[minIndex].collider.gameObject == null )
                return;

            RaycastHit hitInfo = vHits[minIndex];
            CharacterEntity cEntity = SceneObjManager.Instance.GetEntityByGameObject(hitInfo.collider.gameObject) as CharacterEntity;
            if (cEntity == null)
                return;

            T3MsgHandle.MsgFriend.ShowMenu(cEntity.GetDatasetId());
        }

    }
}
