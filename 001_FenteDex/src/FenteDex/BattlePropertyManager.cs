using System.Collections.Generic;
using Common;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// The user's battle properties, read from CHARACTER_INFO:BATTLE_PROPERTYn:VALUE (n is the
    /// BattlePropertyType). Each value branch has an observer; a change refreshes the value and
    /// calls the registered callback with it.
    /// </summary>
    public class BattlePropertyManager
    {
        private class ValueObserver : IPropertyObserver
        {
            public BattleProperty mProperty;
            public int mValueLeaf;
            public int mBranch;
            public BattlePropertyManager mOwner;

            public override void Update(int node)
            {
                mProperty.value = RSingleton<DBRoot>.GetInstance().GetValue32(mValueLeaf);
                if (mOwner.mOnChanged != null)
                {
                    mOwner.mOnChanged(mProperty);
                }
            }
        }

        private List<ValueObserver> mObservers = new List<ValueObserver>();
        private BattleProperty.DelegateUpdateChanges mOnChanged;

        public BattlePropertyManager()
        {
            Init();
        }

        /// <summary>
        /// (Re)reads the value branches; observers of an earlier call are removed first.
        /// </summary>
        public void Init()
        {
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();
            for (int i = 0; i < mObservers.Count; i++)
            {
                if (DBRoot.CheckBranchNode(mObservers[i].mBranch))
                {
                    dbRoot.RemoveObserver(mObservers[i].mBranch, mObservers[i]);
                }
            }
            mObservers.Clear();
            int character = dbRoot.GetServerDBBranch("CHARACTER_INFO");
            for (int i = 0; i < (int)BattlePropertyType.NB_BattleProperty; i++)
            {
                ValueObserver observer = new ValueObserver();
                observer.mOwner = this;
                observer.mProperty = new BattleProperty((BattlePropertyType)i);
                observer.mValueLeaf = DBRoot.NullLeaf;
                observer.mBranch = DBRoot.NullBranch;
                if (DBRoot.CheckBranchNode(character))
                {
                    int branch = dbRoot.GetBranch(character, string.Format("BATTLE_PROPERTY{0}", i));
                    if (DBRoot.CheckBranchNode(branch))
                    {
                        observer.mBranch = branch;
                        observer.mValueLeaf = dbRoot.GetLeaf(branch, ":VALUE");
                        observer.mProperty.value = dbRoot.GetValue32(observer.mValueLeaf);
                        dbRoot.AddBranchObserver(branch, observer);
                    }
                }
                mObservers.Add(observer);
            }
        }

        public BattleProperty GetUserBattleProperty(BattlePropertyType type)
        {
            int index = (int)type;
            if (index < 0 || index >= mObservers.Count)
            {
                return null;
            }
            ValueObserver observer = mObservers[index];
            observer.mProperty.value = RSingleton<DBRoot>.GetInstance().GetValue32(observer.mValueLeaf);
            return observer.mProperty;
        }

        public void RegisterCallback(BattleProperty.DelegateUpdateChanges callback)
        {
            // Called once the user exists, when the DB is filled: the branches are read again.
            Init();
            mOnChanged = callback;
        }
    }
}
