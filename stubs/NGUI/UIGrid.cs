// Stand-in for part of NGUI (the NGUI interface kit): UIGrid, lays its active children out in cells of cellWidth x
// cellHeight, maxPerLine to a row (or column), optionally sorted by name.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	protected virtual void Start()
	{
		mStarted = true;
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children: x grows right, y grows down, a new line after maxPerLine (0 = one line).</summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorted) list.Sort(SortByName);

		int x = 0, y = 0;
		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
	}
}
