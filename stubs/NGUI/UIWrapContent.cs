// Stand-in for UIWrapContent (NGUI): recycles a few rows of a scroll view for a long list. Rows that
// leave the clip region on one side jump to the other, and onInitializeItem(row, childIndex, realIndex)
// fills a row for its new place; realIndex is its position divided by itemSize (0, -1, -2… downwards).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	/// <summary>Range of realIndex a row may take; equal values mean no limit.</summary>
	public int minIndex;
	public int maxIndex;
	public bool hideInactive;
	[NonSerialized] public OnInitializeItem onInitializeItem;

	UIPanel mPanel;
	UIScrollView mScroll;
	bool mHorizontal;
	readonly List<Transform> mChildren = new List<Transform>();

	void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		if (mPanel != null) mPanel.onClipMove = OnMove;
	}

	void OnMove(UIPanel panel)
	{
		WrapContent();
	}

	/// <summary>Takes the rows in order along the scroll direction, stacks them from the origin and
	/// fills each one.</summary>
	public void SortBasedOnScrollMovement()
	{
		if (!CacheScrollView()) return;
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeInHierarchy) mChildren.Add(t);
		}
		if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	public void WrapContent()
	{
		WrapContent(false);
	}

	/// <summary>Moves the rows that are more than half the block away from the clip region's middle
	/// to the other end (within minIndex..maxIndex) and fills them; updateAll fills every row.</summary>
	public void WrapContent(bool updateAll)
	{
		if (!CacheScrollView()) return;
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector3[] corners = mPanel.worldCorners;
		Vector3 lo = transform.InverseTransformPoint(corners[0]), hi = transform.InverseTransformPoint(corners[2]);
		float center = mHorizontal ? (lo.x + hi.x) * 0.5f : (lo.y + hi.y) * 0.5f;
		for (int i = 0; i < mChildren.Count; i++)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float along = mHorizontal ? pos.x : pos.y;
			float distance = along - center;
			float shift = distance < -extents ? extents * 2f : distance > extents ? -extents * 2f : 0f;
			if (shift != 0f)
			{
				int realIndex = Mathf.RoundToInt((along + shift) / itemSize);
				if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
				{
					t.localPosition = mHorizontal ? new Vector3(pos.x + shift, pos.y, pos.z) : new Vector3(pos.x, pos.y + shift, pos.z);
					UpdateItem(t, i);
					continue;
				}
			}
			if (updateAll) UpdateItem(t, i);
		}
	}

	void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem == null) return;
		int realIndex = Mathf.RoundToInt((mHorizontal ? item.localPosition.x : item.localPosition.y) / itemSize);
		onInitializeItem(item.gameObject, index, realIndex);
	}

	bool CacheScrollView()
	{
		if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (mPanel == null) return false;
		if (mScroll == null) mScroll = mPanel.GetComponent<UIScrollView>();
		if (mScroll == null) return false;
		mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
		return true;
	}
}
