/*
 * Turns a held button into repeated steps that come faster the longer it is held, and fires a
 * separate fast action when enough steps happen within a short time. PointerDown stores a due time
 * and runs one step at once. Update then runs a step whenever the due time has passed, and each
 * step asks the keep-pressing callback whether to continue. Every accepted step records its time,
 * and UpdateFastPressing fires the fast action once enough recorded times fit inside the duration.
 * Pointer up or exit clears the due time and the step count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ObvaTro
{
    [System.Serializable]
    public struct PressingAction
    {
        [System.Serializable]
		public struct IntervalUnit
        {
            [SerializeField]
            int m_iCount;
            [SerializeField]
            float m_fInterval;

            public int count { get { return this.m_iCount; }}
            public float interval { get { return this.m_fInterval; }}

            /// <summary>
            /// Thresholds in rising count order: steps 1–2 wait 0.5 s, steps 3–4 wait 0.2 s, steps
            /// 5–9 wait 0.1 s, and steps from 10 on wait 0.05 s.
            /// </summary>
            public static readonly IntervalUnit[] Defaults = new IntervalUnit[]
            {
				new IntervalUnit(){ m_iCount = 1, m_fInterval = 0.5f },
				new IntervalUnit(){ m_iCount = 3, m_fInterval = 0.2f },
				new IntervalUnit(){ m_iCount = 5, m_fInterval = 0.1f },
				new IntervalUnit(){ m_iCount = 10, m_fInterval = 0.05f },
            };
        }

        // MEMBER_FIELDS
        //-------------------------------------------------------
        [SerializeField]
        IntervalUnit[] m_interval;

        //-------------------------------------------------------
        public float GetInterval(int argCount, float argDefault)
        {
            if (this.m_interval == null)
            {
                return (argDefault);
            }

            // Keeps the interval of the last unit whose count does not exceed argCount and stops
            // at the first unit that does, so units must be sorted by count. An empty array, or a
            // count below the first unit, returns argDefault.
            float fIntervalResult = argDefault;
            for (int i = 0; i < this.m_interval.Length; ++i)
            {
                if (this.m_interval[i].count > argCount)
                {
                    break;
                }

                fIntervalResult = this.m_interval[i].interval;
            }

            return (fIntervalResult);
        }

        //-------------------------------------------------------
        public static readonly PressingAction Default = new PressingAction()
        {
            m_interval = IntervalUnit.Defaults
        };
    }

    public class UIButtonPressing : MonoBehaviour
    {
		[SerializeField]
		PressingAction m_pressingAction = PressingAction.Default;
		[SerializeField]
		float m_fFastPressingDuration = FAST_PRESS_DURATION;
		[SerializeField]
		int m_iFastPressingCount = FAST_PRESS_COUNT;

		/// <summary>
		/// Time.time at which the next step is due; zero or less means the button is not held.
		/// </summary>
		float								m_fActionPointerDown;
		int									m_iActionCount;
		EventEx.TypeCheck<bool>				m_onKeepPressingAction;

		const float							FAST_PRESS_DURATION = 2f;
		const int							FAST_PRESS_COUNT = 3;
		EventEx.Type						m_onFastPressingAction;
		List<float> 						m_lstPressTimes = new List<float>();

		// PUBLIC: METHODS
		//-------------------------------------------------------
		public void		SetKeepPressingAction(EventEx.Check<bool> argKeepAction)
		{
			this.m_onKeepPressingAction.Set(argKeepAction);
		}

		void			OnButtonPressed()
		{
			this.m_fActionPointerDown = Time.time;
			this.UpdateButtonPressing();
		}

		void			OnButtonReleased()
		{
			this.m_fActionPointerDown = 0;
			this.m_iActionCount = 0;
		}

		void			UpdateButtonPressing()
		{
			if (this.m_fActionPointerDown <= 0f)
			{
				return;
			}

			float fCurTime = Time.time;
			// The next step is not due yet.
			if (this.m_fActionPointerDown > fCurTime)
			{
				return;
			}

			// When the callback says stop, the press ends as if released, so further holding does
			// nothing until the next press.
			if (this.m_onKeepPressingAction.Call())
			{
				this.CountFastPressing();

				// With the defaults, steps run at 0, 0.5, 1.0, 1.2 and 1.4 s, then every 0.1 s
				// from the fifth step, each delayed to the next frame's Update.
				this.m_fActionPointerDown = fCurTime + this.m_pressingAction.GetInterval(++this.m_iActionCount, 1.0f);
			}
			else
			{
				this.OnButtonReleased();
			}
		}

		//-------------------------------------------------------
		void	Start()
		{
			// Reuses an existing EventTrigger when there is one; the entries below are appended to
			// its list.
			EventTrigger event_trigger = this.GetComponent<EventTrigger>();
			if (event_trigger == null)
			{
				event_trigger = this.gameObject.AddComponent<EventTrigger>();
			}

			event_trigger.AddTrigger(EventTriggerType.PointerDown, this.OnButtonPressed);
			event_trigger.AddTrigger(EventTriggerType.PointerUp, this.OnButtonReleased);
			// Leaving the button counts as a release, so dragging off it stops the steps.
			event_trigger.AddTrigger(EventTriggerType.PointerExit, this.OnButtonReleased);
		}

		void	Update()
		{
			this.UpdateButtonPressing();
			this.UpdateFastPressing();
		}

		//-------------------------------------------------------
		public void		SetFastPressingAction(EventEx.On argFastAction, float argFastDuration = FAST_PRESS_DURATION, int argFastCount = FAST_PRESS_COUNT)
		{
			this.m_onFastPressingAction.Set(argFastAction);
			this.m_fFastPressingDuration = argFastDuration;
			this.m_iFastPressingCount = argFastCount;
		}

		void			CountFastPressing()
		{
			// Trims the list so it holds at most m_iFastPressingCount times after the add. For
			// example, with a count of 3 and 3 times stored, one is removed and the new one added,
			// which keeps the newest 3.
			int iOverCount = this.m_lstPressTimes.Count - this.m_iFastPressingCount + 1;
			if (iOverCount > 0)
			{
				this.m_lstPressTimes.RemoveRange(0, iOverCount);
			}
			this.m_lstPressTimes.Add(Time.time);
		}

		void			UpdateFastPressing()
		{
			if (this.m_lstPressTimes.Count < this.m_iFastPressingCount)
			{
				return;
			}

			// Fires when the oldest and newest kept times lie within the duration; for example,
			// steps at 0, 0.5 and 1.0 s fit inside 2 s. Clearing the list means the next fast
			// action needs a new full set.
			if (this.m_lstPressTimes.Last() - this.m_lstPressTimes.First() <= this.m_fFastPressingDuration)
			{
				this.m_onFastPressingAction.Call();
				this.m_lstPressTimes.Clear();
			}
		}
	}

	/// <summary>
	/// Both overloads append a new entry on each call and ignore a null trigger or action. The
	/// first wraps a parameterless action and drops the event data.
	/// </summary>
	public static class EventTriggerExtensions
	{
		public static void		AddTrigger(this EventTrigger source, EventTriggerType argType, System.Action argAction)
		{
			if (source == null || argAction == null)
			{
				return;
			}

			EventTrigger.Entry entry = new EventTrigger.Entry()
			{
				eventID = argType
			};
			entry.callback.AddListener((eventData)=>
            {
                argAction();
            });
			source.triggers.Add(entry);
		}

		public static void		AddTrigger(this EventTrigger source, EventTriggerType argType, UnityEngine.Events.UnityAction<BaseEventData> argAction)
		{
			if (source == null || argAction == null)
			{
				return;
			}

			EventTrigger.Entry entry = new EventTrigger.Entry()
			{
				eventID = argType
			};
			entry.callback.AddListener(argAction);
			source.triggers.Add(entry);
		}
	}
}
