using UnityEngine;

/// <summary>
/// Helpers to find children of a GameObject by path or name and to switch them on and off.
/// GetChild, GetChildComponent and AddChildComponent can also be called as extension methods
/// on a GameObject. Every method accepts a null object and then returns null or does nothing.
/// </summary>
public static class ObjectCommon
{
    /// <summary>
    /// Finds the child at path below obj ("a/b/c", relative to obj). When nothing is there and
    /// recursive is set, the whole subtree is searched, depth first, for an object named path
    /// (or named its last part).
    /// </summary>
    public static GameObject GetChild(this GameObject obj, string path, bool recursive = false)
    {
        if (obj == null || string.IsNullOrEmpty(path))
        {
            return null;
        }

        Transform child = obj.transform.Find(path);
        if (child == null && recursive)
        {
            child = FindByName(obj.transform, path);
            if (child == null)
            {
                int slash = path.LastIndexOf('/');
                if (slash >= 0 && slash < path.Length - 1)
                {
                    child = FindByName(obj.transform, path.Substring(slash + 1));
                }
            }
        }

        return child == null ? null : child.gameObject;
    }

    /// <summary>
    /// The component T of the child at path, found as GetChild with the recursive search.
    /// </summary>
    public static T GetChildComponent<T>(this GameObject obj, string path) where T : Component
    {
        GameObject child = GetChild(obj, path, true);
        if (child == null)
        {
            return null;
        }

        return child.GetComponent<T>();
    }

    /// <summary>
    /// The component T of the child at path; the child gets one when it has none.
    /// </summary>
    public static T AddChildComponent<T>(this GameObject obj, string path) where T : Component
    {
        GameObject child = GetChild(obj, path, true);
        if (child == null)
        {
            return null;
        }

        T comp = child.GetComponent<T>();
        if (comp == null)
        {
            comp = child.AddComponent<T>();
        }

        return comp;
    }

    /// <summary>
    /// The first direct child of obj named name; deeper objects are not looked at.
    /// </summary>
    public static GameObject GetDirectChild(GameObject obj, string name)
    {
        if (obj == null)
        {
            return null;
        }

        Transform parent = obj.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the active state of obj, only when it differs from the current one.
    /// </summary>
    public static void SetObjActive(GameObject obj, bool active)
    {
        if (obj == null)
        {
            return;
        }

        if (obj.activeSelf != active)
        {
            obj.SetActive(active);
        }
    }

    public static void SetActive(GameObject obj, bool active)
    {
        SetObjActive(obj, active);
    }

    /// <summary>
    /// Puts obj and all its descendants, active or not, on layer.
    /// </summary>
    public static void SetObjAllChildLayer(GameObject obj, int layer)
    {
        if (obj == null)
        {
            return;
        }

        Transform[] children = obj.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < children.Length; i++)
        {
            children[i].gameObject.layer = layer;
        }
        obj.layer = layer;
    }

    /// <summary>
    /// The attach point of a visual slot on a model: "HP_" and the slot name in lower case
    /// without "_SLOT", e.g. CHEST_SLOT gives "HP_chest" and RIGHT_HAND_SLOT "HP_right_hand".
    /// </summary>
    public static string FromSlotToSlotName(SLOTTYPE.EVisualSlot slot)
    {
        string name = slot.ToString();
        if (name.EndsWith("_SLOT"))
        {
            name = name.Substring(0, name.Length - "_SLOT".Length);
        }

        return "HP_" + name.ToLowerInvariant();
    }

    private static Transform FindByName(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }

            Transform found = FindByName(child, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
