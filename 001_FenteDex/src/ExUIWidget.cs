/*
 * Base of the NGUI extension widgets (buttons, checkboxes, frames, lists, rich labels). When the
 * object is destroyed it calls OnExWidgetDestroy, which each widget overrides to drop its
 * references before calling the base. activeObj switches a child object on or off only when its
 * state differs.
 */
using UnityEngine;

public abstract class ExUIWidget : MonoBehaviour
{
    protected virtual void OnExWidgetDestroy()
    {
    }

    protected void activeObj(GameObject obj, bool active)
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

    void OnDestroy()
    {
        OnExWidgetDestroy();
    }
}
