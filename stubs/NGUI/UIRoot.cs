// Stand-in for part of NGUI (the NGUI interface kit): UIRoot, the top of a UI hierarchy. The transform scale is
// 2 / activeHeight as NGUI does. This project's copy also publishes statics: mScale (UI units per screen pixel),
// mScreenHeight (screen height in pixels) and mWorldToViewScale (screen pixels per world unit).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>UI units per screen pixel (activeHeight / Screen.height).</summary>
	public static float mScale = 1f;

	/// <summary>Screen height in pixels.</summary>
	public static float mScreenHeight = Screen.height;

	/// <summary>Screen pixels per world unit (Screen.height / 2 for a root scaled to 2 / activeHeight).</summary>
	public static float mWorldToViewScale = Mathf.Max(2, Screen.height) * 0.5f;

	public bool automatic = true;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	Transform mTrans;

	public int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			if (automatic) return height;
			return manualHeight;
		}
	}

	public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(Screen.height); } }

	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (automatic) return 1f;
		return (float)manualHeight / height;
	}

	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return (root != null) ? root.pixelSizeAdjustment : 1f;
	}

	protected virtual void Awake()
	{
		mTrans = transform;
		list.Add(this);
		UpdateScale();
	}

	protected virtual void OnDestroy() { list.Remove(this); }

	protected virtual void Start() { UpdateScale(); }

	protected virtual void Update() { UpdateScale(); }

	void UpdateScale()
	{
		if (mTrans == null) mTrans = transform;
		int height = activeHeight;
		if (height > 0)
		{
			float size = 2f / height;
			Vector3 ls = mTrans.localScale;
			if (!(Mathf.Abs(ls.x - size) <= float.Epsilon) || !(Mathf.Abs(ls.y - size) <= float.Epsilon) || !(Mathf.Abs(ls.z - size) <= float.Epsilon))
			{
				mTrans.localScale = new Vector3(size, size, size);
			}
		}
		mScreenHeight = Screen.height;
		mScale = pixelSizeAdjustment;
		mWorldToViewScale = Mathf.Max(2, Screen.height) * 0.5f;
	}
}
