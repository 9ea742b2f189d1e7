/*
 * Drives a non-main client instance as a scripted player, acting at most once per half second from
 * Update. While a dungeon is active it targets a monster, jumps or steps toward it, and alternates
 * two skill actions. After 40 seconds outside combat it asks to enter a random dungeon; otherwise
 * it walks to a random function NPC along a path delivered through the PathManager callback. All
 * movement writes the client's reference position and reports it to the server through
 * SetPosition, and the methods share the scratch vector, walk path and timestamps.
 */
using System;
using System.Text;
using FenteDex;
using T3MsgHandle;
using T3Sheets;
using UnityEngine;
using Common;


class AritificialIntelligent : Singleton<AritificialIntelligent>
{
    #region parameters
    const byte mTotalSkill = 4;
    const byte mTotalDirection = 4;
    
    /// <summary>
    /// Stays null until EntityManager returns the user entity, and Update does nothing else until
    /// then.
    /// </summary>
    UserEntity mBotEntity;

    float mOperateDeltaTime = 0.5f;
    float mLastOperateTime;

    float mSpeed = 4.0f;
    float mFightingRadius = 2.0f;
    float mWalkRadius = 1.0f;
    float mChangeDirectionTime = 1.0f;
    float mSpeakDeltaTime = 30f;
    float mFightDeltaTime = 40f;
    /// <summary>
    /// Counts 0 to 4 and wraps, choosing which action executeSkill sends.
    /// </summary>
    byte mSkillCycle = 0;
    byte mDirection = 0;
    float mLastChangeDirectionTime;
    float mLastSpeakTime;
    float mLastFightTime;

    NPCEntity mTargetNpcEntity;
    /// <summary>
    /// Set by FindPathSuccessed; null means no current path, and VisitNPC then drops its target.
    /// </summary>
    Vector3[] mWalkPath;
    int mPathIndex;

    /// <summary>
    /// Scratch vector written by Fight, BlinkIfTooFar, VisitNPC, HaveAWalk and MoveTowards; each
    /// write replaces the last, so a value must be used before the next writer runs.
    /// </summary>
    private Vector3 mTempPostion = new Vector3();
    private Vector3 mTempPosition2 = new Vector3();

    private static System.Random sRandom = new System.Random();
    private static StringBuilder sStrBuilder = new StringBuilder(32);
    #endregion

    public void Update()
    {
        if (Global.IsMainClient())
            return;

        // Registers the path result handler once and leaves any handler already set in place.
        if (PathManager.GetInstance().OnFindWay == null)
            PathManager.GetInstance().OnFindWay = this.FindPathSuccessed;

        if (mBotEntity == null)
        {
            mBotEntity = EntityManager.GetInstance().GetUserEntity();
            // Runs on every tick until the user entity is found, not only once.
            GameClient.GetInstance().mRefPoseY = 0; 
            if (mBotEntity != null)
                this.Init();
        }

        if (mBotEntity == null)
            return;

        if (Time.time - mLastOperateTime < mOperateDeltaTime)
            return;

        mLastOperateTime = Time.time;

        // Being inside a dungeon keeps mLastFightTime fresh, so the 40-second timer counts only
        // time spent outside.
        if (DungeonManager.GetInstance().DungeonPlaying())
        {
            mLastFightTime = Time.time;
            this.Fight();
        }
        else if (Time.time - mLastFightTime > this.mFightDeltaTime)
        {
            // Clearing the visit state makes VisitNPC pick a new NPC and path once the bot is back
            // outside.
            this.goToFight();
            mTargetNpcEntity = null;
            mWalkPath = null;
        }
        else
            this.VisitNPC();


        if (Time.time - mLastSpeakTime < this.mSpeakDeltaTime)
            return;

        mLastSpeakTime = Time.time;

        // Reached at most once per 30 seconds; Next(0, 50) yields 0 to 49, so Complain runs on
        // about one check in fifty.
        int rand = sRandom.Next(0, 50);
        if (rand == 1)
            this.Complain();
        
    }

    void Init()
    {
        ChatManager.GetInstance().SendChannelChat(Common.TChatChannel.system, "ug 100");
        DungeonManager.GetInstance().LeaveDungeon();
    }
    #region fight
    void Fight()
    {
        // Prefers the currently selected entity and falls back to the first nearby monster.
        NPCEntity npc = EntityManager.GetInstance().GetEntity(mBotEntity.Selection) as NPCEntity;
        if (npc == null)
            npc = EntityManager.GetInstance().GetFirstAroundEntity(NPCType.Monster) as NPCEntity;
        if (npc == null)
            return;
        
        this.BlinkIfTooFar(npc);

        if (this.isArrived(npc.GetS2CPositon(), this.mFightingRadius))
            this.executeSkill(npc);
        else
        {
            mTempPostion = npc.GetS2CPositon();
            mTempPostion.y = 0;
            this.MoveTowards(mTempPostion);
        }

    }

    void BlinkIfTooFar(NPCEntity entity)
    {
        // A target more than 10 units away on x or z is reached by setting the position straight
        // onto it at ground height instead of walking.
        if (entity.GetS2CPositon().x - GameClient.GetInstance().mRefPoseX > 10
            || entity.GetS2CPositon().x - GameClient.GetInstance().mRefPoseX < -10
            || entity.GetS2CPositon().z - GameClient.GetInstance().mRefPoseZ > 10
            || entity.GetS2CPositon().z - GameClient.GetInstance().mRefPoseZ < -10)
        {
            mTempPostion.Set(entity.GetS2CPositon().x, 0, entity.GetS2CPositon().z);
            this.SetPosition(mTempPostion);
        }
    }

    void VisitNPC()
    {
        if (this.mTargetNpcEntity == null)
        {
            this.mTargetNpcEntity = this.GetRandomNpc();
            if (this.mTargetNpcEntity == null)
                return;

            mTempPostion.Set(GameClient.GetInstance().mRefPoseX, 0, GameClient.GetInstance().mRefPoseZ);
            mTempPosition2 = mTargetNpcEntity.GetS2CPositon();
            mTempPosition2.y = 0;
            // Requests a flat path from the current position to the NPC; mWalkPath stays as it was
            // unless FindPathSuccessed stores a result.
            PathManager.GetInstance().MoveToPosition(mTempPostion, mTempPosition2);
            mPathIndex = 0;
        }

        // With no path the target is dropped and a new NPC is tried next tick; after the last
        // waypoint mWalkPath is also null, so this branch starts the next visit.
        if (mWalkPath == null || mWalkPath.Length == 0)
        {
            mTargetNpcEntity = null;
            return;
        }

        mTempPostion = mWalkPath[mPathIndex];
        mTempPostion.y = 0;
        // Each waypoint must be reached within 1 unit on x and z before the index advances.
        if (this.isArrived(mTempPostion, this.mWalkRadius))
        {
            if (mPathIndex == mWalkPath.Length - 1)
            {
                mWalkPath = null;
                mPathIndex = 0;
            }
            else
            {
                mPathIndex++;
            }
        }
        else
            this.MoveTowards(mTempPostion);
    }

    void HaveAWalk()
    {
        if (Time.time - mLastChangeDirectionTime > mChangeDirectionTime)
        {
            mLastChangeDirectionTime = Time.time;
            // Cycles 0 to 3, one step per second, heading 5 units along +x, +z, -x then -z from
            // the current position.
            mDirection++;
            if (mDirection == mTotalDirection)
                mDirection = 0;
        }

        mTempPostion.Set(GameClient.GetInstance().mRefPoseX, 0, GameClient.GetInstance().mRefPoseZ);

        switch (mDirection)
        {
            case 0:
                mTempPostion.x += 5;
                break;
            case 1:
                mTempPostion.z += 5;
                break;
            case 2:
                mTempPostion.x -= 5;
                break;
            default:
                mTempPostion.z -= 5;
                break;
        }
        this.MoveTowards(mTempPostion);
    }

    void Complain()
    {
        ChatManager.GetInstance().SendChannelChat(Common.TChatChannel.universe, "hello, it's said i'm a bot, i fill frustrated about this");
        ChatManager.GetInstance().SendChannelChat(Common.TChatChannel.say, "It's said tommorow is Sunnday? Ohh, It's just a funny Story");
    }

    void executeSkill(NPCEntity entity)
    {
        QuickList<uint> selection = new QuickList<uint>();
        selection.Add(entity.GetDatasetId());

        // Starting at 0 the counter runs 1, 2, 3, 4, 0, so each cycle of five sends action 1 three
        // times (values 1, 2, 0) and action 2 twice (3, 4).
        mSkillCycle++;
        if (mSkillCycle > mTotalSkill)
            mSkillCycle = 0;
        if (mSkillCycle < 3)
            MsgPhrase.SendExecuteToServer(0, 1, 0, ref selection, false);
        else
            MsgPhrase.SendExecuteToServer(0, 2, 0, ref selection, false);

    }
    #endregion

    bool isDangerous()
    {
        return true;
    }

    void drinkRed()
    {

    }

    void drinkBlue()
    {

    }

    #region Navigation

    void goToFight()
    {
        var dgList = SheetManager.GetInstance().GetSheetByName("list_00_xlc.dglist") as T3Sheets.DgListSheet;

        int count = dgList.DungeonList.Length;
        // Next(0, count) gives an index from 0 to count - 1; an entry that is not a DungeonSheet
        // stops the request.
        int index = sRandom.Next(0, count);

        var dungeon = SheetManager.GetInstance().GetSheetByName(dgList.DungeonList[index]) as T3Sheets.DungeonSheet;
        if (dungeon == null)
            return;
        MsgDungeon.SendEnterDungeon(dungeon.sheetID.ID, 0, 0);
    }

    bool isArrived(Vector3 pos, float radius)
    {
        // Square check on x and z only, with strict bounds: for radius 2 a target 1.9 units off on
        // both axes counts as arrived, one exactly 2 units off does not.
        if (pos.x - GameClient.GetInstance().mRefPoseX < radius && pos.x - GameClient.GetInstance().mRefPoseX > -radius && pos.z - GameClient.GetInstance().mRefPoseZ < radius && pos.z - GameClient.GetInstance().mRefPoseZ > -radius)
            return true;
        return false;
    }

    void MoveTowards(Vector3 pos)
    {
        mTempPostion.Set(GameClient.GetInstance().mRefPoseX, 0, GameClient.GetInstance().mRefPoseZ);
        // Each call advances speed times tick interval, 4 * 0.5 = 2 units, along the flat
        // direction to pos; pos is a copy, so reusing mTempPostion here leaves the caller's target
        // intact.
        this.SetPosition((pos - mTempPostion).normalized * this.mSpeed * this.mOperateDeltaTime + mTempPostion);
    }

    void SetPosition(Vector3 pos)
    {
        GameClient.GetInstance().mRefPoseX = pos.x;
        GameClient.GetInstance().mRefPoseY = pos.y;
        GameClient.GetInstance().mRefPoseZ = pos.z;
        int sX = 0, sY = 0, sZ = 0;
        GameClient.ClientPosToServerPos(pos.x, pos.y, pos.z, ref sX, ref sY, ref sZ);
        // Converts the wanted orientation from degrees to radians after subtracting 90, so 180
        // becomes about 1.571.
        var org = (mBotEntity.GetWantOrg() - 90) / 180 * 3.1415925f;
        MsgEntity.C2SUpdatePosition(sX, sY, sZ, org, false);
    }


    void FindPathSuccessed(Vector3[] pathPos)
    {
        // Replaces any path in progress; VisitNPC resets mPathIndex only when it issues a new
        // request.
        this.mWalkPath = pathPos;
    }
    #endregion

    #region visit NPC
    NPCEntity GetRandomNpc()
    {
        // Next(1, 30) probes entity ids 1 to 29; anything that is not a function NPC yields null
        // and VisitNPC tries again next tick.
        int index = sRandom.Next(1, 30);
        var npc = EntityManager.GetInstance().GetEntity(index) as NPCEntity;
        if (npc != null && npc.GetNPCType() == NPCType.FuncNpc)
            return npc;
        return null;
    }

    void SpeakFindNpc()
    {
        // The shared builder is cleared before each message so earlier text does not carry over.
        sStrBuilder.Length = 0;
        sStrBuilder.AppendFormat("i'm visitng you for my master's command, dear {0}",mTargetNpcEntity.GetShortName());
        ChatManager.GetInstance().SendChannelChat(Common.TChatChannel.say, sStrBuilder.ToString());
    }
    #endregion
}
