/*
 * Put on objects inside an ExUIDraggablePanel so that pressing, dragging and scrolling over them
 * scrolls the panel. The On_ handlers take the events of other objects (list items forward theirs
 * here); SetChildBoxCllider makes every collider below this object forward its events too.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/DragPanelContents")]
public class ExUIDragPanelContents : MonoBehaviour
{
    public ExUIDraggablePanel draggablePanel;

    private ExUIDraggablePanel FindPanel()
    {
        if (draggablePanel == null)
        {
            draggablePanel = NGUITools.FindInParents<ExUIDraggablePanel>(gameObject);
        }
        return draggablePanel;
    }

    public void On_Press(GameObject go, bool pressed)
    {
        if (enabled && FindPanel() != null)
        {
            draggablePanel.Press(pressed);
        }
    }

    public void On_Drag(GameObject go, Vector2 delta)
    {
        if (enabled && FindPanel() != null)
        {
            draggablePanel.Drag(delta);
        }
    }

    public void On_Scroll(GameObject go, float delta)
    {
        if (enabled && FindPanel() != null)
        {
            draggablePanel.Scroll(delta);
        }
    }

    public void SetChildBoxCllider()
    {
        BoxCollider[] colliders = gameObject.GetComponentsInChildren<BoxCollider>(true);
        for (int i = 0; i < colliders.Length; ++i)
        {
            GameObject go = colliders[i].gameObject;
            if (go == gameObject)
            {
                continue;
            }

            UIEventListener listener = UIEventListener.Get(go);
            listener.onPress -= On_Press;
            listener.onPress += On_Press;
            listener.onDrag -= On_Drag;
            listener.onDrag += On_Drag;
            listener.onScroll -= On_Scroll;
            listener.onScroll += On_Scroll;
        }
    }

    void OnPress(bool pressed)
    {
        On_Press(gameObject, pressed);
    }

    void OnDrag(Vector2 delta)
    {
        On_Drag(gameObject, delta);
    }

    void OnScroll(float delta)
    {
        On_Scroll(gameObject, delta);
    }
}
