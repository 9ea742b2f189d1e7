using System;
using UnityEngine;

/// <summary>
/// 组件对象池: an ObjectPool whose objects are components, each on its own child object (named
/// objName) under the given parent. Disposing a pooled component destroys its object.
/// </summary>
public class MonoBehaviourPool<T> : ObjectPool where T : MonoBehaviour
{
    protected GameObject mParent = null;
    protected string mObjName = string.Empty;

    public bool Initialize(Type objType, object[] cArgs, int minNum, int maxNum, GameObject parent, string objName)
    {
        mParent = parent;
        mObjName = objName;
        return Initialize(objType, cArgs, minNum, maxNum);
    }

    protected override object CreateObject()
    {
        GameObject go = new GameObject(string.IsNullOrEmpty(mObjName) ? mObjType.Name : mObjName);
        if (mParent != null)
        {
            go.transform.parent = mParent.transform;
        }
        return go.AddComponent(mObjType);
    }

    protected override void DestroyObject(object obj)
    {
        T comp = obj as T;
        if (comp != null)
        {
            UnityEngine.Object.Destroy(comp.gameObject);
        }
    }

    protected override void ResetObject(object obj)
    {
    }
}
