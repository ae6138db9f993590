using System;

/// <summary>
/// Plain (non-MonoBehaviour) singleton: the one instance is made on first access to Instance.
/// The constructor of T may be non-public.
/// </summary>
public class Singleton<T> where T : class
{
	private static T instance;

	private static readonly object sync = new object();

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				lock (sync)
				{
					if (instance == null)
					{
						instance = (T)Activator.CreateInstance(typeof(T), true);
					}
				}
			}
			return instance;
		}
	}
}
