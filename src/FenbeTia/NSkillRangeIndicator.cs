/*
 * Lets the player pick a ground position for a skill cast. When a unit raises onSkillCastPosition,
 * StartInputPosition spawns the skill's range indicator, places it at a default point, pauses
 * through the pause handler and sets isStartInput. While paused, a press starts a drag; each new
 * pointer position is cast onto the ground layer, moves the indicator and refreshes the selection
 * effects on the units found in range. Release sends the final position and targets to the unit,
 * then clears the indicator, resumes and resets isStartInput.
 */
using ObvaTro;
using static ObvaTro.EventEx;
using static ObvaTro.TimeManager;
using UnityEngine;


namespace FenbeTia
{
	/// <summary>
	/// 스킬 캐스트 지정 위치 인디케이터
	/// </summary>
	public class NSkillRangeIndicator : MonoInputController
	{
		public static Value<bool> isStartInput = new Value<bool>(false);

		private NUnitObject m_unitObject;
		private TargetDescription m_targetDesc;
		private NUnitObject[] m_targetObjects;
		private bool m_bInputStarted;
		/// <summary>
		/// A value no pointer reports in normal use, so the first pressing event after a press
		/// passes the equality check.
		/// </summary>
		private Vector2 m_posLast = -Vector2.one;

		private Transform m_tfRangeIndicator;

		private PauseHandler m_pauseHandler;
		/// <summary>
		/// Input is accepted only while the pause requested in StartInputPosition is still active.
		/// </summary>
		public bool isInputReady { get { return m_pauseHandler.isRequested; } }

		#region Input Event Callback
		private void StartInputPosition(NUnitObject argUnitObject, SkillDescription argSkillDesc)
		{
			if (argUnitObject == null) return;

			// Indicator
			if (!LoadIndicator(argSkillDesc)) return;

			m_unitObject = argUnitObject;
			m_targetDesc = argSkillDesc.TargetDescForTargeting;

			var posDefault = Vector3.zero;

			// The default point is the current target, else twenty units right of the castle, else
			// the world origin.
			if (m_unitObject.CurrentTarget != null) posDefault = m_unitObject.CurrentTarget.Position;
			else if (PlayScene.castle != null) posDefault = PlayScene.castle.Position + Vector3.right * 20f;

			SetIndicator(posDefault);

			m_pauseHandler.Pause();

			m_bInputStarted = false;
			isStartInput.value = true;
		}

		private void FinishInputPosition(Vector3? argPosition)
		{
			// Releasing off the ground gives no position: the skill is not executed, but the
			// indicator still clears and the pause ends.
			if (m_unitObject != null && argPosition.HasValue)
			{
				m_unitObject.SendExecuteActiveAction(argPosition.Value, m_targetObjects);
			}

			ClearIndicator();

			m_pauseHandler.Resume();

			m_bInputStarted = false;
			isStartInput.value = false;
		}

		private NUnitObject[] GetTargets(Vector3 argPosition)
		{
			if (m_targetDesc == null) return null;

			return m_targetDesc.GetTargetsArray(m_unitObject, argPosition, true);
		}

		/// <summary>
		/// Compares the old and new target arrays so that only units that left get
		/// HideSelectedEffect and only new ones get ShowSelectedEffect; for example old {A,B} and
		/// new {B,C} hides A and shows C and leaves B alone. A null argObjects hides all old
		/// targets.
		/// </summary>
		private void SetTargets(NUnitObject[] argObjects, bool argSelected = true)
		{
			if (m_targetObjects != null)
			{
				if (argObjects != null)
				{
					for (int i = 0, length = m_targetObjects.Length; i < length; i++)
					{
						if (m_targetObjects[i] == null) continue;
						if (argObjects.SafeContains(m_targetObjects[i])) continue;

						m_targetObjects[i].HideSelectedEffect();
					}

					for (int i = 0, length = argObjects.Length; i < length; i++)
					{
						if (argObjects[i] == null) continue;
						if (m_targetObjects.SafeContains(argObjects[i])) continue;

						argObjects[i].ShowSelectedEffect();
					}
				}
				else
				{
					for (int i = 0, length = m_targetObjects.Length; i < length; i++)
					{
						if (m_targetObjects[i] == null) continue;

						m_targetObjects[i].HideSelectedEffect();
					}
				}
			}
			else if (argObjects != null)
			{
				for (int i = 0, length = argObjects.Length; i < length; i++)
				{
					if (argObjects[i] == null) continue;

					argObjects[i].ShowSelectedEffect();
				}
			}

			m_targetObjects = argObjects;
		}
		#endregion

		#region Input Event
		protected override void OnInputPressed(Vector2 pos)
		{
			if (!isInputReady) return;

			m_bInputStarted = true;

			m_posLast = -Vector3.one;
		}

		protected override void OnInputPressing(Vector2 pos)
		{
			if (!m_bInputStarted) return;
			// Skips the raycast and target search when the pointer has not moved since the last
			// event.
			if (m_posLast == pos) return;
			m_posLast = pos;

			var posCalculated = GetHitMapPosition(pos);

			// A point that misses the ground leaves the indicator and targets where they were.
			if (!posCalculated.HasValue) return;

			SetIndicator(posCalculated.Value);
		}

		protected override void OnInputReleased(Vector2 pos)
		{
			if (!m_bInputStarted) return;

			var posCalculated = GetHitMapPosition(pos);

			FinishInputPosition(posCalculated);
		}

		protected override void OnInputUpdate()
		{
		}
		#endregion

		#region Event Callback
		private void OnSkillCastPosition(NUnitObject argUnitObject, SkillDescription argSkillDesc)
		{
			if (argUnitObject == null || argSkillDesc == null) return;

			StartInputPosition(argUnitObject, argSkillDesc);
		}
		#endregion

		void OnDestroy()
		{
			NUnitObject.onSkillCastPosition.Delete(OnSkillCastPosition);
			// Resuming and resetting the flag here releases a pause left open by an input that
			// never finished.
			m_pauseHandler.Resume();
			isStartInput.value = false;

			ClearIndicator();
		}

		void Start()
		{
			NUnitObject.onSkillCastPosition.Add(OnSkillCastPosition);
		}

		private bool LoadIndicator(SkillDescription argSkillDesc)
		{
			// The previous indicator and selection effects are cleared first, so a new cast never
			// leaves an old effect spawned.
			ClearIndicator();

			if (argSkillDesc == null) return false;
			TargetingRange range = null;

			if (argSkillDesc.TargetingSpecForTrigger != null)
				range = argSkillDesc.TargetingSpecForTrigger.Range;

			if (range == null) return false;

			m_tfRangeIndicator = NPoolManager.SpawnEffect(range.RangeIndicator);
			if (m_tfRangeIndicator == null) return false;

			m_tfRangeIndicator.localScale = range.RangeIndicatorScale;

			return true;
		}

		private void ClearIndicator()
		{
			if (m_tfRangeIndicator != null)
			{
				NPoolManager.DespawnEffect(m_tfRangeIndicator);
				m_tfRangeIndicator = null;
			}

			SetTargets(null, false);
		}

		/// <summary>
		/// The indicator is drawn half a unit above the chosen point, while targets are searched at
		/// the point itself.
		/// </summary>
		private static readonly Vector3 OFFSET_Y = Vector3.up * 0.5f;
		private void SetIndicator(Vector3 argPosition)
		{
			if (m_tfRangeIndicator != null) m_tfRangeIndicator.position = argPosition + OFFSET_Y;

			var targets = GetTargets(argPosition);

			SetTargets(targets);
		}

		private Vector3? GetHitMapPosition(Vector3 position)
		{
			// Casts from the in-game camera against the Ground layer mask; a null result is
			// handled by callers as no position.
			return UnityUtility.GetHitPosition(CameraInGame.current, NConstant.Layer.Mask.Ground, position);
		}
	}
}
