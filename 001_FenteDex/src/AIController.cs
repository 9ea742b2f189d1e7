/*
 * Moves the user to a target and acts on arrival: callers store a target position, a range and an
 * action kind and request a path, which comes back through FindPathSuccessedEx and is walked one
 * waypoint at a time by MoveToNextPos. User2TargetRange advances waypoints and, once the user is
 * within range, attacks, talks, collects, picks up an item or uses a teleport NPC. Walks to
 * another map are kept in the mWalkBtw fields and resumed by OnEnterNewMap after each scene load.
 * OnInit wires the game events and the path callback, and OnUpdate drives timed auto-attack. A
 * colour table singleton and a class gathering character meshes and a material follow.
 */
using FenteDex;
using Common;
using System.Collections.Generic;
using UnityEngine;
using SimpleAI.Navigation;
using System;

/// <summary>
/// One shared instance, reached through GetInstance, holds all movement state: the pending arrival
/// action, its target and range, the path being walked and the cross-map walk.
/// </summary>
public class AIController
{
    private static AIController instance = null;
    FenteDex.UserEntity mUser = null;
    /// <summary>
    /// Action run when User2TargetRange finds the user within mRange of mTargetPos; Undefine means
    /// arrival does nothing beyond ending the path.
    /// </summary>
    TMoveToWorkType mMoveToType = TMoveToWorkType.Undefine;
    /// <summary>
    /// Minimum seconds between two attacks issued by AutoAttack; after an attack at time 10.0 the
    /// next one waits until Time.time reaches 10.5.
    /// </summary>
    static float sAutoAttackDelta = 0.5f;
    /// <summary>
    /// Compared directly with a squared XZ distance, so 4.0 means within 2 world units and 1.0
    /// within 1 unit.
    /// </summary>
    float mRange = 0f;
    /// <summary>
    /// Phrase slot passed to AttackImpl when an Attack move arrives; Stop does not reset it, so the
    /// value set by MoveToAttack survives the Stop that comes before the attack.
    /// </summary>
    int mTempPhraseSlot = 255;
    /// <summary>
    /// Alias of the NPC looked up after arrival for Talk, AutoLook, PickMaterialTemp and Teleport;
    /// StopMoveToDo and Stop leave it as it is.
    /// </summary>
    uint mTargetNpc = 0;
    /// <summary>
    /// Compressed entity index of the item MoveToPickItem targets; it is sent with the pick request
    /// on arrival.
    /// </summary>
    uint mTargetDataSetId = 0;
    Vector3 mTargetPos = Vector3.zero;
    /// <summary>
    /// Index into mPathPos of the waypoint being walked to; MoveToNextPos raises it before use, so
    /// for paths of two or more points entry 0 is never walked to.
    /// </summary>
    int mPathPosIndex = 0;
    Vector3[] mPathPos = null;
    /// <summary>
    /// True once the last waypoint has been passed or the path removed; through SetArrived it also
    /// decides whether the air-wall colliders are on.
    /// </summary>
    bool mPathArrived = false;
    /// <summary>
    /// Set by StartMapsWalk and cleared by BreakMapsWalk; while set, OnEnterNewMap keeps walking
    /// toward mWalkBtwMapId.
    /// </summary>
    bool mWalkBetweenMapIng = false;
    uint mWalkBtwNpc = 0;
    ushort mWalkBtwMapId = 0;
    Vector3 mWalkBtwMapPos = Vector3.zero;
    /// <summary>
    /// Menu entry sent with the bot-chat service request when a Teleport move arrives.
    /// </summary>
    byte mTpMenuIndex = 0;

    /// <summary>
    /// Supplies the next teleport point of a walk across maps; OnEnterNewMap reads it while the
    /// user is not yet on the destination map.
    /// </summary>
    public KeyMapPath mKeyMapPath = new KeyMapPath();
    public AIController()
    {

    }

    /// <summary>
    /// Creates the shared instance on the first call and returns that same instance afterward.
    /// </summary>
    public static AIController GetInstance()
    {
        if (instance == null)
        {
            instance = new AIController();
        }
        return instance;
    }

    /// <summary>
    /// Must run before the movement methods, since many of them use mUser without a null check; it
    /// wires five game events and PathManager's path callback to this instance. The scene must
    /// contain a GameObject named PathGridWithObsAndHeight, otherwise GetComponent is called on
    /// null and throws.
    /// </summary>
    public void OnInit(FenteDex.UserEntity user)
    {
        mUser = user;
    
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIFindPath, OnUIFindPath);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GELoadAllObjEnd, OnLoadAllObjEnd);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEENTERDUNGDON, OnEnterDungeon);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUSEITEM, OnUseItem);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIGOTOPICKQUEST, OnGoToPickQuest);

        // Paths found by PathManager come back through this callback, which starts walking them.
        PathManager.GetInstance().OnFindWay = FindPathSuccessedEx;


        GameObject obj = GameObject.Find("PathGridWithObsAndHeight");
        mOgc = obj.GetComponent<ObstacleGridComponent>();
    }

    /// <summary>
    /// Starts walking a new path: SetArrived(false) switches the air walls off, and
    /// MoveToNextPos(true) raises the index from 0 to 1, so a three-point path walks to entries 1
    /// and 2 and a third step marks arrival.
    /// </summary>
    public void FindPathSuccessedEx(Vector3[] pathPos)
    {
        mPathPos = pathPos;
        mPathPosIndex = 0; //pos index start from 1
        SetArrived(false);
        MoveToNextPos(true);
        mUser.mPlayBlockRun = false;
    }

    /// <summary>
    /// Same start-up sequence as FindPathSuccessedEx, for callers that also hand over a path
    /// terrain.
    /// </summary>
    public void FindPathSuccessed(Vector3[] pathPos, IPathTerrain pathTerrain)
    {
        mPathPos = pathPos;
        mPathPosIndex = 0; //pos index start from 1
        SetArrived(false);
        MoveToNextPos(true);
        mUser.mPlayBlockRun = false;
    }

    /// <summary>
    /// Turns the cross-map walk on and takes its first leg at once from the current map, using the
    /// destination that MoveToTalk or MoveToLook stored earlier.
    /// </summary>
    public void StartMapsWalk()
    {
        mWalkBetweenMapIng = true;
        OnEnterNewMap();  
    }

    /// <summary>
    /// Runs after each scene load through OnLoadAllObjEnd. On the destination map it hands over to
    /// MoveToTalk with the stored NPC; elsewhere it walks to the next teleport NPC, whose arrival
    /// uses StopWithoutBreakMaps so the walk stays on for the next map. If KeyMapPath gives no
    /// point, nothing starts.
    /// </summary>
    public void OnEnterNewMap()
    {
        if (mWalkBetweenMapIng)
        {
            if (mWalkBtwMapId == FenteDex.Singleton<GameClient>.GetInstance().MapID)
            {
                MoveToTalk(mWalkBtwMapId, mWalkBtwMapPos, mWalkBtwNpc);
            }
            else
            {
                KeyMapPath.TpInfo info = mKeyMapPath.GetTargetPos();

                if (info != null)
                {
                    MoveToTp(info.mPos, info.mNpcId, info.mMenuIndex);
                }
            }

        }
    }

    /// <summary>
    /// A range below 0.5 takes the next waypoint, and the method returns while waypoints remain.
    /// Once arrived, or while range is 0.5 or more, it falls through to the target check, so an
    /// action can fire mid-path as soon as the user is within mRange of mTargetPos. Without a path
    /// nothing happens.
    /// </summary>
    public void User2TargetRange(double range, Vector3 destPos)
    {
        if (mPathPos == null)
        {
            return;
        }

        if (!mPathArrived && 0.5 > range)
        {
            MoveToNextPos(false);

            // MoveToNextPos marks arrival only after stepping past the last waypoint; until then
            // it has just started the next leg.
            if (!mPathArrived) //the end
            {
                return;
            }
        }

        // Squared distance in the XZ plane, height ignored: a user at (3,0,4) and a target at the
        // origin give 25, well outside a talk range of 4.
        float distance2 = (mUser.GetInstance().Pos.x - mTargetPos.x) * (mUser.GetInstance().Pos.x - mTargetPos.x)
                        + (mUser.GetInstance().Pos.z - mTargetPos.z) * (mUser.GetInstance().Pos.z - mTargetPos.z);
        switch (mMoveToType)
        {
            case TMoveToWorkType.Attack:
                // The path went to where the enemy stood when MoveToAttack ran, so the enemy is
                // measured again here; out of range, MoveToAttack paths to its new spot, and a
                // lost selection clears the action.
                if (mRange >= distance2)
                {
                    //find attack target pos
                    EntityCL targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntity(mUser.Selection);
                    if (targetEntity == null)
                    {
                        mMoveToType = TMoveToWorkType.Undefine;
                        return;
                    }
                    float distance = (mUser.GetInstance().Pos.x - targetEntity.GetInstance().Pos.x) * (mUser.GetInstance().Pos.x - targetEntity.GetInstance().Pos.x)
                        + (mUser.GetInstance().Pos.z - targetEntity.GetInstance().Pos.z) * (mUser.GetInstance().Pos.z - targetEntity.GetInstance().Pos.z);

                    if (mRange >= distance)
                    {
                        Stop();
                        // Stop has cleared the action and the path but not mTempPhraseSlot, so the
                        // phrase picked by MoveToAttack is used here.
                        mUser.AttackImpl(mTempPhraseSlot, 0, false);
                    }
                    else
                    {
                        MoveToAttack(mTempPhraseSlot, mRange);
                    }
                }
                break;
            case TMoveToWorkType.AutoAttack:
                // Arrival only switches timed attacking on; OnUpdate then calls AutoAttack, which
                // picks and hits monsters.
                if (mRange >= distance2)
                {
                    Stop();
                    StartAutoAttack();
                }
                break;
            case TMoveToWorkType.Talk:
                if (mRange >= distance2)
                {
                    StopToTalk();
                }
                break;
            case TMoveToWorkType.AutoLook:
                if (mRange >= distance2)
                {
                    StopToLook();
                }
                break;
            // Collects from whatever the user has selected at that moment, not from anything tied
            // to mTargetPos.
            case TMoveToWorkType.PickMaterial:
                if (mRange >= distance2)
                {
                    Stop();
                    EntityCL targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntity(mUser.Selection);
                    if (targetEntity != null)
                    {
                        List<uint> collect = new List<uint>();
                        collect.Clear();
                        collect.Add(targetEntity.GetDatasetId());
                        T3MsgHandle.MsgPhrase.SendCollect(targetEntity.GetDatasetId());
                    }
                }
                break;
            // Unlike PickMaterial, the source is the NPC with alias mTargetNpc, which Stop leaves
            // set.
            case TMoveToWorkType.PickMaterialTemp:
                if (mRange >= distance2)
                {
                    Stop();
                    NPCEntity targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityByAlias(mTargetNpc) as NPCEntity;
                    if (targetEntity != null)
                    {
                        List<uint> collect = new List<uint>();
                        collect.Clear();
                        collect.Add(targetEntity.GetDatasetId());
                        T3MsgHandle.MsgPhrase.SendCollect(targetEntity.GetDatasetId());
                    }
                }
                break;
            case TMoveToWorkType.PickItem:
                // The pick request is sent before the local lookup, so it goes out even when the
                // item entity is no longer known here; only the pick-info entry needs the entity.
                if (mRange >= distance2)
                {
                    Stop();
                    T3MsgHandle.MsgItem.SendPickItem(mTargetDataSetId);
                    ItemEntity itemEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityByCompressedIndex(mTargetDataSetId) as ItemEntity;
                    if (itemEntity == null)
                    {
                        return;
                    }
                    PanelFxManager.GetInstance().AddPickInfoToList(itemEntity);
                }
                break;
            // StopWithoutBreakMaps keeps the cross-map walk on, so OnLoadAllObjEnd can continue it
            // after the teleport; the NPC becomes the selection before the service request with
            // mTpMenuIndex is sent.
            case TMoveToWorkType.Teleport:
                if (mRange >= distance2)
                {
                    StopWithoutBreakMaps();
                    EntityCL targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityByAlias(mTargetNpc);
                    if (targetEntity != null)
                    {
                        mUser.Selection = targetEntity.GetSlot();
                        T3MsgHandle.MsgBotChat.SendBotChatService(13, mTpMenuIndex);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Walks toward the current selection and attacks on arrival with phraseId; with no selection
    /// nothing happens. If an Attack move already targets the same X and Z, it returns without a
    /// new path, so only a target that has moved causes a new path request.
    /// </summary>
    public void MoveToAttack(int phraseId, float range)
    {
        EntityCL targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntity(mUser.Selection);
        if (targetEntity == null)
        {
            return;
        }
        Vector3 pos = targetEntity.GetPosition();
        if (mMoveToType == TMoveToWorkType.Attack)
        {
            if (pos.x == mTargetPos.x && pos.z == mTargetPos.z)
            {
                return;
            }
        }

        mTempPhraseSlot = phraseId;
        mRange = range;
        mTargetPos = targetEntity.GetPosition();
        mMoveToType = TMoveToWorkType.Attack;
        GetInstance().MoveToPosByAI(mTargetPos);
    }

    /// <summary>
    /// Range 4.0 is squared, so the teleport request fires within 2 units of pos.
    /// </summary>
    public void MoveToTp(Vector3 pos, uint targetNpc, byte menuIndex)
    {
        mRange = 4.0f;
        mTargetPos = pos;
        mTargetNpc = targetNpc;
        mTpMenuIndex = menuIndex;
        mMoveToType = TMoveToWorkType.Teleport;
        MoveToPosByAI(pos);
    }

    //want to talk
    public void MoveToTalk(ushort mapId, Vector3 pos, uint targetNpc)
    {
        // Same map: already within range the talk starts at once without a path, otherwise a path
        // is requested and User2TargetRange finishes it. Other map: the target is stored for
        // OnEnterNewMap and a map-to-map route is requested from the server; mMoveToType is not
        // set in that branch.
        mRange = 4.0f;

        if (FenteDex.Singleton<GameClient>.GetInstance().MapID == mapId)
        {
            float distance2 = (mUser.GetInstance().Pos.x - pos.x) * (mUser.GetInstance().Pos.x - pos.x)
                        + (mUser.GetInstance().Pos.z - pos.z) * (mUser.GetInstance().Pos.z - pos.z);

            mTargetPos = pos;
            mTargetNpc = targetNpc;
            mMoveToType = TMoveToWorkType.Talk;
            if (distance2 <= mRange)
            {
                StopToTalk();
            }
            else
            {

                MoveToPosByAI(pos);
            }
        }
        else
        {//All Map Walk
            // These three fields are what OnEnterNewMap reads once a later scene load lands on
            // mapId.
            mWalkBtwMapPos = pos;
            mWalkBtwNpc = targetNpc;
            mWalkBtwMapId = mapId;

            MoveToPosByAI(mapId, pos);//req server path
        }
    }
    //want to look at NPC
    public void MoveToLook(ushort mapId, Vector3 pos, uint targetNpc)
    {
        // Follows MoveToTalk step by step but ends in StopToLook, which only turns the two
        // characters toward each other.
        mRange = 4.0f;

        if (FenteDex.Singleton<GameClient>.GetInstance().MapID == mapId)
        {
            float distance2 = (mUser.GetInstance().Pos.x - pos.x) * (mUser.GetInstance().Pos.x - pos.x)
                        + (mUser.GetInstance().Pos.z - pos.z) * (mUser.GetInstance().Pos.z - pos.z);

            mTargetPos = pos;
            mTargetNpc = targetNpc;
            mMoveToType = TMoveToWorkType.AutoLook;
            if (distance2 <= mRange)
            {
                StopToLook();
            }
            else
            {

                MoveToPosByAI(pos);
            }
        }
        else
        {
            // Shares the cross-map fields with MoveToTalk; OnEnterNewMap resumes such a walk
            // through MoveToTalk.
            mWalkBtwMapPos = pos;
            mWalkBtwNpc = targetNpc;
            mWalkBtwMapId = mapId;

            MoveToPosByAI(mapId, pos);
        }
    }

    /// <summary>
    /// Stop clears the action and path first; the alias lookup still works because mTargetNpc is
    /// kept. Each side is turned using the position difference toward the other.
    /// </summary>
    public void StopToLook()
    {
        Stop();
        NPCEntity targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityByAlias(mTargetNpc) as NPCEntity;
        if (targetEntity != null)
        {
            mUser.Dir(targetEntity.GetPosition() - mUser.GetPosition());

            targetEntity.Dir(mUser.GetPosition() - targetEntity.GetPosition());
        }
    }

    /// <summary>
    /// Selects the reached NPC, then sends the start-mission-choice request; for an unknown alias
    /// only the stop happens.
    /// </summary>
    void StopToTalk()
    {
        Stop();
        NPCEntity targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityByAlias(mTargetNpc) as NPCEntity;


        if (targetEntity != null)
        {
            mUser.Selection = targetEntity.GetSlot();
            T3MsgHandle.MsgMission.SendStartChooseMission();
        }
    }

    /// <summary>
    /// Range 2.0 is squared, so collection starts within about 1.41 units.
    /// </summary>
    public void MoveToPickMaterial(Vector3 pos)
    {
        mRange = 2.0f;
        mTargetPos = pos;
        mMoveToType = TMoveToWorkType.PickMaterial;
        GetInstance().MoveToPosByAI(pos);
    }

    public void MoveToPickTemp(Vector3 pos, uint targetNpc)
    {
        mRange = 2.0f;
        mTargetPos = pos;
        mTargetNpc = targetNpc;
        mMoveToType = TMoveToWorkType.PickMaterialTemp;
        GetInstance().MoveToPosByAI(pos);
    }

    /// <summary>
    /// slot is kept as a compressed index to match the GetEntityByCompressedIndex lookup on
    /// arrival; range 1.0 means within 1 unit.
    /// </summary>
    public void MoveToPickItem(Vector3 pos, uint slot)
    {
        mRange = 1.0f;
        mTargetPos = pos;
        mTargetDataSetId = slot;
        mMoveToType = TMoveToWorkType.PickItem;
        GetInstance().MoveToPosByAI(pos);
    }

    /// <summary>
    /// For n &gt; 1 points each call raises the index first, so calls reach entries 1 to n-1 and
    /// the n-th call marks arrival. With one point the index stays 0, that point is walked to, then
    /// the index goes to 1 so the next call marks arrival; an empty array marks arrival at once. A
    /// dead user is neither moved nor marked arrived. mPathPos must be non-null.
    /// </summary>
    public void MoveToNextPos(bool first)
    {
        if (mUser.GetMode() == MBEHAV.EMode.DEATH)
        {
            return;
        }

        int iMax = mPathPos.Length;

        if(iMax > 1)
             ++mPathPosIndex;

        if (mPathPosIndex < iMax)
        {
            if (first)
            {
                mUser.MoveToPosition(mPathPos[mPathPosIndex], 0);
            }
            else
            {
                mUser.MoveToPosition(mPathPos[mPathPosIndex], 1);
            }

            if (iMax == 1)
                ++mPathPosIndex;
        }
        else
        {
            SetArrived(true);
        }
    }

    /// <summary>
    /// Resets the waypoint index and asks PathManager for a path from the user's current position;
    /// the result arrives through OnFindWay.
    /// </summary>
    public void MoveToPosByAI(Vector3 pos)
    {
        mPathPosIndex = 0;
        PathManager.GetInstance().MoveToPosition(mUser.GetPosition(), pos);
    }

    /// <summary>
    /// On the current map this is a local path search; for another map only a server request for
    /// the map-to-map route is sent and no local path starts.
    /// </summary>
    public void MoveToPosByAI(ushort targetMapId, Vector3 pos)
    {
        if (targetMapId == FenteDex.Singleton<GameClient>.GetInstance().MapID)
        {
            mPathPosIndex = 0;
            PathManager.GetInstance().MoveToPosition(mUser.GetPosition(), pos);
            return;
        }

        T3MsgHandle.MsgEntity.GetMapPath(FenteDex.Singleton<GameClient>.GetInstance().MapID, targetMapId);
    }

    /// <summary>
    /// Marking arrival here also switches the air walls back on, so every stop turns them on.
    /// </summary>
    public void RemovePath()
    {
        mPathPos = null;
        mPathPosIndex = 0;
        SetArrived(true);
    }

    /// <summary>
    /// Air-wall colliders are disabled while a path is walked and re-enabled on arrival or stop;
    /// null entries and entries without a collider are skipped.
    /// </summary>
    void SetArrived(bool arrived)
    {
        mPathArrived = arrived;

        if (arrived)
        {
            if (mAirWalls != null)
            {
                for (int i = 0; i < mAirWalls.Length; ++i)
                {
                    if(mAirWalls[i] != null && mAirWalls[i].collider != null)
                        mAirWalls[i].collider.enabled = true;
                }
            }
        }
        else
        {
            if (mAirWalls != null)
            {
                for (int i = 0; i < mAirWalls.Length; ++i)
                {
                    if (mAirWalls[i] != null && mAirWalls[i].collider != null)
                        mAirWalls[i].collider.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Clears the pending action, ends any cross-map walk, drops the path (air walls back on) and
    /// stops the user; mUser must be set.
    /// </summary>
    public void Stop()
    {
        StopMoveToDo();
        BreakMapsWalk();
        RemovePath();
        mUser.Stop();

    }

    /// <summary>
    /// Same as Stop except the cross-map walk flag survives, which the Teleport arrival needs to
    /// carry on on the next map.
    /// </summary>
    public void StopWithoutBreakMaps()
    {
        //stop to tp npc
        if (mUser == null)
        {
            return;
        }
        StopMoveToDo();
        RemovePath();
        mUser.Stop();
    }

    public void BreakMapsWalk()
    {
        mWalkBetweenMapIng = false;
    }
    /// <summary>
    /// After this User2TargetRange runs no action; target NPC, range and phrase slot keep their
    /// values.
    /// </summary>
    public void StopMoveToDo()
    {
        mMoveToType = TMoveToWorkType.Undefine;
        mTargetPos.Set(0, 0, 0);
    }

    /// <summary>
    /// Continues any cross-map walk before telling the server the scene is loaded; parameter 0
    /// flags a dungeon, for which the dungeon start is also requested.
    /// </summary>
    public void OnLoadAllObjEnd(ClientEvent eve)
    {
        OnEnterNewMap();
        bool isDungeon = false;
        eve.GetParameter<bool>(ref isDungeon, 0);
        T3MsgHandle.MsgClient.LoadNewSceneComplete();
        if (isDungeon)
        {
            T3MsgHandle.MsgClient.RequestFbStart();
        }
    }

    /// <summary>
    /// Parameters are strings: 0 map ID, 1 X and 2 Y in server coordinates. With exactly four,
    /// entry 3 is an NPC alias and the action is Talk; otherwise entry 4 is the action number, and
    /// with more than five entry 5 is an NPC alias. A parse failure is only logged: values read
    /// before it stay, and DoAction still runs, talking when no action was read.
    /// </summary>
    public void OnUIFindPath(ClientEvent eve)
    {
        Vector3 targetPoint = Vector3.zero;
        ushort mapID = 0;
        int targetX = 0;
        int targetY = 0;
        int targetAlt = 0;
        TMoveToWorkType actionType = TMoveToWorkType.Undefine;
        uint npcID = 0;
        EntityCL targetEntity = null;
        try
        {
            string mapIdStr = string.Empty;
            eve.GetParameter<string>(ref mapIdStr, 0);
            mapID = Convert.ToUInt16(mapIdStr);

            // A different map with a dungeon sheet is not walked to: an enter-dungeon event
            // carrying the sheet name is pushed for OnEnterDungeon and the method ends.
            if (mapID != FenteDex.Singleton<GameClient>.GetInstance().MapID)
            {
                string sDunSheet = SceneManager.GetInstance().GetDungeonSheet(mapID);
                if (!string.IsNullOrEmpty(sDunSheet))
                {
                    ClientEvent clientEvent = ClientEventManager.GetInstance().CreateEvent();
                    if (clientEvent != null)
                    {
                        clientEvent.SetID(GameEventID.GEENTERDUNGDON);
                        clientEvent.AddParameter(sDunSheet);
                        ClientEventManager.GetInstance().PushEvent(clientEvent);
                    }
                    return;
                }
            }

            string targetXStr = string.Empty;
            eve.GetParameter<string>(ref targetXStr, 1);
            targetX = Convert.ToInt32(targetXStr);

            string targetYStr = string.Empty;
            eve.GetParameter<string>(ref targetYStr, 2);
            targetY = Convert.ToInt32(targetYStr);

            if (eve.GetParametersCout() == 4)
            {
                // The world map's NPC link <E=28,map,x,y,alias>: a talk to that NPC.
                string aliasStr = string.Empty;
                eve.GetParameter<string>(ref aliasStr, 3);
                npcID = Convert.ToUInt32(aliasStr);
                actionType = TMoveToWorkType.Talk;
            }
            else
            {
                string actinTypeStr = string.Empty;
                eve.GetParameter<string>(ref actinTypeStr, 4);
                actionType = (TMoveToWorkType)Convert.ToInt32(actinTypeStr);
            }

            if (eve.GetParametersCout() > 5)
            {
                string npcIDStr = string.Empty;
                eve.GetParameter<string>(ref npcIDStr, 5);
                npcID = Convert.ToUInt32(npcIDStr);

                // X and Y both 0 with an alias given means the NPC's live position replaces the
                // converted coordinates, if that NPC is known.
                if (targetX == 0 && targetY == 0)
                {
                    targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityByAlias(npcID);
                }
            }
        }
        catch (Exception)
        {
            DebugLog.LogWarning("Parameter Error");
        }

        // Height is always passed as 0 to the conversion.
        GameClient.ServerPosToClientPos(targetX, targetY, targetAlt, ref targetPoint.x, ref targetPoint.y, ref targetPoint.z, mapID);
        if (targetEntity != null)
        {
            targetPoint = targetEntity.GetPosition();
        }
        DoAction(mapID, targetPoint, actionType, npcID);
    }

    /// <summary>
    /// Parameter 0 is an NPC alias on the current map; the user walks to that NPC and talks. An
    /// unknown alias ends quietly, a non-numeric one is logged.
    /// </summary>
    void OnGoToPickQuest(ClientEvent eve)
    {
        string npcIDStr = string.Empty;
        eve.GetParameter<string>(ref npcIDStr, 0);
        try
        {
            uint targetIndex = Convert.ToUInt32(npcIDStr);
            NPCEntity targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityByAlias(targetIndex) as NPCEntity;
            if (targetEntity == null)
                return;
            DoAction(FenteDex.Singleton<GameClient>.GetInstance().MapID, targetEntity.GetPosition(), TMoveToWorkType.Talk, targetIndex);
        }
        catch
        {
            ClientCommon.Log("convert failed?");
        }

    }

    /// <summary>
    /// Attack maps to MoveToAutoAttack, so arrival turns on timed auto-attack rather than one
    /// attack; PickMaterialTemp is ignored and every other kind, Undefine included, becomes a talk.
    /// </summary>
    void DoAction(ushort mapid, Vector3 pos, TMoveToWorkType actionType, uint npcID)
    {
        switch (actionType)
        {
            case TMoveToWorkType.Talk:
                {
                    MoveToTalk(mapid, pos, npcID);
                }
                break;
            case TMoveToWorkType.Attack:
                {
                    MoveToAutoAttack(mapid, pos);
                }
                break;
            case TMoveToWorkType.PickMaterialTemp:
                break;
            default:
                MoveToTalk(mapid, pos, npcID);
                break;
        }
    }

    /// <summary>
    /// Parameter 0 is tried as a dungeon sheet name first and read as a numeric ID only when that
    /// gives no ID; if both fail the tracked dungeon is set to 0. Nothing is tracked while the
    /// dungeon selection panel is open or a dungeon is running.
    /// </summary>
    void OnEnterDungeon(ClientEvent eve)
    {
        if(GameUIManager.instance.IsPanelVisible("PDS_DungeonSelect"))
        {
            return;
        }

        if (FenteDex.Singleton<DungeonManager>.GetInstance().DungeonPlaying())
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("TRACE_CANNOT_TO_OTHER_DUNGEON");
            return;
        }

        string targetIndexStr = string.Empty;

        eve.GetParameter<string>(ref targetIndexStr, 0);
        uint headerIndex = 0;
        T3Sheets.DungeonSheet pSheet = SheetManager.GetInstance().GetDungeonSheet(targetIndexStr);
        if (pSheet != null)
        {
            headerIndex = pSheet.sheetID.ID;
        }

        if (headerIndex == 0)
        {
            try
            {
                headerIndex = Convert.ToUInt32(targetIndexStr);
            }
            catch
            {
                ClientCommon.Log("convert failed miao");
            }
        }

        FenteDex.Singleton<DungeonManager>.GetInstance().SetTrackingDungeon(headerIndex);
    }
    /// <summary>
    /// Parameter 0 must be a numeric sheet ID; a non-numeric value makes Convert.ToUInt32 throw out
    /// of this handler.
    /// </summary>
    void OnUseItem(ClientEvent eve)
    {
        string gBookHeaderIndexStr = string.Empty;
        eve.GetParameter<string>(ref gBookHeaderIndexStr, 0);
        uint sheetid = System.Convert.ToUInt32(gBookHeaderIndexStr);
        InventoriesManager.instance.UseItemBySheet(sheetid);
    }
    #region Nofly
    PathGridComponent mPathGridCompnent = null;
    public void SetPathGridCompnent(PathGridComponent pgc)
    {
        mPathGridCompnent = pgc;

    }
    public PathGridComponent GetPathGridCompnent()
    {
        return mPathGridCompnent;
    }
    #endregion
    #region AutoAttack

    /// <summary>
    /// Uses the map-aware MoveToPosByAI, so a target on another map only triggers a server route
    /// request; range 1.0 means within 1 unit.
    /// </summary>
    public void MoveToAutoAttack(ushort mapId, Vector3 pos)
    {
        mRange = 1.0f;
        mTargetPos = pos;
        mMoveToType = TMoveToWorkType.AutoAttack;
        GetInstance().MoveToPosByAI(mapId, mTargetPos);
    }

    public void MoveToAutoPick(ushort mapId, Vector3 pos)
    {
        mRange = 1.0f;
        mTargetPos = pos;
        mMoveToType = TMoveToWorkType.AutoPickMaterial;
        GetInstance().MoveToPosByAI(mapId, mTargetPos);
    }

    bool mAutoAttacking = false;
    bool mAutoPicking = false;
    /// <summary>
    /// Starts at 0, so the first auto attack is allowed once Time.time reaches sAutoAttackDelta.
    /// </summary>
    float mLastAttackTime = 0;

    public void StopAllAutoAction()
    {
        StopAutoAttack();
        StopAutoPick();
    }

    public void StartAutoAttack()
    {
        mAutoAttacking = true;
    }

    public void StopAutoAttack()
    {
        mAutoAttacking = false;
    }

    /// <summary>
    /// The timestamp is taken before a target is chosen, so a tick that finds no monster still
    /// waits the full delay. A selected monster is attacked; no selection or a non-monster one
    /// switches to the first nearby monster.
    /// </summary>
    public void AutoAttack()
    {
        if(mUser == null)
        {
            return;
        }
        if (mAutoAttacking)
        {
            if (Time.time - mLastAttackTime < sAutoAttackDelta)
            {
                return;
            }
            mLastAttackTime = Time.time;
            //调用攻击
            EntityCL targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntity(mUser.Selection);
            if (targetEntity == null)
            {
                AttackFirstMonster(); // 没有目标寻找附近的怪物
            }
            else
            {
                if (targetEntity.GetNPCType() != NPCType.Monster)
                {
                    AttackFirstMonster(); // 不是怪物寻找附近的怪物
                }
                else
                {
                    mUser.AttackImpl();
                }
            }
        }
    }

    /// <summary>
    /// Changes the user's selection to that monster, so later AutoAttack ticks keep hitting it
    /// directly.
    /// </summary>
    void AttackFirstMonster()
    {
        EntityCL targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetFirstAroundEntity(NPCType.Monster);
        if (targetEntity == null)
        {
            return;
        }
        if (mUser == null)
            return;

        mUser.Selection = targetEntity.GetSlot();
        mUser.AttackImpl();
    }
    #endregion
    #region AutoPick

    public void StartAutoPick()
    {
        mAutoPicking = true;
    }

    public void StopAutoPick()
    {
        mAutoPicking = false;
    }
    /// <summary>
    /// Acts only when the selection is absent, not an NPC, or an NPC that cannot be harvested; a
    /// harvestable selection is left alone and no collect request is sent for it here.
    /// </summary>
    public void AutoPickMaterial()
    {
        if(mUser == null)
        {
            return;
        }
        if (mAutoPicking)
        {
            //调用捡取
            EntityCL targetEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntity(mUser.Selection);

            if (targetEntity == null)
            {
                PickFirstMaterial();
            }
            else
            {
                if (targetEntity.GetEntityType() != EntityType.NPC)
                {
                    PickFirstMaterial();
                }
                else
                {
                    NPCEntity npcEntity = targetEntity as NPCEntity;
                    if (npcEntity == null)
                    {
                        return;
                    }
                    if (!npcEntity.CanHarvest())
                    {
                        PickFirstMaterial();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans entity slots in index order and stops at the first harvestable NPC, selecting it and
    /// sending one collect request; with none the selection stays. mUser must be set.
    /// </summary>
    void PickFirstMaterial()
    {
        for (int i = 0; i < FenteDex.Singleton<EntityManager>.GetInstance().entityList.Length; ++i)
        {
            EntityCL entity = FenteDex.Singleton<EntityManager>.GetInstance().GetEntity(i);
            if (entity != null && entity.GetEntityType() == EntityType.NPC)
            {
                NPCEntity npcEntity = entity as NPCEntity;
                if (npcEntity == null)
                {
                    continue;
                }
                if (npcEntity.CanHarvest())
                {
                    mUser.Selection = npcEntity.GetSlot();
                    List<uint> collect = new List<uint>();
                    collect.Clear();
                    collect.Add(npcEntity.GetDatasetId());
                    T3MsgHandle.MsgPhrase.SendCollect(npcEntity.GetDatasetId());
                    break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Drives only the auto-attack timer and always returns true.
    /// </summary>
    public bool OnUpdate(float deltaTime)
    {
        AutoAttack();
        return (true);
    }

    #region 动态阻挡id
    /// <summary>
    /// add or remove aIGridData
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="add"></param>
    public void DynBlock(GameObject obj, bool add, bool physics = false)
    {
        // With physics false, the root collider and each collider under obj are rasterized into
        // SimpleWorld, add choosing insert or removal. With physics true SimpleWorld is left alone
        // and those colliders are only enabled (add) or disabled.
        if (null == obj)
            return;
        if (!physics)
        {
            FenteDex.Singleton<SimpleWorld>.GetInstance().DynRasterize(obj.collider, add);

            Collider[] colls = obj.GetComponentsInChildren<Collider>();
            for (int i = 0; i < colls.Length; ++i)
            {
                FenteDex.Singleton<SimpleWorld>.GetInstance().DynRasterize(colls[i], add);
            }
        }
        else
        {
            if (add)
            {
                if (obj.collider != null)
                    obj.collider.enabled = true;

                Collider[] colls = obj.GetComponentsInChildren<Collider>();
                for (int i = 0; i < colls.Length; ++i)
                {
                    if (colls[i].collider != null)
                        colls[i].collider.enabled = true;
                }
            }
            else
            {
                if (obj.collider != null)
                    obj.collider.enabled = false;

                Collider[] colls = obj.GetComponentsInChildren<Collider>();
                for (int i = 0; i < colls.Length; ++i)
                {
                    if (colls[i].collider != null)
                        colls[i].collider.enabled = false;
                }
            }
        }
    }


    /// <summary>
    /// Colliders gathered by SetAirWall; SetArrived switches them off while a path is walked and on
    /// afterwards.
    /// </summary>
    Collider[] mAirWalls = null;
    /// <summary>
    /// Takes every collider under aw, its own included; null clears the array so SetArrived has
    /// nothing to toggle.
    /// </summary>
    public void SetAirWall(GameObject aw)
    {
        if (null != aw)
        {
            mAirWalls = aw.GetComponentsInChildren<Collider>();
        }
        else
        {
            mAirWalls = null;
        }
    }
    #endregion
    #region Test

    NavigationAgentComponent mNaviAgent = null;
    ObstacleGridComponent mOgc = null;


    /// <summary>
    /// Does not move the user: it only turns the user and the NPC found for that sheet ID toward
    /// each other.
    /// </summary>
    public void MoveToNpc(T3Sheets.NpcSheet sheet)
    {
        if (sheet == null || mUser == null)
            return;
        NPCEntity npc = FenteDex.Singleton<EntityManager>.GetInstance().GetEntityBySheetID(sheet.sheetID.ID) as NPCEntity;
        if (npc == null)
            return;
        mUser.Dir(npc.GetPosition() - mUser.GetPosition());
        npc.Dir(mUser.GetPosition() - npc.GetPosition());
    }

    /// <summary>
    /// Acts only on map 19 and when the nearest friendly entity is an NPC; it resets the speed
    /// modifier to 1.0, puts mAttackTime 9 seconds in the past, then walks there with MoveToLook.
    /// </summary>
    public void MoveToNearNpc()
    {
        if (mUser == null)
            return;
        if (FenteDex.Singleton<GameClient>.GetInstance().MapID != 19)
            return;
        NPCEntity npc = FenteDex.Singleton<UserController>.GetInstance().GetNearFriendlyEntity() as NPCEntity;
        
        if (npc == null)
            return;
        mUser.SetSpeedModifer(1.0f);
        mUser.mAttackTime = Time.time - 9;

        GetInstance().MoveToLook(FenteDex.Singleton<GameClient>.GetInstance().MapID, npc.GetPosition(), npc.GetNpcAlias());
    }

    /// <summary>
    /// A user whose height is below 0 is handed to WantBreakLockAndTP; at 0 or above nothing
    /// happens.
    /// </summary>
    public void MakeOverGround()
    {
        UserEntity userEntity = FenteDex.Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (userEntity == null)
            return;
        float y = userEntity.GetPosition().y;
        if (y < 0)
        {
            userEntity.WantBreakLockAndTP();
        }
    }
    #endregion
}

/// <summary>
/// Singleton colour table; getColor returns red for any index outside the list, which is every
/// index while the list is empty.
/// </summary>
public class BodyColor
{
    private static BodyColor _Instance;

    private List<Color> mColorList = new List<Color>();

    public static BodyColor GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new BodyColor();
        }
        return _Instance;
    }

    public Color getColor(int n)
    {
        if (n >= 0 && n < mColorList.Count)
        {
            return mColorList[n];
        }
        else
            return Color.red;
    }
}

/// <summary>
/// Gathers mesh holders, at most one instantiated non-holder object and one material for a
/// character.
/// </summary>
public class CharacterElement
{
    List<MeshHolder> meshHolder;
    public GameObject MeshObject;
    public Material materialRequest;
    public BatchAssetEx MeshBatch;

    public CharacterElement()
    {
        Init();
    }

    public void Init()
    {
        meshHolder = new List<MeshHolder>();
    }

    /// <summary>
    /// The material's texture name is released through CharacterSpawnManager before the material is
    /// destroyed, so it needs a main texture; MeshObject is left as it is.
    /// </summary>
    public void Reset()
    {
        meshHolder.Clear();
        MeshBatch = null;
        if(materialRequest != null)
        {
            FenteDex.Singleton<CharacterSpawnManager>.GetInstance().CanclePlayerMatProperty(materialRequest.mainTexture.name);
            UnityEngine.Object.Destroy(materialRequest);
        }
    }

    /// <summary>
    /// A MeshHolder is appended; any other asset is instantiated and replaces MeshObject; null is
    /// ignored.
    /// </summary>
    public void LoadMeshAsset(UnityEngine.Object meshObject)
    {
        if (meshObject == null)
            return;

        MeshHolder curMeshHolder = meshObject as MeshHolder;
        if (curMeshHolder == null)
        {
            MeshObject = UnityEngine.Object.Instantiate(meshObject) as GameObject;
            return;
        }

        meshHolder.Add(curMeshHolder);
    }

    /// <summary>
    /// Replacing the material first releases and destroys the previous one, so this object owns
    /// what it holds; null keeps the current one.
    /// </summary>
    public void AddMaterial(Material material)
    {
        if (material != null)
        {
            if(materialRequest != null)
            {
                FenteDex.Singleton<CharacterSpawnManager>.GetInstance().CanclePlayerMatProperty(materialRequest.mainTexture.name);
                UnityEngine.Object.Destroy(materialRequest);
            }
            materialRequest = material;
        }
    }

    /// <summary>
    /// index must be below GetMeshHolderCount, otherwise the list indexer throws.
    /// </summary>
    public string[] GetBoneNames(int index)
    {
        return meshHolder[index].BoneContent;
    }

    public int GetMeshHolderCount()
    {
        return meshHolder.Count;
    }

    /// <summary>
    /// index is ignored; the current material is put on MeshObject's renderer on each call, and
    /// null comes back when no non-holder asset was loaded.
    /// </summary>
    public GameObject GetGameObject(int index)
    {
        if (MeshObject != null && MeshObject.renderer != null)
        {
            MeshObject.renderer.material = materialRequest;
        }
        return MeshObject;
    }

    /// <summary>
    /// Each call returns a new copy, which the caller then owns.
    /// </summary>
    public Mesh GetMesh(int index)
    {
        return (Mesh)UnityEngine.Object.Instantiate(meshHolder[index].MeshContent);
    }

    public Material GetMaterial()
    {
        return materialRequest;
    }

    /// <summary>
    /// Works only with exactly one holder, so index must be 0; otherwise, or when the copy is not a
    /// GameObject, null is returned. The copy gets the current material.
    /// </summary>
    public SkinnedMeshRenderer GetSkinnedMeshRenderer(int index)
    {
        GameObject mesh = null;
        if (meshHolder.Count == 1)
        {
            mesh = UnityEngine.Object.Instantiate(meshHolder[index].MeshContent) as GameObject;
            if (mesh == null)
                return null;
            mesh.renderer.material = materialRequest;
            return (SkinnedMeshRenderer)mesh.renderer;
        }
        else
        {
            return null;
        }
    }
}
