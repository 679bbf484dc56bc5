// Stand-in for Unity's UI, events and event system (Unity is not available here): Canvas, Text,
// Image, Button, Toggle, GraphicRaycaster, RectTransformUtility, UnityEvent and the pointer-down
// handler. A canvas's local units are screen pixels from the screen's centre. Taps are delivered by
// StandIn.Engine.Tap.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera;

		internal static Transform Root(Transform t)
		{
			Canvas c = t.GetComponentsInParent<Canvas>().LastOrDefault();
			return c == null ? null : c.transform;
		}
	}

	public static class RectTransformUtility
	{
		static Vector3 Centre { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); } }

		internal static Vector3 ScreenToWorld(Transform t, Vector2 screenPoint)
		{
			Transform root = Canvas.Root(t);
			Vector3 local = (Vector3)screenPoint - Centre;
			return root == null ? (Vector3)screenPoint : root.TransformPoint(local);
		}

		internal static Vector2 WorldToScreenPoint(Transform t, Vector3 world)
		{
			Transform root = t == null ? null : Canvas.Root(t);
			return root == null ? (Vector2)world : (Vector2)(root.InverseTransformPoint(world) + Centre);
		}

		/// <summary>
		/// cam is ignored here; Unity uses it to map the point for canvases that are not
		/// screen-space overlay.
		/// </summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 local = rect.InverseTransformPoint(ScreenToWorld(rect, screenPoint));
			return rect.rect.Contains(new Vector2(local.x, local.y));
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			// Always true here; Unity gives false when the point's ray misses the rectangle's
			// plane.
			worldPoint = ScreenToWorld(rect, screenPoint);
			return true;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		/// <summary>
		/// There is no RemoveListener here, unlike Unity's UnityEvent.
		/// </summary>
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToList())
				a();
		}
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToList())
				a(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public PointerEventData(object eventSystem) { }
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentsInParent<Canvas>().FirstOrDefault(); } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public Sprite overrideSprite;
	}

	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white };
		public bool IsInteractable() { return interactable && isActiveAndEnabled; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on = true;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value)
					return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class GraphicRaycaster : Behaviour { }
}
