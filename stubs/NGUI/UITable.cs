// Stand-in for part of NGUI (the NGUI interface kit): UITable, lays its active children out in columns, each cell as
// large as the widgets it holds plus padding.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;

	bool mStarted = false;
	List<Transform> mChildren = new List<Transform>();

	public List<Transform> children
	{
		get
		{
			mChildren.Clear();
			Transform myTrans = transform;
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform child = myTrans.GetChild(i);
				if (child != null && child.gameObject != null && (!hideInactive || child.gameObject.activeSelf)) mChildren.Add(child);
			}
			if (sorted) mChildren.Sort(UIGrid.SortByName);
			return mChildren;
		}
	}

	protected virtual void Start()
	{
		mStarted = true;
		Reposition();
	}

	protected virtual void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children row by row (columns to a row, 0 = one row), top-left first.</summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = children;
		int cols = columns > 0 ? columns : list.Count;
		if (cols < 1) cols = 1;
		int rows = (list.Count + cols - 1) / cols;
		Bounds[,] bounds = new Bounds[rows, cols];
		Bounds[] boundsRows = new Bounds[cols];
		Bounds[] boundsCols = new Bounds[rows];

		for (int i = 0; i < list.Count; ++i)
		{
			int x = i % cols, y = i / cols;
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
			Vector3 scale = list[i].localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[y, x] = b;
			boundsRows[x].Encapsulate(b);
			boundsCols[y].Encapsulate(b);
		}

		float xOffset = 0f, yOffset = 0f;
		for (int i = 0; i < list.Count; ++i)
		{
			int x = i % cols, y = i / cols;
			if (x == 0 && i > 0)
			{
				Bounds prevRow = boundsCols[y - 1];
				yOffset += prevRow.size.y + padding.y * 2f;
				xOffset = 0f;
			}
			Transform t = list[i];
			Bounds b = bounds[y, x];
			Vector3 pos = t.localPosition;
			pos.x = xOffset + b.extents.x - b.center.x + padding.x;
			pos.y = (direction == Direction.Down) ? -(yOffset + b.extents.y + b.center.y) - padding.y : yOffset + b.extents.y - b.center.y + padding.y;
			t.localPosition = pos;
			xOffset += boundsRows[x].size.x + padding.x * 2f;
		}

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
		if (onReposition != null) onReposition();
	}
}
