// Stand-in for Unity's UI, events, input events, scene loading and Unity Ads (Unity does not run
// here). Written from the game's calls; the ad is a plain stand-in that is always ready and
// always watched to the end.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Behaviour
	{
		public string text;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Material material;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public int pixelDragThreshold = 10;

		private void Awake()
		{
			current = this;
		}
	}

	public class PointerEventData
	{
		public Vector2 delta;
		public bool dragging;

		public PointerEventData(EventSystem eventSystem) { }
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			// Builds the scene at once, within the call, while Unity's LoadScene finishes loading
			// on the next frame.
			Player.Load(sceneName);
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId)
		{
			// Always true in this stub, whatever the placement, unlike Unity Ads, which reports
			// whether an ad is ready.
			return true;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Console.WriteLine("ad: " + placementId);
			options.resultCallback(ShowResult.Finished);
		}
	}
}
