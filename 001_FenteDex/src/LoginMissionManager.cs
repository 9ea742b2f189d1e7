/*
 * Keeps one LoginMission object for each login reward slot and binds them to the children "0",
 * "1", ... of the server branch, so the award panels read mission id, state and rewards through
 * MissionBase. Load calls Init itself when no array exists yet. Clear unbinds every mission and
 * lets the next Load bind again. The claimable count comes from the live DB values on each call
 * and is never cached.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;

/// <summary>
/// 登录奖励任务管理器: LoginMission__COUNT missions under the "LOGINMISSION" server branch, laid out
/// as the other reward missions. A change pushes GEGiftStateChange, on which the award panels
/// refresh their marks.
/// </summary>
class LoginMissionManager : FenteDex.Singleton<LoginMissionManager>
{
    private class LoginMission : MissionBase
    {
        /// <summary>
        /// Runs on each change of the mission's DB branch. The base call runs mDelegate first, then
        /// GEGiftStateChange is pushed; no event goes out when CreateEvent returns null.
        /// </summary>
        protected override void OnUpdateChanges()
        {
            base.OnUpdateChanges();
            ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (e != null)
            {
                e.SetID(GameEventID.GEGiftStateChange);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
            }
        }
    }

    private MissionBase[] mMissionList = null;
    private bool mLoaded = false;

    public LoginMissionManager()
    {
    }

    public void Init()
    {
        // Unbinds the missions of any earlier array before it is replaced, so no observer stays on
        // the old branches.
        Clear();
        mMissionList = new MissionBase[DBNodeCount.LoginMission__COUNT];
        for (int i = 0; i < mMissionList.Length; ++i)
        {
            mMissionList[i] = new LoginMission();
        }
    }

    public void Clear()
    {
        if (mMissionList != null)
        {
            for (int i = 0; i < mMissionList.Length; ++i)
            {
                mMissionList[i].Clear();
            }
        }
        mLoaded = false;
    }

    public void Load()
    {
        if (mLoaded)
        {
            return;
        }
        // Lets Load work even when Init was never called.
        if (mMissionList == null)
        {
            Init();
        }

        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int branch = root.GetServerDBBranch("LOGINMISSION");
        // A missing server branch returns without setting mLoaded, so a later Load tries again.
        if (!DBRoot.CheckBranchNode(branch))
        {
            return;
        }
        for (int i = 0; i < mMissionList.Length; ++i)
        {
            int missionBranch = root.GetBranch(branch, i.ToString());
            // Missions bind in order. The first missing child ends the loop, and the missions
            // after it stay unbound (id 0, state CannotCommit) until Clear and a new Load.
            if (!DBRoot.CheckBranchNode(missionBranch))
            {
                break;
            }
            mMissionList[i].Init(missionBranch);
        }
        mLoaded = true;
    }

    public int GetMissionCount()
    {
        return mMissionList == null ? 0 : mMissionList.Length;
    }

    public MissionBase GetMissionByIndex(int index)
    {
        if (mMissionList == null || index < 0 || index >= mMissionList.Length)
        {
            return null;
        }
        return mMissionList[index];
    }

    /// <summary>
    /// 是否有可领取的登录奖励
    /// </summary>
    public bool HasLoginMission()
    {
        return GetLoginMissionAcount() > 0;
    }

    /// <summary>
    /// 可领取的登录奖励数量
    /// </summary>
    public uint GetLoginMissionAcount()
    {
        uint count = 0;
        if (mMissionList == null)
        {
            return count;
        }
        for (int i = 0; i < mMissionList.Length; ++i)
        {
            // Id 0 marks an unbound slot. Example: missions in states CanCommit, Commited and
            // CanCommit-with-id-0 give a count of 1.
            if (mMissionList[i].GetMissionId() != 0 && mMissionList[i].GetState() == TMissionState.CanCommit)
            {
                ++count;
            }
        }
        return count;
    }
}
