using UnityEngine;

/// <summary>
/// Base of the pooled wrappers around one scene object (a particle effect, a sound). Cast hands the
/// wrapper its object, UnCast takes it back out; a derived class may swap the object while keeping
/// the wrapper (ReplaceInstanceObject), for example when a placeholder is replaced by the loaded one.
/// The pool calls Reset when the wrapper is given back.
/// </summary>
public abstract class Instance : IPooledObjSupporter
{
    private GameObject mInstanceObject;

    public GameObject InstanceObject
    {
        get { return mInstanceObject; }
    }

    public bool Empty()
    {
        return mInstanceObject == null;
    }

    public Transform GetTransform()
    {
        if (mInstanceObject == null)
        {
            return null;
        }
        return mInstanceObject.transform;
    }

    /// <summary>
    /// Takes go as the object; the previous one is destroyed when destroyOldObject is set,
    /// otherwise simply dropped.
    /// </summary>
    public virtual void Cast(GameObject go, bool destroyOldObject = true)
    {
        if (mInstanceObject != null && mInstanceObject != go && destroyOldObject)
        {
            GameObject.Destroy(mInstanceObject);
        }
        mInstanceObject = go;
    }

    public virtual GameObject UnCast()
    {
        GameObject go = mInstanceObject;
        mInstanceObject = null;
        return go;
    }

    /// <summary>
    /// Puts go in place of the current object and returns the one it replaced.
    /// </summary>
    protected GameObject ReplaceInstanceObject(GameObject go)
    {
        GameObject old = mInstanceObject;
        mInstanceObject = go;
        return old;
    }

    /// <summary>
    /// Hangs the object under parent; it keeps its place in the world.
    /// </summary>
    public void Parent(Transform parent)
    {
        if (mInstanceObject != null)
        {
            mInstanceObject.transform.parent = parent;
        }
    }

    public virtual void Reset()
    {
    }

    public virtual void Dispose()
    {
    }
}
