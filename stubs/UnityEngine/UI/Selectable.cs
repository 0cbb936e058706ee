// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider, InputField and ScrollRect (the Unity
// engine is not available here). No pointer input reaches them by itself: a test or the host calls
// OnPointerClick (or onClick.Invoke()), sets isOn, value or text, and the listeners run.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
	}

	public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.white };

		/// <summary>True between pointer down and up.</summary>
		public bool isPointerDown { get; private set; }
		public bool isPointerInside { get; private set; }

		public virtual bool IsInteractable() { return interactable; }
		public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; }
		public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>A click runs onClick when the button is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable())
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] private bool m_IsOn;

		/// <summary>Setting a different value raises onValueChanged.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable())
				isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		private float m_MinValue;
		private float m_MaxValue = 1f;
		private float m_Value;

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		/// <summary>Kept between minValue and maxValue; a change raises onValueChanged.</summary>
		public float value { get { return m_Value; } set { Set(value); } }

		private void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		private string m_Text = string.Empty;

		/// <summary>Setting a different text raises onValueChanged.</summary>
		public string text
		{
			get { return m_Text; }
			set { value = value ?? string.Empty; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
		}

		/// <summary>What the user does when leaving the field: raises onEndEdit with the text.</summary>
		public void DeactivateInputField() { onEndEdit.Invoke(m_Text); }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : MonoBehaviour
	{
		public bool horizontal = true;
		public bool vertical = true;
		private Vector2 m_NormalizedPosition;

		/// <summary>0 is the left/bottom end, 1 the right/top end.</summary>
		public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { m_NormalizedPosition.x = Mathf.Clamp01(value); } }
		public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { m_NormalizedPosition.y = Mathf.Clamp01(value); } }
	}
}
