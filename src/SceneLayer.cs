using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a camera object as a scene layer: its cameras take part in input ray casts. Placed on the
/// game camera and on the UI camera; the UI one is recognised by the flag or by Unity's UI layer.
/// </summary>
public class SceneLayer : MonoBehaviour
{
	/// <summary>
	/// Unity's built-in "UI" layer.
	/// </summary>
	public const int UILayerIndex = 5;

	public bool isUILayer = false;

	/// <summary>
	/// Filled from the object and its children when left empty.
	/// </summary>
	public List<Camera> cameras = new List<Camera>();

	public bool IsUI
	{
		get { return isUILayer || gameObject.layer == UILayerIndex; }
	}

	/// <summary>
	/// The first live camera of the layer.
	/// </summary>
	public Camera mainCamera
	{
		get
		{
			for (int i = 0; i < cameras.Count; i++)
			{
				if (cameras[i] != null)
				{
					return cameras[i];
				}
			}
			return null;
		}
	}

	private void Awake()
	{
		if (cameras == null)
		{
			cameras = new List<Camera>();
		}
		cameras.RemoveAll(camera => camera == null);
		if (cameras.Count == 0)
		{
			cameras.AddRange(GetComponentsInChildren<Camera>(true));
		}
		SceneLayersManager.Register(this);
	}

	private void OnEnable()
	{
		SceneLayersManager.Register(this);
	}

	private void OnDestroy()
	{
		SceneLayersManager.Unregister(this);
	}
}
