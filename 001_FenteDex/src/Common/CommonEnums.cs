/*
 * Shared enumerations for animation states, entity change events, move mode, log grade, mail and
 * quest states, state switch results and special slot numbers.
 */
namespace Common
{
    public enum EAnimationState
    {
        eAS_Null = -1,
        eAS_Idle = 0,
        eAS_Movement = 1,
        eAS_Jump = 2,
        eAS_Attack = 3,
        eAS_GetHit = 4,
        eAs_Dead = 5,
        eAs_RideIdle = 6,
        eAs_RideRun = 7,
        /// <summary>
        /// eAS_MaxAnimationCount is 8, the number of states from eAS_Idle to eAs_RideRun; eAS_Null,
        /// at -1, lies outside that range.
        /// </summary>
        eAS_MaxAnimationCount = 8,
    }

    public enum EChangeType
    {
        AddNewEntity = 128,
        RemoveOldEntity = 129,
        ConnectionReady = 130,
        LagDetected = 131,
        ProbeReceived = 132,
    }

    public enum EChrMoveMode
    {
        eCMM_Walk = 0,
        eCMM_Run = 1,
    }

    /// <summary>
    /// Log, Warning and Error rise in severity, and ALL at 0 sits below them.
    /// </summary>
    public enum ELogGrade
    {
        ALL = 0,
        Log = 1,
        Warning = 2,
        Error = 3,
        Undefined = 4,
    }

    public enum EMailChangeType
    {
        Add = 0,
        Deltete = 1,
        AccessoryGot = 2,
        Unknown = 3,
    }

    public enum EQuestFinishState
    {
        NotFinished = 0,
        Finished = 1,
        Failed = 2,
    }

    public enum EQuestListState
    {
        AcceptedQuests = 0,
        TempQuests = 1,
        UnacceptedQuests = 2,
        Campaigns = 3,
        Invalid = 4,
    }

    public enum EQuestState
    {
        PreReqSuccess = 0,
        /// <summary>
        /// PreReqWaitting shares 0 with PreReqSuccess, so at run time the two are the same value.
        /// </summary>
        PreReqWaitting = PreReqSuccess,
        PreReqFailAlreadyDone = 1,
        PreReqFail = 2,
        PreReqFailRunning = 3,
        PreReqDoneNotCommit = 4,
    }

    public enum EQuestTalkType
    {
        BeforePick = 0,
        AfterPick = 1,
        BeforeCommit = 2,
        /// <summary>
        /// TalkTypeNum counts the three talk types before it.
        /// </summary>
        TalkTypeNum = 3,
    }

    public enum EStateSwitchFlag
    {
        eStateSwitch_Allowed = 0,
        eStateSwitch_Blocked = 1,
        eStateSwitch_Already = 2,
        eStateSwitch_Wait = 3,
    }

    public enum EnchantInvSlot
    {
        /// <summary>
        /// These slot numbers start at 100, the same values EvaluateSlot uses for its item and
        /// stone.
        /// </summary>
        CurrentEnchantItemSlot = 100,
        CurrentStoneSlot = 101,
    }

    public enum EvaluateSlot
    {
        CurrentEvaluateItem = 100,
        CurrentEvaluateStone = 101,
    }
}
