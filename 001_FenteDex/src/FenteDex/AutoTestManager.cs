/*
 * Drives a scripted quest test from client events. The constructor registers UpdateAutoTest for
 * GEAutoTest. That handler reads an action code from parameter 0 and either marks the test as
 * running (code 0) or acts on the first filled quest in list 1 (code 3). While IsInTest is true,
 * QuestListDBObserver posts GEAutoTest with code 3 on every quest list change, so StartTest has to
 * run first to start that loop. PushFindPath posts a GEUIFindPath event built from map and
 * position strings.
 */
using System;

using UnityEngine;
using Common;
using T3MsgHandle;

namespace FenteDex
{
    public class AutoTestManager
    {
        /// <summary>
        /// The first Instance() call constructs the object, and that is also when the GEAutoTest
        /// handler gets registered.
        /// </summary>
        static AutoTestManager mInstance = null;
        public static AutoTestManager Instance()
        {
            if (mInstance == null)
            {
                mInstance = new AutoTestManager();
            }
            return mInstance;
        }

        /// <summary>
        /// Overwritten by each GEAutoTest event.
        /// </summary>
        private int mActionType;
        private bool mIsInTest;
        public bool IsInTest
        {
            get { return mIsInTest; }
            set { mIsInTest = value; }
        }

        public AutoTestManager()
		{
			RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEAutoTest, new ClientEventManager.VoidDelegate(UpdateAutoTest));
		}

        void UpdateAutoTest(global::ClientEvent eve)
        {
            eve.GetParameter<int>(ref mActionType, 0);

            // Codes other than 0 and 3 fall through the switch and do nothing.
            switch (mActionType)
            {
                case 0:
                    StartTest();
                    break;
                case 3:
                    OpenNPCPanel();
                    break;
            }
        }

        void StartTest()
        {
            // Setting this flag is what makes QuestListDBObserver start posting code 3 events.
            mIsInTest = true;
            QuestInfo question = new QuestInfo();
            for(byte i = 0; i<ZenraLix.DBNodeCount.MISSIONS__COUNT; i++)
            {
                question = QuestManager.Instance().GetQuest(0, i);
                if (question == null || question.Empty())
                {
                    continue;
                }
                break;
            }
        }

        void OpenNPCPanel()
        {
             QuestInfo question = new QuestInfo();
             int slot = -1;
            // Takes the first non-empty slot in list 1. If every slot is empty, slot stays -1 and
            // the method only logs.
            for (byte i = 0; i < ZenraLix.DBNodeCount.CHOOSE_MISSIONS__COUNT; i++)
            {
                if (!QuestManager.Instance().GetQuest(1, i).Empty())
                {
                    slot = i;
                    break;
                }
            }

            if (slot == -1)
            {
                Debug.Log("Auto Test :: OpenNPCPanel NULL SLOT");
                return;
            }

            question = QuestManager.Instance().GetQuest(1, slot);
            Common.EQuestState state = (Common.EQuestState)question.GetStateValue32();
            // PreReqSuccess sends an accept and opens the quest window. PreReqDoneNotCommit sends
            // a commit. Any other state is only logged.
            switch (state)
            {
                case Common.EQuestState.PreReqSuccess:
                    // accept
                    MsgMission.SendAcceptMission((UInt32)question.GetIDValue32());
                    GameUIManager.instance.ShowWindow("PQu3_Quest05");
                    break;
                case Common.EQuestState.PreReqDoneNotCommit:
                    // commit
                    MsgMission.SendCommitMission((UInt32)question.GetIDValue32());
                    break;
                default:
                    Debug.Log("Auto Test :: OpenNPCPanel Unknow EQuestState");
                    break;

            }
        }

        /// <summary>
        /// Parameters 0 to 3 hold map, X, Y and NPC id in that order. Nothing is posted when
        /// CreateEvent returns null.
        /// </summary>
        public void PushFindPath(string mapId, string PX, string PY, string npcId)
        {
            ClientEvent newevent = ClientEventManager.Instance.CreateEvent();
            if (newevent != null)
            {
                newevent.SetID(GameEventID.GEUIFindPath);
                newevent.AddParameter(mapId);
                newevent.AddParameter(PX);
                newevent.AddParameter(PY);
                newevent.AddParameter(npcId);
                ClientEventManager.Instance.PushEvent(newevent);
            }
        }
    };
}
