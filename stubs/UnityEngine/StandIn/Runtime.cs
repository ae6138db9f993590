// Stand-in for the Unity engine's player internals: the registry of live objects, lifecycle messages found by
// reflection, coroutine scheduling, deferred destroys and scene loads. Driven by Player (public API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	internal static class Runtime
	{
		internal static readonly List<GameObject> liveObjects = new List<GameObject>();
		internal static readonly List<Behaviour> liveBehaviours = new List<Behaviour>();
		static readonly List<GameObject> pendingLive = new List<GameObject>();
		static readonly List<Behaviour> startQueue = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly List<(int index, LoadSceneMode mode, AsyncOperation operation)> loadQueue =
			new List<(int, LoadSceneMode, AsyncOperation)>();
		internal static Scene activeScene = new Scene(string.Empty, -1);
		internal static int assetDepth, suspendDepth;
		internal static bool inFrame;
		/// <summary>Frames begun; coroutine phases run (so a coroutine never resumes in the phase it yielded in).</summary>
		static long frameSeq, phase;

		// ---- creation and going live ----

		internal static void OnCreated(GameObject go)
		{
			if (assetDepth > 0)
				go.asset = true;
			else if (suspendDepth > 0)
				pendingLive.Add(go);
			else
			{
				go.live = true;
				liveObjects.Add(go);
			}
		}

		/// <summary>Objects created inside go live together at the end (Awake/OnEnable in creation order).</summary>
		internal static IDisposable Suspend()
		{
			suspendDepth++;
			return new Scope(EndSuspend);
		}

		static void EndSuspend()
		{
			if (--suspendDepth > 0)
				return;
			GameObject[] created = pendingLive.ToArray();
			pendingLive.Clear();
			foreach (GameObject go in created)
			{
				if (go.destroyed)
					continue;
				go.live = true;
				liveObjects.Add(go);
				foreach (Component c in go.components)
				{
					if (c is Behaviour b)
						liveBehaviours.Add(b);
				}
			}
			foreach (GameObject go in created)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is Behaviour b)
						Refresh(b);
				}
			}
		}

		internal sealed class Scope : IDisposable
		{
			Action end;

			internal Scope(Action end)
			{
				this.end = end;
			}

			public void Dispose()
			{
				end?.Invoke();
				end = null;
			}
		}

		// ---- lifecycle messages ----

		sealed class Messages
		{
			internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;
		}

		static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>Instance methods of that name, any access, most-derived declaration first.</summary>
		static MethodInfo[] Methods(Type type, string name)
		{
			if (!methodCache.TryGetValue((type, name), out MethodInfo[] found))
			{
				var list = new List<MethodInfo>();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (Type t = type; t is not null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(flags))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
							list.Add(m);
					}
				}
				methodCache[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, Predicate<MethodInfo> accept)
		{
			return Array.Find(Methods(type, name), accept);
		}

		static Messages MessagesOf(Type type)
		{
			if (!messageCache.TryGetValue(type, out Messages m))
			{
				Predicate<MethodInfo> none = x => x.GetParameters().Length == 0;
				messageCache[type] = m = new Messages
				{
					Awake = FindMethod(type, "Awake", none),
					OnEnable = FindMethod(type, "OnEnable", none),
					Start = FindMethod(type, "Start", none),
					Update = FindMethod(type, "Update", none),
					LateUpdate = FindMethod(type, "LateUpdate", none),
					OnDisable = FindMethod(type, "OnDisable", none),
					OnDestroy = FindMethod(type, "OnDestroy", none),
					OnApplicationPause = FindMethod(type, "OnApplicationPause",
						x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(bool)),
					OnApplicationQuit = FindMethod(type, "OnApplicationQuit", none)
				};
			}
			return m;
		}

		/// <summary>Calls game code; an exception is logged (as Unity does) and null returned.</summary>
		internal static object Call(object target, MethodInfo method, params object[] args)
		{
			if (method is null)
				return null;
			try
			{
				return method.Invoke(target, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		/// <summary>Brings a behaviour's state in line with its object: Awake once active, then OnEnable/OnDisable.</summary>
		internal static void Refresh(Behaviour b)
		{
			GameObject go = b.m_GameObject;
			if (b.destroyed || go is null || !go.live)
				return;
			if (!b.awoken)
			{
				if (!go.activeInHierarchy)
					return;
				b.awoken = true;
				Call(b, MessagesOf(b.GetType()).Awake);
				if (b.destroyed || !go.live)
					return;
			}
			bool on = b.enabled && go.activeInHierarchy;
			if (on == b.isOn)
				return;
			b.isOn = on;
			if (on)
			{
				Call(b, MessagesOf(b.GetType()).OnEnable);
				if (!b.started && !b.startQueued)
				{
					b.startQueued = true;
					startQueue.Add(b);
				}
			}
			else
				Call(b, MessagesOf(b.GetType()).OnDisable);
		}

		/// <summary>After an object's activeInHierarchy changed: refresh it and its descendants; stop coroutines of inactive ones.</summary>
		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour b)
					Refresh(b);
				if (c is MonoBehaviour mb && !go.activeInHierarchy)
					StopCoroutines(mb, false);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				RefreshTree(child.m_GameObject);
		}

		static void Broadcast(Func<Messages, MethodInfo> message, params object[] args)
		{
			foreach (Behaviour b in liveBehaviours.ToArray())
			{
				if (!b.destroyed && b.awoken)
					Call(b, message(MessagesOf(b.GetType())), args);
			}
		}

		internal static void SendPause(bool paused)
		{
			Broadcast(m => m.OnApplicationPause, paused);
		}

		internal static void SendQuit()
		{
			Broadcast(m => m.OnApplicationQuit);
		}

		/// <summary>GameObject.SendMessage: calls the method on each MonoBehaviour of an active object; false when none has it.</summary>
		internal static bool SendMessage(GameObject go, string methodName, object value)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is not MonoBehaviour mb || mb.destroyed)
					continue;
				MethodInfo[] methods = Methods(c.GetType(), methodName);
				MethodInfo withValue = Array.Find(methods, m => m.GetParameters().Length == 1
					&& (value is null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
				MethodInfo without = Array.Find(methods, m => m.GetParameters().Length == 0);
				MethodInfo chosen = value is null ? without ?? withValue : withValue ?? without;
				if (chosen is null)
					continue;
				received = true;
				Call(mb, chosen, chosen.GetParameters().Length == 1 ? new[] { value } : Array.Empty<object>());
			}
			return received;
		}

		// ---- frame phases ----

		internal static void BeginFrame()
		{
			frameSeq++;
			Time.BeginFrame();
		}

		internal static void RunStarts()
		{
			for (int pass = 0; pass < 100 && startQueue.Count > 0; pass++)
			{
				Behaviour[] batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (Behaviour b in batch)
				{
					b.startQueued = false;
					if (b.destroyed || b.started || !b.isOn)
						continue;
					b.started = true;
					if (Call(b, MessagesOf(b.GetType()).Start) is IEnumerator routine && b is MonoBehaviour mb && mb.isActiveAndEnabled)
						StartCoroutine(mb, routine, false);
				}
			}
		}

		/// <summary>Update (late: LateUpdate) on every started, enabled behaviour of an active object.</summary>
		internal static void RunUpdates(bool late)
		{
			foreach (Behaviour b in liveBehaviours.ToArray())
			{
				if (!b.destroyed && b.isOn && b.started)
				{
					Messages m = MessagesOf(b.GetType());
					Call(b, late ? m.LateUpdate : m.Update);
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, bool isInvoke)
		{
			var co = new Coroutine(owner, routine) { isInvoke = isInvoke };
			coroutines.Add(co);
			owner.coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (co.done)
				return;
			if (!more)
			{
				Finish(co);
				return;
			}
			object y = co.routine.Current;
			co.yieldFrame = frameSeq;
			co.yieldPhase = phase;
			co.until = null;
			co.wait = Coroutine.WaitKind.Until;
			switch (y)
			{
				case WaitForSeconds w:
					co.wait = Coroutine.WaitKind.Seconds;
					co.resumeAt = Time.time + w.seconds;
					break;
				case WaitForEndOfFrame:
					co.wait = Coroutine.WaitKind.EndOfFrame;
					break;
				case Coroutine other:
					co.until = () => other.done;
					break;
				case AsyncOperation operation:
					co.until = () => operation.isDone;
					break;
				case IEnumerator nested:
					Coroutine child = StartCoroutine(co.owner, nested, co.isInvoke);
					co.until = () => child.done;
					break;
				default:
					// Anything with a public bool isDone (WWW) is waited for; other values (null) wait a frame.
					PropertyInfo isDone = y?.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
					if (isDone is not null && isDone.PropertyType == typeof(bool))
						co.until = () => (bool)isDone.GetValue(y);
					else
						co.wait = Coroutine.WaitKind.NextFrame;
					break;
			}
		}

		internal static void Finish(Coroutine co)
		{
			co.done = true;
			co.owner.coroutines.Remove(co);
		}

		/// <summary>Stops the behaviour's coroutines; Invoke timers too when withInvokes.</summary>
		internal static void StopCoroutines(MonoBehaviour mb, bool withInvokes)
		{
			foreach (Coroutine c in mb.coroutines.ToArray())
			{
				if (withInvokes || !c.isInvoke)
					Finish(c);
			}
		}

		/// <summary>Resumes the coroutines whose wait is over: after Update, or at the end of the frame.</summary>
		internal static void RunCoroutines(bool endOfFrame)
		{
			long current = ++phase;
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.yieldPhase >= current)
					continue;
				if (co.owner.destroyed || !co.owner.m_GameObject.live)
				{
					Finish(co);
					continue;
				}
				bool ready;
				try
				{
					ready = endOfFrame ? co.wait == Coroutine.WaitKind.EndOfFrame : co.wait switch
					{
						Coroutine.WaitKind.NextFrame => co.yieldFrame < frameSeq,
						Coroutine.WaitKind.Seconds => co.yieldFrame < frameSeq && Time.time >= co.resumeAt,
						Coroutine.WaitKind.Until => co.until(),
						_ => false
					};
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					continue;
				}
				if (ready)
					Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add((obj, Time.Now + Math.Max(delay, 0f)));
		}

		internal static void RunDestroys()
		{
			double now = Time.Now;
			var due = destroyQueue.FindAll(d => d.at <= now);
			destroyQueue.RemoveAll(d => d.at <= now);
			foreach ((Object obj, double _) in due)
			{
				if (!obj.destroyed)
					DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj, bool allowDestroyingAssets = false)
		{
			GameObject owner = obj as GameObject ?? (obj as Component)?.m_GameObject;
			if (owner is not null && owner.asset && !allowDestroyingAssets)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the GameObject instead.");
					break;
				case Component c:
					DestroyComponent(c);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		/// <summary>OnDisable to the enabled behaviours of the tree, OnDestroy to the awoken ones, then removal.</summary>
		static void DestroyGameObject(GameObject go)
		{
			var tree = new List<GameObject>(go.SelfAndDescendants(true));
			if (go.live)
			{
				go.dying = true;
				RefreshTree(go);
				foreach (GameObject x in tree)
				{
					foreach (Component c in x.components.ToArray())
					{
						if (c is Behaviour b && b.awoken && !b.destroyed)
							Call(b, MessagesOf(b.GetType()).OnDestroy);
					}
				}
			}
			foreach (GameObject x in tree)
			{
				x.destroyed = true;
				x.live = false;
				foreach (Component c in x.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour mb)
						StopCoroutines(mb, true);
				}
			}
			go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
			liveObjects.RemoveAll(x => x.destroyed);
			liveBehaviours.RemoveAll(b => b.destroyed);
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b && c.m_GameObject.live)
			{
				if (b.isOn)
				{
					b.isOn = false;
					Call(b, MessagesOf(b.GetType()).OnDisable);
				}
				if (b.awoken)
					Call(b, MessagesOf(b.GetType()).OnDestroy);
			}
			c.destroyed = true;
			c.m_GameObject.components.Remove(c);
			if (c is MonoBehaviour mb)
				StopCoroutines(mb, true);
			liveBehaviours.RemoveAll(x => x.destroyed);
		}

		// ---- scenes ----

		internal static void RegisterScene(string name, Action build)
		{
			// Registering a name again drops the earlier entry and appends the new one, so every
			// scene listed after it moves down one index; in Unity, scene indices come from the
			// build settings instead.
			scenes.RemoveAll(s => s.name == name);
			scenes.Add((name, build));
		}

		internal static int SceneIndex(string name)
		{
			int index = scenes.FindIndex(s => s.name == name);
			if (index < 0)
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered (Player.RegisterScene).");
			return index;
		}

		internal static void RequestLoad(int index, LoadSceneMode mode, AsyncOperation operation, bool now)
		{
			if (now)
				Load(index, mode, operation);
			else
				loadQueue.Add((index, mode, operation));
		}

		internal static void RunLoads()
		{
			var loads = loadQueue.ToArray();
			loadQueue.Clear();
			foreach (var (index, mode, operation) in loads)
				Load(index, mode, operation);
		}

		static void Load(int index, LoadSceneMode mode, AsyncOperation operation)
		{
			var scene = new Scene(scenes[index].name, index);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in liveObjects.ToArray())
				{
					if (!go.destroyed && go.m_Transform.m_Parent is null && !go.keepOnLoad)
						DestroyNow(go);
				}
				activeScene = scene;
			}
			using (Suspend())
			{
				try
				{
					// The scene's contents come from running its registered build action inside
					// Suspend, so everything the action creates goes live together once it
					// returns; Unity instead loads the objects saved in the scene.
					scenes[index].build();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			operation?.Complete();
			try
			{
				SceneManager.RaiseSceneLoaded(scene, mode);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- reset ----

		internal static void Reset()
		{
			for (int i = 0; i < 10 && liveObjects.Count > 0; i++)
			{
				foreach (GameObject go in liveObjects.ToArray())
				{
					if (!go.destroyed && go.m_Transform.m_Parent is null)
						DestroyNow(go, true);
				}
			}
			liveObjects.Clear();
			liveBehaviours.Clear();
			pendingLive.Clear();
			startQueue.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			loadQueue.Clear();
			scenes.Clear();
			activeScene = new Scene(string.Empty, -1);
			suspendDepth = 0;
		}
	}
}
