// The engine stand-in's own API for the host's touch screen (not Unity's): a press, release or
// click on an object and typing into an input field, delivered as the EventSystem delivers a touch
// that lands on that object (handlers looked up from the object towards the root); the mouse
// button reads as pressed, then released, there for the next frame, as Input gives a touch.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static PointerEventData s_Press;

		// A touch reaches an object that is active and that no CanvasGroup above keeps from raycasts.
		public static bool CanTouch(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g == null || !g.enabled) continue;
				if (!g.blocksRaycasts) return false;
				if (g.ignoreParentGroups) break;
			}
			return true;
		}

		// Puts a finger down on the object: pointer-down handlers run. False when nothing takes it.
		public static bool Press(GameObject go)
		{
			s_Press = null;
			if (!CanTouch(go)) return false;
			Vector3 p = go.transform.position;
			Input.mousePosition = p;
			Input.KeysDown.Add(KeyCode.Mouse0);
			Input.KeysHeld.Add(KeyCode.Mouse0);
			PointerEventData data = new PointerEventData(EventSystem.current)
			{
				button = PointerEventData.InputButton.Left,
				position = new Vector2(p.x, p.y),
				pressPosition = new Vector2(p.x, p.y),
				pointerEnter = go,
				rawPointerPress = go,
				clickCount = 1,
				clickTime = Time.unscaledTime
			};
			GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
			if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
			data.pointerPress = pressed;
			s_Press = data;
			return pressed != null;
		}

		// Lifts the finger over the object: pointer-up on what was pressed, then a click when the
		// object's click handler is the one pressed. True when a click was delivered.
		public static bool Release(GameObject go)
		{
			PointerEventData data = s_Press;
			s_Press = null;
			if (Input.KeysHeld.Remove(KeyCode.Mouse0)) Input.KeysUp.Add(KeyCode.Mouse0);
			if (data == null || data.pointerPress == null) return false;
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			if (!CanTouch(go)) return false;
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
			if (clickHandler == null || clickHandler != data.pointerPress) return false;
			return ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
		}

		// A tap: press and release on the object, a frame apart (the press reads as the mouse button
		// down in that frame, the release and click as up in the next, as Unity gives a touch). True
		// when a pointer-down or click handler took it.
		public static bool Click(GameObject go)
		{
			bool pressed = Press(go);
			Frame();
			bool clicked = Release(go);
			return pressed || clicked;
		}

		// Taps the input field on (or above) the object and types the text in place of what it held:
		// onValueChanged as each character lands, then onEndEdit. False when the field does not take it.
		public static bool Type(GameObject go, string text)
		{
			InputField field = go == null ? null : go.GetComponentInParent<InputField>();
			if (field == null || !CanTouch(go) || !field.IsActive() || !field.IsInteractable() || field.readOnly) return false;
			Click(go);
			field.ActivateInputField();
			field.text = "";
			foreach (char c in text ?? "")
			{
				if (field.characterLimit > 0 && field.text.Length >= field.characterLimit) break;
				char v = field.Validate(field.text, c);
				if (v != '\0') field.text += v;
			}
			field.DeactivateInputField();
			field.onEndEdit.Invoke(field.text);
			return true;
		}
	}
}
