/*
 * Keeps one observer subscribed to the ":WELCOME_PHRASE" leaf under the server data branch
 * "TARGET:CONTEXT_MENU". Any change to that leaf pushes a GEUINpcFillQuest client event, so the
 * NPC quest menu is refilled. MenuManager is created lazily as a single instance. Load adds the
 * observer once, and Clear, which Init also calls, removes it and resets the flag so that a later
 * Load can add it again.
 */
using T3Sheets;
using UnityEngine;
using ZenraLix;

namespace FenteDex
{
    class MenuManager
    {
        /// <summary>
        /// True between Load and Clear; it stops Load from adding the same observer twice.
        /// </summary>
        private bool mIsLoad = false;
	    
        //NPC建议，NPC任务
        private NPCFunctionDBObserver mFuncObserver = new NPCFunctionDBObserver();

        private static MenuManager _Instance = null;

        public static MenuManager GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new MenuManager();
            }
            return _Instance;
        }

        public void Init()
        {
            Clear();
        }

        public void Clear()
        {
            // Looks up the same branch and leaf as Load, so the observer is removed from the node
            // it was added to.
            int target = DBRoot.GetInstance().GetServerDBBranch("TARGET:CONTEXT_MENU");            
            int wpFuncId = DBRoot.GetInstance().GetLeaf(target, ":WELCOME_PHRASE");
            DBRoot.GetInstance().RemoveObserver(wpFuncId, mFuncObserver);

            mIsLoad = false;
        }

        public void Load()
        {
            if (mIsLoad) return;

            int target = DBRoot.GetInstance().GetServerDBBranch("TARGET:CONTEXT_MENU");
            int wpFuncId = DBRoot.GetInstance().GetLeaf(target, ":WELCOME_PHRASE");
            DBRoot.GetInstance().AddLeafObserver(wpFuncId, mFuncObserver);

            mIsLoad = true;
        }
    }

    public class NPCFunctionDBObserver : ZenraLix.IPropertyObserver
    {
        /// <summary>
        /// The changed node is ignored; every update of the leaf raises the same refill event.
        /// </summary>
        public override void Update(int node) { UpdateData(); }    //拉取数据

        private void UpdateData()
        {
            ClientEvent evt = ClientEventManager.GetInstance().CreateEvent();
            if (evt != null)
            {
                evt.SetID(Common.GameEventID.GEUINpcFillQuest);
                ClientEventManager.GetInstance().PushEvent(evt);
            }
        }
    }
}
