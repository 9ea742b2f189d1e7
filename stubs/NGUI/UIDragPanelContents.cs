// Stand-in for part of NGUI (the NGUI interface kit): UIDragPanelContents, forwards press, drag and scroll on its object
// to a UIDraggablePanel (given or found above).
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	protected virtual void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed) { if (enabled && gameObject.activeInHierarchy && draggablePanel != null) draggablePanel.Press(pressed); }

	void OnDrag(Vector2 delta) { if (enabled && gameObject.activeInHierarchy && draggablePanel != null) draggablePanel.Drag(delta); }

	void OnScroll(float delta) { if (enabled && gameObject.activeInHierarchy && draggablePanel != null) draggablePanel.Scroll(delta); }
}
