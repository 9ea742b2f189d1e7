/*
 * Turns quest database changes into client events. The three per-quest observers read the changed
 * node's :ID leaf, skip IDs of 0, and post the ID under their own event type: accepted, unaccepted
 * or campaign. QuestListDBObserver posts a parameterless GEUINpcFillQuest on any change. While the
 * auto test runs, it also posts GEAutoTest with code 3, which makes AutoTestManager act on the
 * first quest in list 1.
 */
using UnityEngine;
using ZenraLix;
using Common;
namespace FenteDex
{
    public class QuestListDBObserver : IPropertyObserver
    {
        public QuestListDBObserver() { }
        /// <summary>
        /// The node is ignored; any change refreshes the whole NPC quest list.
        /// </summary>
        public override void Update(int node)
        {
            UpdateData();
        }

        void UpdateData()
        {
            ClientEvent newevent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (newevent != null)
            {
                newevent.SetID(GameEventID.GEUINpcFillQuest);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(newevent);
            }


            // test automatic
            if (AutoTestManager.Instance().IsInTest == true)
            {
                newevent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (newevent != null)
                {
                    newevent.SetID(GameEventID.GEAutoTest);
                    newevent.AddParameter(3); // 3 = new quest popup
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(newevent);
                }
            }
            
        }
    }

    public class QuestDbObserver : IPropertyObserver
    {
        public QuestDbObserver() { }
        public override void Update(int node)
        {
            // The value is read as 64 bits and cast to int before both the zero check and the
            // event.
            int questID = (int)RSingleton<DBRoot>.GetInstance().GetValue64ByName(node, ":ID");
            if (questID == 0)
            {
                return;
            }
            UpdateData(questID);
        }

        /// <summary>
        /// Public, so an ID can also be posted without a database node. Nothing is sent when
        /// CreateEvent returns null.
        /// </summary>
        public void UpdateData(int questID)
        {
            ClientEvent newevent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (newevent != null)
            {
                newevent.SetID(GameEventID.GEAcceptedQuestUpdate);
                newevent.AddParameter(questID);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(newevent);
            }
        }
    }

    public class QuestUnacceptedObserver : IPropertyObserver
    {
        public QuestUnacceptedObserver() { }
        public override void Update(int node)
        {
            // Same ID read and zero check as QuestDbObserver; only the posted event type differs.
            int questID = (int)RSingleton<DBRoot>.GetInstance().GetValue64ByName(node, ":ID");
            if (questID == 0)
            {
                return;
            }
            UpdateData(questID);
        }

        public void UpdateData(int questID)
        {
            ClientEvent newevent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (newevent != null)
            {
                newevent.SetID(GameEventID.GEUnacceptedQuestUpdate);
                newevent.AddParameter(questID);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(newevent);
            }
        }
    }

    public class QuestCampaignObserver : IPropertyObserver
    {
        public QuestCampaignObserver() { }
        public override void Update(int node)
        {
            // Same ID read and zero check as QuestDbObserver; the event posted is
            // GECampaignQuestUpdate.
            int questID = (int)RSingleton<DBRoot>.GetInstance().GetValue64ByName(node, ":ID");
            if (questID == 0)
            {
                return;
            }
            UpdateData(questID);
        }

        public void UpdateData(int questID)
        {
            ClientEvent newevent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (newevent != null)
            {
                newevent.SetID(GameEventID.GECampaignQuestUpdate);
                newevent.AddParameter(questID);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(newevent);
            }
        }
    }
}
