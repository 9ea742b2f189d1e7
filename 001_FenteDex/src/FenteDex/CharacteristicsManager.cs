using System.Collections.Generic;
using Common;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// The user's characteristics, read from CHARACTER_INFO:CHARACTERISTICSn:VALUE (n is the
    /// CharacteristicsType). Each value branch has an observer; a change refreshes the value and
    /// calls the registered callback with it.
    /// </summary>
    public class CharacteristicsManager
    {
        private class ValueObserver : IPropertyObserver
        {
            public Characteristic mCharacteristic;
            public int mValueLeaf;
            public int mBranch;
            public CharacteristicsManager mOwner;

            public override void Update(int node)
            {
                mCharacteristic.value = RSingleton<DBRoot>.GetInstance().GetValue32(mValueLeaf);
                if (mOwner.mOnChanged != null)
                {
                    mOwner.mOnChanged(mCharacteristic);
                }
            }
        }

        private List<ValueObserver> mObservers = new List<ValueObserver>();
        private Characteristic.CharacteristicChanged mOnChanged;

        public CharacteristicsManager()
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
            for (int i = 0; i < (int)CharacteristicsType.NB_Characteristic; i++)
            {
                ValueObserver observer = new ValueObserver();
                observer.mOwner = this;
                observer.mCharacteristic = new Characteristic((CharacteristicsType)i);
                observer.mValueLeaf = DBRoot.NullLeaf;
                observer.mBranch = DBRoot.NullBranch;
                if (DBRoot.CheckBranchNode(character))
                {
                    int branch = dbRoot.GetBranch(character, string.Format("CHARACTERISTICS{0}", i));
                    if (DBRoot.CheckBranchNode(branch))
                    {
                        observer.mBranch = branch;
                        observer.mValueLeaf = dbRoot.GetLeaf(branch, ":VALUE");
                        observer.mCharacteristic.value = dbRoot.GetValue32(observer.mValueLeaf);
                        dbRoot.AddBranchObserver(branch, observer);
                    }
                }
                mObservers.Add(observer);
            }
        }

        public Characteristic GetCharacteristic(CharacteristicsType type)
        {
            int index = (int)type;
            if (index < 0 || index >= mObservers.Count)
            {
                return null;
            }
            ValueObserver observer = mObservers[index];
            observer.mCharacteristic.value = RSingleton<DBRoot>.GetInstance().GetValue32(observer.mValueLeaf);
            return observer.mCharacteristic;
        }

        public void RegisterCallback(Characteristic.CharacteristicChanged callback)
        {
            // Called once the user exists, when the DB is filled: the branches are read again.
            Init();
            mOnChanged = callback;
        }
    }
}
