// Stand-in for UICenterOnChild (NGUI): springs its scroll view so that one of this object's children
// sits in the middle of the clip region; by default the child nearest to the middle.
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	/// <summary>Given to the spring of each centring; called when it arrives.</summary>
	[NonSerialized] public SpringPanel.OnFinished onFinished;
	/// <summary>Called with the child each centring starts on.</summary>
	[NonSerialized] public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	void Start()
	{
		Recenter();
	}

	void OnEnable()
	{
		if (mScrollView != null)
		{
			mScrollView.centerOnChild = this;
			Recenter();
		}
	}

	/// <summary>Centres on the active child nearest to the middle of the clip region.</summary>
	public void Recenter()
	{
		if (!FindScrollView()) return;
		Vector3 center = PanelCenter();
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 d = t.position - center;
			float dist = d.x * d.x + d.y * d.y + d.z * d.z;
			if (dist < best)
			{
				best = dist;
				closest = t;
			}
		}
		CenterOn(closest, center);
	}

	public void CenterOn(Transform target)
	{
		if (FindScrollView()) CenterOn(target, PanelCenter());
	}

	void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target != null)
		{
			Transform pt = mScrollView.panel.transform;
			mCenteredObject = target.gameObject;
			Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(panelCenter);
			offset = new Vector3(mScrollView.canMoveHorizontally ? offset.x : 0f, mScrollView.canMoveVertically ? offset.y : 0f, 0f);
			SpringPanel.Begin(pt.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		}
		else mCenteredObject = null;
		if (onCenter != null) onCenter(mCenteredObject);
	}

	bool FindScrollView()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView == null || mScrollView.panel == null) return false;
			mScrollView.centerOnChild = this;
		}
		return true;
	}

	Vector3 PanelCenter()
	{
		Vector3[] c = mScrollView.panel.worldCorners;
		return (c[0] + c[2]) * 0.5f;
	}
}
