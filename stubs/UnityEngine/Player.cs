// Stand-in for the Unity player (Unity does not run here): the scenes by name, the life cycle
// of Awake, Start, Update, coroutines and rendering, and the window's focus. The start (example/)
// registers the scenes and runs the frames, as the host program would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		/// <summary>
		/// The builders of the scenes by name: each makes the objects that its scene holds.
		/// </summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double lastFrame;

		/// <summary>
		/// Drops the current scene's objects, builds the named one and runs its Awake calls.
		/// </summary>
		internal static void Load(string name)
		{
			objects = new List<GameObject>();
			coroutines.Clear();
			Scenes[name]();
			Awake(objects.ToArray());
		}

		internal static void Awake(IEnumerable<GameObject> created)
		{
			foreach (MonoBehaviour behaviour in Behaviours(created))
			{
				Call(behaviour, "Awake");
			}
		}

		/// <summary>
		/// One frame: Start before a behaviour's first frame, Update, one step of every running
		/// coroutine, then rendering.
		/// </summary>
		public static void Frame()
		{
			double now = clock.Elapsed.TotalSeconds;
			Time.deltaTime = (float)(now - lastFrame);
			lastFrame = now;
			// Behaviours made during this frame's Start calls start and update on the next frame.
			List<MonoBehaviour> live = Behaviours(objects.ToArray());
			foreach (MonoBehaviour behaviour in live)
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in live)
			{
				Call(behaviour, "Update");
			}
			foreach (IEnumerator routine in coroutines.ToArray())
			{
				if (!routine.MoveNext())
				{
					coroutines.Remove(routine);
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours(objects.ToArray()))
			{
				Call(behaviour, "OnRenderImage", new RenderTexture(), new RenderTexture());
			}
		}

		public static void Focus(bool hasFocus)
		{
			foreach (MonoBehaviour behaviour in Behaviours(objects.ToArray()))
			{
				Call(behaviour, "OnApplicationFocus", hasFocus);
			}
		}

		private static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> gameObjects)
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject gameObject in gameObjects)
			{
				foreach (Component component in gameObject.components)
				{
					if (gameObject.activeInHierarchy && component is MonoBehaviour behaviour && behaviour.enabled)
					{
						behaviours.Add(behaviour);
					}
				}
			}
			return behaviours;
		}

		/// <summary>
		/// Unity calls these methods by name, private ones too.
		/// </summary>
		private static void Call(MonoBehaviour behaviour, string method, params object[] arguments)
		{
			MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			info?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
		}
	}
}
