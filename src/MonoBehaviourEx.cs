/*
 * Base behaviour that exposes common components of its GameObject through extension lookups and
 * keeps one cached InputSink reference. Awake stores whatever sink the object already has,
 * InputSinkSafe adds one on first need, and OnDestroy clears the cache. Subclasses that override
 * Awake or OnDestroy should call the base versions to keep this working.
 */
using UnityEngine;

public class MonoBehaviourEx : MonoBehaviour
{
	protected InputSink cachedSink;

	public virtual InputSink InputSink
	{
		get
		{
			if (cachedSink != null)
			{
				return cachedSink;
			}
			// Without a cached sink each read repeats the lookup, so a sink added later is still
			// found.
			return gameObject.InputSink();
		}
	}

	public virtual InputSink InputSinkSafe
	{
		get
		{
			if (cachedSink == null)
			{
				cachedSink = gameObject.AddInputSinkIfNeeded();
			}
			return cachedSink;
		}
	}

	public virtual tk2dBaseSprite Sprite
	{
		get
		{
			return gameObject.Sprite();
		}
	}

	public virtual tk2dTextMesh Text
	{
		get
		{
			return gameObject.Text();
		}
	}

	public virtual ViewController ViewController
	{
		get
		{
			return gameObject.ViewController();
		}
	}

	public virtual UIRoot UIRoot
	{
		get
		{
			return gameObject.UIRoot();
		}
	}

	public virtual UIPanel UIPanel
	{
		get
		{
			return gameObject.UIPanel();
		}
	}

	public virtual UIWidget UIWidget
	{
		get
		{
			return gameObject.UIWidget();
		}
	}

	public virtual UISprite UISprite
	{
		get
		{
			return gameObject.UISprite();
		}
	}

	public virtual UILabel UILabel
	{
		get
		{
			return gameObject.UILabel();
		}
	}

	public virtual SceneLayer SceneLayer
	{
		get
		{
			return gameObject.SceneLayer();
		}
	}

	protected virtual void Awake()
	{
		cachedSink = InputSink;
	}

	public virtual void ConnectInputSink()
	{}

	public virtual void DisconnectInputSink()
	{}

	public T GetComponentFromChild<T>(string childName)
		where T : Component
	{
		var child = transform.Find(childName);
		if (child != null)
		{
			return child.GetComponent<T>();
		}
		return null;
	}

	protected virtual void OnDestroy()
	{
		cachedSink = null;
	}
}
