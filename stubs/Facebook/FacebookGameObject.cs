// Stand-in for Facebook.Unity.FacebookGameObject (Facebook SDK): the hidden object that delivers SDK callbacks
// on a later frame, as the real SDK's native answers arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public class FacebookGameObject : MonoBehaviour
	{
		private static FacebookGameObject instance;
		private static readonly Queue<Action> pending = new Queue<Action>();

		internal static void Post(Action callback)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("UnityFacebookSDKPlugin");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<FacebookGameObject>();
			}
			pending.Enqueue(callback);
		}

		private void Update()
		{
			int count = pending.Count;
			for (int i = 0; i < count; i++)
				pending.Dequeue()();
		}
	}
}
