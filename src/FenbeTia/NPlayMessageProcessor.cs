/*
 * Schedules play messages by game-control tick and hands them to the reflection-based dispatcher.
 * Messages arrive through ReqAddMessage on the singleton. A message that is already due is
 * dispatched at once, while a later one is bucketed by tick and flushed by FixedUpdate when
 * GameControlTick equals that tick. Each private method marked MessageDispatch handles one Pb
 * message class; it finds units through NGameController and ignores, or logs, messages whose
 * target is missing or already dead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
	public class PlayMessageBase 
	{
		/// <summary>
		/// A value of 0, or any tick not later than the current GameControlTick, makes AddMessage
		/// dispatch the message immediately.
		/// </summary>
		public int ExecutionTick = 0;
	}

	public class NPlayMessageProcessor : MessageDispatcher<NPlayMessageProcessor>
	{
		public static EventEx.Type<PbSpawnUnitObject> onSpawnUnitObject = new EventEx.Type<PbSpawnUnitObject>();

		/// <summary>
		/// Maps each future tick to the messages due on it, kept in arrival order.
		/// </summary>
		private readonly Dictionary<int, List<PlayMessageBase>> m_tickMessages = new Dictionary<int, List<PlayMessageBase>>();

		public NPlayMessageProcessor()
		{
		}
		public void ClearMessages()
		{
			m_tickMessages.Clear();
		}
		public void AddMessage(PlayMessageBase argMessage)
		{
			if (argMessage == null)
				return;

			int tick = argMessage.ExecutionTick;
			// Example: at tick 100, a message for tick 100 or 98 is handled now, and one for tick
			// 103 waits in the tick-103 bucket. Same-tick messages never enter a bucket, so a
			// handler cannot append to the bucket that DispatchMessages is iterating.
			if (tick == 0 || tick <= NGameController.GameControlTick)
			{
				ProcessMessage(argMessage);
				return;
			}

			List <PlayMessageBase> messages = null;
			m_tickMessages.TryGetValue(argMessage.ExecutionTick, out messages);
			if (messages == null)
			{
				messages = new List<PlayMessageBase>();
				m_tickMessages[argMessage.ExecutionTick] = messages;
			}

			messages.Add(argMessage);	
		}
		private void DispatchMessages()
		{
			List<PlayMessageBase> messages = null;
			// Only the bucket for exactly the current tick is read; buckets for earlier ticks are
			// not revisited here.
			if (!m_tickMessages.TryGetValue(NGameController.GameControlTick, out messages))
				return;
			
			if (messages == null)
				return;

			foreach (PlayMessageBase message in messages)
			{
				ProcessMessage(message);
			}

			// The bucket is dropped once handled, so a second FixedUpdate within the same tick
			// does not run it again.
			m_tickMessages.Remove(NGameController.GameControlTick);
		}

		public static void ReqAddMessage(PlayMessageBase argMessage)
		{
			// With no processor instance the message is dropped without a log.
			if (NPlayMessageProcessor.Instance == null)
				return;

			NPlayMessageProcessor.Instance.AddMessage(argMessage);
		}

		//==============================================================================
		// Override 
		//==============================================================================
	    protected void FixedUpdate()
	    {
			DispatchMessages();
	    }

		//==============================================================================
		// Message Method 
		//==============================================================================
		[MessageDispatch]
		private void OnSpawnUnitObject(PbSpawnUnitObject rb)
		{
			// Spawn messages that arrive after the battle ends are ignored; otherwise the message
			// is passed on to the onSpawnUnitObject subscribers.
			if (NGameController.IsBattleFinished)
				return;
			
			onSpawnUnitObject.Call(rb);
		}
		[MessageDispatch]
		private void OnSyncUpdateHp(PbSyncUpdateHp argMessage)
		{
			// A missing target is ignored without a log, unlike the position handler.
			NUnitObject unitObject = NGameController.FindUnit(argMessage.TargetId);
			if (unitObject != null)
			{
				if (unitObject.IsDeadOrDespawned)
				{
					DebugEmpty.LogWarningFormat("Sync Hp Already dead : [{0}]", unitObject.name);
					return;
				}

				unitObject.OnSyncUpdateHp(argMessage.DiffHp, argMessage.SourceId, argMessage.SourceSpellCardId);	
			}
		}
		[MessageDispatch]
		private void OnSyncUpdatePosition(PbSyncUpdatePosition argMessage)
		{
			NUnitObject unitObject = NGameController.FindUnit(argMessage.TargetId);
			if (unitObject != null)
			{
				if (unitObject.IsDeadOrDespawned)
				{
					DebugEmpty.LogWarningFormat("Sync Position Already dead : [{0}]", unitObject.name);
					return;
				}

				unitObject.OnSyncUpdatePosition(argMessage.Position);	
			}
			else
			{
				DebugEmpty.LogWarningFormat("unit was despawed : [{0}]", argMessage.TargetId);
			}
		}
		[MessageDispatch]
		private void OnSyncDeadUnitObject(PbSyncDeadUnitObject argMessage)
		{
			NUnitObject unitObject = NGameController.FindUnit(argMessage.TargetId);
			if (unitObject != null)
			{
				if (unitObject.IsDeadOrDespawned)
				{
					DebugEmpty.LogWarningFormat("Sync Dead Already dead : [{0}]", unitObject.name);
					return;
				}
				
				NUnitObject sourceUnitObject = NGameController.FindUnit(argMessage.SourceId);
	            // The source unit may not be found, in which case null is passed in its place.
	            unitObject.OnDead(sourceUnitObject, argMessage.SourceSpellCardId, true, false);	
			}
		}

		[MessageDispatch]
		private void OnExecuteSkill(PbExecuteSkill argMessage)
		{
			if (argMessage == null)
				return;

			// If the actor is not registered yet, the skill is deferred to a coroutine instead of
			// being dropped.
			var actor = NGameController.FindUnit(argMessage.ActorId);
			if (actor != null)
			{
				actor.ExecuteSkillAction_op(argMessage.SkillExecutionInfo);
			}
			else
			{
				// The coroutine runs on the SceneBase instance; if there is none,
				// ReqStartCoroutine returns null and the skill never runs.
				SceneBase.ReqStartCoroutine(ProcessWaitAndExecuteSkill(argMessage.ActorId, argMessage.SkillExecutionInfo));
			}
		}
		
		IEnumerator ProcessWaitAndExecuteSkill(int argActorId, SkillExecutionInfo argInfo)
		{
			if (argInfo == null)
				yield break;

			var timeLimitTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
			timeLimitTimer.Start(0.4f, 0f);

			// Polls once per fixed step until the actor appears or the timer started with 0.4
			// stops being active.
			while (timeLimitTimer.Active && !NGameController.ContainUnit(argActorId) )
			{
				yield return CoroutineUtility.WaitForFixedUpdate;
			}

			var actionType = argInfo.ActionType;

			// The actor is looked up again after the wait, so the skill runs if the actor
			// appeared; otherwise a warning names the action type.
			var actor = NGameController.FindUnit(argActorId);
			if (actor != null)
			{
				actor.ExecuteSkillAction_op(argInfo);
			}
			else
			{
				DebugEmpty.LogWarningFormat("can not execute skill: actor not found. skillActionType={0}", actionType);
			}
		}
	}
}
