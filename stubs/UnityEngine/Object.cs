// Stand-in for the Unity engine (Unity does not run here): the object model that the game's
// scripts call. Written from those callers; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Clones the original's GameObject with its children and components. Fields that pointed
		/// inside the original point at the clone's own objects; other references are shared.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			Component component = original as Component;
			GameObject source = component != null ? component.gameObject : original as GameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy(source, copies);
			// A prefab is kept inactive so that it does not run; its clones live in the scene.
			copy.SetActive(true);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			List<GameObject> created = new List<GameObject>();
			foreach (Object clone in copies.Values)
			{
				if (clone is GameObject gameObject)
				{
					created.Add(gameObject);
				}
				for (Type type = clone.GetType(); type != typeof(Object); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.GetValue(clone) is Object value && copies.TryGetValue(value, out Object mapped))
						{
							field.SetValue(clone, mapped);
						}
					}
				}
			}
			Player.Awake(created);
			return (T)copies[original];
		}

		private static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.SetActive(source.activeSelf);
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.position = source.transform.position;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.rotation = source.transform.rotation;
			foreach (Component component in source.components)
			{
				if (!(component is Transform))
				{
					Component clone = (Component)component.MemberwiseClone();
					copy.components.Add(clone);
					copies[component] = clone;
				}
			}
			foreach (Transform child in source.transform.children)
			{
				Copy(child.gameObject, copies).transform.SetParent(copy.transform);
			}
			return copy;
		}

		/// <summary>
		/// The game destroys components only: the component leaves its GameObject.
		/// </summary>
		public static void Destroy(Object target)
		{
			Component component = (Component)target;
			component.gameObject.components.Remove(component);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject gameObject in Player.objects)
			{
				T found = gameObject.activeInHierarchy ? gameObject.GetComponent<T>() : null;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		/// <summary>
		/// A new GameObject belongs to the loaded scene.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Player.objects.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			active = value;
		}

		/// <summary>
		/// Awake runs once the scene's builder is done, as when Unity loads a scene.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.owner = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found)
				{
					return found;
				}
			}
			return default;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in components)
			{
				if (component is T match)
				{
					found.Add(match);
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		/// <summary>
		/// Looks at this object first, then at its children depth first.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			T found = owner.GetComponent<T>();
			for (int i = 0; found == null && i < transform.children.Count; i++)
			{
				found = transform.children[i].GetComponentInChildren<T>();
			}
			return found;
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;
		public Transform parent { get; private set; }

		public Vector3 eulerAngles
		{
			set { rotation = Quaternion.Euler(value); }
		}

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			parent?.children.Add(this);
		}

		public void SetAsFirstSibling()
		{
			parent?.children.Remove(this);
			parent?.children.Insert(0, this);
		}

		public void SetAsLastSibling()
		{
			parent?.children.Remove(this);
			parent?.children.Add(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// Runs the routine up to its first yield now; Player steps it once a frame after that.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				Player.coroutines.Add(routine);
			}
		}
	}
}
