// Stand-in for part of NGUI (the NGUI interface kit): UIPanel, the container that clips its widgets. Keeps its clipping
// values; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public enum DebugInfo
	{
		None,
		Gizmos,
		Geometry,
	}

	public bool showInPanelTool = true;
	public bool generateNormals = false;
	public bool depthPass = false;
	public bool widgetsAreStatic = false;

	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);
	[SerializeField] float mAlpha = 1f;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>Clip rectangle: x, y = centre, z, w = width, height (panel space).</summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>True when the point (panel's world space) lies within the clip rectangle, or when nothing clips.</summary>
	public bool IsVisible(Vector3 worldPos)
	{
		if (mClipping == UIDrawCall.Clipping.None) return true;
		Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
		float hx = mClipRange.z * 0.5f, hy = mClipRange.w * 0.5f;
		return p.x >= mClipRange.x - hx && p.x <= mClipRange.x + hx && p.y >= mClipRange.y - hy && p.y <= mClipRange.y + hy;
	}

	public bool IsVisible(UIWidget w) { return w != null && w.enabled && w.gameObject.activeInHierarchy && IsVisible(w.cachedTransform.position); }

	public void Refresh() { }

	public void SetDirty() { }

	public static UIPanel Find(Transform trans, bool createIfMissing)
	{
		Transform origin = trans;
		UIPanel panel = null;
		while (panel == null && trans != null)
		{
			panel = trans.GetComponent<UIPanel>();
			if (panel != null) break;
			if (trans.parent == null) break;
			trans = trans.parent;
		}
		if (createIfMissing && panel == null && trans != origin && trans != null)
		{
			panel = trans.gameObject.AddComponent<UIPanel>();
		}
		return panel;
	}

	public static UIPanel Find(Transform trans) { return Find(trans, true); }
}
