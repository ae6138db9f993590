// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of scripts; coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>Runs the routine up to its first yield now, then resumes it on later frames.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine is null || m_GameObject is null || !m_GameObject.live || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Runtime.StartCoroutine(this, routine, false);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine is not null)
				Runtime.Finish(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutine found = coroutines.Find(c => c.routine == routine);
			if (found is not null)
				Runtime.Finish(found);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.isInvoke)
					Runtime.Finish(c);
			}
		}

		/// <summary>Calls the named method (any access, no parameters) after time seconds.</summary>
		public void Invoke(string methodName, float time)
		{
			MethodInfo method = Runtime.FindMethod(GetType(), methodName, m => m.GetParameters().Length == 0);
			if (method is null)
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
			else
				Runtime.StartCoroutine(this, InvokeAfter(method, time), true);
		}

		IEnumerator InvokeAfter(MethodInfo method, float time)
		{
			yield return time > 0f ? new WaitForSeconds(time) : null;
			Runtime.Call(this, method);
		}
	}
}
