using UnityEngine;

/// <summary>
/// Scene singleton: subclasses assign instance = this themselves (in Awake, or in Start when other
/// scripts read it during Start). Until then Instance looks the scene's object up.
/// </summary>
public class MonoBehaviourExSingleton<T> : MonoBehaviourEx where T : MonoBehaviourEx
{
	protected static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so after a scene change the new scene's
			// object is found.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}

	protected override void OnDestroy()
	{
		if (ReferenceEquals(instance, this))
		{
			instance = null;
		}
		base.OnDestroy();
	}
}
