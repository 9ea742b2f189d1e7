/*
 * Tracks the one quest step the automatic runner is on and reports whether a requested step is
 * new. AutoQuestManager owns a QuestAction, compares each request with it field by field, and
 * overwrites it only on change.
 */
using Common;
using UnityEngine;

namespace FenteDex
{
    public class AutoQuestManager : Singleton<AutoQuestManager>
    {
        public QuestAction mCurQuestAction;

        public AutoQuestManager()
        {
            mCurQuestAction = new QuestAction();
        }

        ~AutoQuestManager()
        {
        }

        public void ClearQuestAction()
        {
            mCurQuestAction.Clear();
        }

        /// <summary>
        /// Returns false without touching state when quest, type and alias all match. For example,
        /// requesting (5, 2, 7) twice gives true, then false.
        /// </summary>
        public bool SetCurQuestAction(int questId, int type, uint alias)
        {
            if (mCurQuestAction.Equal(questId, type, alias))
            {
                return false;
            }

            mCurQuestAction.mQuestId = questId;
            mCurQuestAction.mType = (TMoveToWorkType)type;
            mCurQuestAction.mAlias = alias;
            return true;
        }

        public bool SetCurQuestAction(QuestAction action)
        {
            if (mCurQuestAction.Equal(action))
            {
                return false;
            }

            // Stores the caller's object by reference, so later edits to action alter the current
            // step.
            mCurQuestAction = action;
            return true;
        }
    }

    public class QuestAction
    {
        public int mQuestId;
        public TMoveToWorkType mType;
        public uint mAlias;

        public QuestAction()
        {
            Clear();
        }

        ~QuestAction()
        {
        }

        public void Clear()
        {
            // Quest -1, Undefine and alias 0 mean no step, so requesting exactly these returns
            // false.
            mQuestId = -1;
            mType = TMoveToWorkType.Undefine;
            mAlias = 0;
        }

        public bool Equal(QuestAction action)
        {
            if (action.mQuestId == mQuestId && action.mType == mType && action.mAlias == mAlias)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Equal(int questId, int type, uint alias)
        {
            // Compares type as the enum's int value.
            if (questId == mQuestId && type == (int)mType && alias == mAlias)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
