using System;
using System.Collections.Generic;

/// <summary>
/// 对象池: keeps objects of one type for reuse. Initialize only sets the type and the limits: objects are made on
/// demand, as the scene's pools are set up before the data their objects read (the user entity reads the player
/// database, which is built when the world loads); RentObject hands out an idle one (or a new one when none is idle); GiveBackObject resets the object (when it
/// supports IPooledObjSupporter) and makes it idle again, or disposes it when the pool holds more than
/// maxNum objects. Objects are known by their hash code.
/// </summary>
public class ObjectPool : IObjectPool
{
    public event CallBackObjPool PoolShrinked;
    public event CallBackObjPool MemoryUseOut;

    protected Type mObjType = null;
    protected object[] mCreateArgs = null;
    protected int mMinNum = 10;
    protected int mMaxNum = 100;

    // hash code -> object, and which of them are idle
    protected Dictionary<int, object> mObjects = new Dictionary<int, object>();
    protected Dictionary<int, bool> mIdle = new Dictionary<int, bool>();
    protected Stack<int> mIdleStack = new Stack<int>();

    public bool Initialize(Type objType, object[] cArgs, int minNum, int maxNum)
    {
        if (objType == null)
        {
            return false;
        }

        mObjType = objType;
        mCreateArgs = cArgs;
        if (minNum > 0)
        {
            mMinNum = minNum;
        }
        if (maxNum > 0)
        {
            mMaxNum = maxNum;
        }
        if (mMaxNum < mMinNum)
        {
            mMaxNum = mMinNum;
        }
        return true;
    }

    protected virtual object CreateObject()
    {
        return Activator.CreateInstance(mObjType, mCreateArgs);
    }

    protected virtual void DestroyObject(object obj)
    {
        IDisposable disposable = obj as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
        }
    }

    protected virtual void ResetObject(object obj)
    {
        IPooledObjSupporter supporter = obj as IPooledObjSupporter;
        if (supporter != null)
        {
            supporter.Reset();
        }
    }

    public object RentObject()
    {
        while (mIdleStack.Count > 0)
        {
            int hash = mIdleStack.Pop();
            bool idle;
            if (mIdle.TryGetValue(hash, out idle) && idle)
            {
                mIdle[hash] = false;
                return mObjects[hash];
            }
        }

        if (mObjects.Count >= mMaxNum && MemoryUseOut != null)
        {
            MemoryUseOut();
        }

        object obj = CreateObject();
        if (obj == null)
        {
            return null;
        }
        int newHash = obj.GetHashCode();
        mObjects[newHash] = obj;
        mIdle[newHash] = false;
        return obj;
    }

    public void GiveBackObject(int objHashCode)
    {
        object obj;
        if (!mObjects.TryGetValue(objHashCode, out obj))
        {
            return;
        }
        if (mIdle[objHashCode])
        {
            return;
        }

        if (mObjects.Count > mMaxNum)
        {
            mObjects.Remove(objHashCode);
            mIdle.Remove(objHashCode);
            DestroyObject(obj);
            if (PoolShrinked != null)
            {
                PoolShrinked();
            }
            return;
        }

        ResetObject(obj);
        mIdle[objHashCode] = true;
        mIdleStack.Push(objHashCode);
    }

    /// <summary>
    /// True when the object is in the pool and not rented out.
    /// </summary>
    public bool CheckObjectStatus(int objHashCode)
    {
        bool idle;
        if (!mIdle.TryGetValue(objHashCode, out idle))
        {
            return false;
        }
        return idle;
    }

    public bool isIdle(int objHashCode)
    {
        return CheckObjectStatus(objHashCode);
    }

    public void Dispose()
    {
        foreach (KeyValuePair<int, object> pair in mObjects)
        {
            DestroyObject(pair.Value);
        }
        mObjects.Clear();
        mIdle.Clear();
        mIdleStack.Clear();
    }

    public int MinObjCount
    {
        get { return mMinNum; }
    }

    public int MaxObjCount
    {
        get { return mMaxNum; }
    }

    public int CurObjCount
    {
        get { return mObjects.Count; }
    }

    public int IdleObjCount
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<int, bool> pair in mIdle)
            {
                if (pair.Value)
                {
                    ++count;
                }
            }
            return count;
        }
    }
}
