/*
 * Base for touch-driven controllers. Each Update reads up to two touches, maps their phases onto
 * the abstract pressed, pressing and released callbacks, and calls OnInputUpdate only when no
 * finger is down.
 */
using UnityEngine;

namespace ObvaTro
{
	public abstract class MonoInputController : MonoBehaviour
	{
		[SerializeField] protected Vector2	m_minInputArea = Vector2.zero;
		[SerializeField] protected Vector2	m_maxInputArea;

		protected void UpdateInput()
		{
			if (Input.touchCount > 0)
			{
				int iCount = Mathf.Min(Input.touchCount, 2);
				TouchPhase beforeTouchPhase = Input.touches[0].phase;
				for (int i = 0; i < iCount; i++)
				{
					Touch touch = Input.touches[i];
					switch (touch.phase)
					{
						case TouchPhase.Began:
						// Began counts as a press only when it matches the previous touch's phase
						// in this frame. The first touch is compared with itself, so a lone new
						// touch presses. A second finger that starts beside a moving one reports
						// pressing, and a second finger's Ended beside a moving one reports
						// nothing.
						if (touch.phase == beforeTouchPhase)
							OnInputPressed(touch.position);
						else
							OnInputPressing(touch.position);
						break;
						case TouchPhase.Ended:
						if (touch.phase == beforeTouchPhase)
							OnInputReleased(touch.position);
						break;
						default:
						OnInputPressing(touch.position);
						break;
					}

					beforeTouchPhase = touch.phase;
				}

			}

			if (Input.touchCount == 0)
			{
				OnInputUpdate();
			}
		}

		protected abstract void OnInputPressed(Vector2 pos);
		protected abstract void OnInputPressing(Vector2 pos);
		protected abstract void OnInputReleased(Vector2 pos);

		protected abstract void OnInputUpdate();

		protected virtual void OnMultiTouch(float deltaMagnitude)
		{
		}

		protected virtual bool IsInInputArea(Vector2 pos)
		{
			// The bounds are inclusive on both axes. With both areas left at zero, only the point
			// (0,0) passes.
			return m_minInputArea.x <= pos.x && pos.x <= m_maxInputArea.x && m_minInputArea.y <= pos.y && pos.y <= m_maxInputArea.y;
		}

		protected virtual void Update()
		{
			UpdateInput();
		}
	}
}
