/*
 * Keeps one item of type T for each value branch under the server branch CHARACTER_INFO, and keeps
 * each item current through one observer per branch. Init builds the observers in index order,
 * removing any earlier ones first, and fills each item from its branch's :VALUE leaf. Register
 * runs Init again and then stores the one change callback. When a branch changes, its observer
 * writes the new value into its item and passes the item to that callback. Get reads the leaf
 * again on every call.
 */
using System;
using System.Collections.Generic;
using Common;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// User values read from CHARACTER_INFO:{branch n}:VALUE, n from 0 to the count (the logic shared by
    /// CharacteristicsManager and BattlePropertyManager). Each value branch has an observer; a change
    /// refreshes the value and calls the registered callback with it.
    /// </summary>
    public class UserValueManager<T> where T : class
    {
        private class ValueObserver : IPropertyObserver
        {
            public T mItem;
            public int mValueLeaf;
            public int mBranch;
            public UserValueManager<T> mOwner;

            public override void Update(int node)
            {
                // The node argument is not used: the value always comes from this branch's :VALUE
                // leaf, whichever node of the branch fired.
                mOwner.mSetValue(mItem, RSingleton<DBRoot>.GetInstance().GetValue32(mValueLeaf));
                if (mOwner.mOnChanged != null)
                {
                    mOwner.mOnChanged(mItem);
                }
            }
        }

        /// <summary>
        /// Index i here is the same i used in the branch name and in mCreate. An entry whose branch
        /// was missing keeps NullBranch and NullLeaf.
        /// </summary>
        private List<ValueObserver> mObservers = new List<ValueObserver>();
        private Action<T> mOnChanged;
        private readonly string mBranchFormat;
        private readonly int mCount;
        private readonly Func<int, T> mCreate;
        private readonly Action<T, int> mSetValue;

        protected UserValueManager(string branchFormat, int count, Func<int, T> create, Action<T, int> setValue)
        {
            mBranchFormat = branchFormat;
            mCount = count;
            mCreate = create;
            mSetValue = setValue;
            Init();
        }

        /// <summary>
        /// (Re)reads the value branches; observers of an earlier call are removed first.
        /// </summary>
        public void Init()
        {
            DBRoot dbRoot = RSingleton<DBRoot>.GetInstance();
            // Only observers with a valid branch are removed, since observers left on NullBranch
            // were never added to the DB.
            for (int i = 0; i < mObservers.Count; i++)
            {
                if (DBRoot.CheckBranchNode(mObservers[i].mBranch))
                {
                    dbRoot.RemoveObserver(mObservers[i].mBranch, mObservers[i]);
                }
            }
            mObservers.Clear();
            int character = dbRoot.GetServerDBBranch("CHARACTER_INFO");
            // Every index gets an observer and an item even when its branch is missing, so Get(i)
            // always refers to the i-th branch name.
            for (int i = 0; i < mCount; i++)
            {
                ValueObserver observer = new ValueObserver();
                observer.mOwner = this;
                observer.mItem = mCreate(i);
                observer.mValueLeaf = DBRoot.NullLeaf;
                observer.mBranch = DBRoot.NullBranch;
                if (DBRoot.CheckBranchNode(character))
                {
                    // The index fills the format; for example, a format "ITEM_{0}" gives "ITEM_2"
                    // when i = 2.
                    int branch = dbRoot.GetBranch(character, string.Format(mBranchFormat, i));
                    if (DBRoot.CheckBranchNode(branch))
                    {
                        observer.mBranch = branch;
                        observer.mValueLeaf = dbRoot.GetLeaf(branch, ":VALUE");
                        mSetValue(observer.mItem, dbRoot.GetValue32(observer.mValueLeaf));
                        dbRoot.AddBranchObserver(branch, observer);
                    }
                }
                mObservers.Add(observer);
            }
        }

        protected T Get(int index)
        {
            // Outside 0..count-1 the result is null. Otherwise the item's value is read again from
            // the leaf before the item is returned.
            if (index < 0 || index >= mObservers.Count)
            {
                return null;
            }
            ValueObserver observer = mObservers[index];
            mSetValue(observer.mItem, RSingleton<DBRoot>.GetInstance().GetValue32(observer.mValueLeaf));
            return observer.mItem;
        }

        protected void Register(Action<T> callback)
        {
            // Called once the user exists, when the DB is filled: the branches are read again.
            Init();
            // The callback replaces any earlier one and is set after Init, so the values first
            // read in Init are not reported through it.
            mOnChanged = callback;
        }
    }
}
