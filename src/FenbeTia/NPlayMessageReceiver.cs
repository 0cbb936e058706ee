/*
 * Builds play messages from game events and queues them on NPlayMessageProcessor. Each Req method
 * returns without effect once the battle is finished; otherwise it fills one Pb message class and
 * stamps its ExecutionTick. That tick decides whether the processor runs the message immediately
 * or on a later tick. SkillSystemHelper supplies the SkillExecutionInfo attached to spawn
 * messages.
 */
using UnityEngine;

namespace FenbeTia
{
	public static class SkillSystemHelper
	{
		/// <summary>
		/// Returns null when the unit's skill map has no SpawnDesc, and the spawn message then
		/// carries a null SkillExecutionInfo. SpawnDesc only gates the result: the info always uses
		/// SkillId -1, an empty target array and the spawn position for both actor positions.
		/// </summary>
		public static SkillExecutionInfo GetSpawnSkillExecutionInfo(int tableId, Vector3 position, int argCasterObjectID)
		{
			SkillDescription spawnDesc = SkillDescriptionHelper.LoadUnitSkillDescMap(tableId, false).SpawnDesc;
			if (spawnDesc == null)
				return null;

			return new SkillExecutionInfo
			{
				ActionType = SkillActionType.Spawn,
				SkillId = -1, 
				TargetIds = new int[0],
				ActorPosition = position,
				PredictedActorPosition = position,
				Position = Vector3.zero,
				CasterObjectID = argCasterObjectID
			};
		}
	}

	public class NPlayMessageReceiver
	{
		public NPlayMessageReceiver()
		{

		}

		/// <summary>
		/// The caller supplies executionTick, and 0 or a past tick makes the processor spawn at
		/// once. The unit id is allocated here, before the message is queued.
		/// </summary>
		public static void ReqSpawnUnitObject(TeamSide argTeam, int tableId, int level, Vector3 position, int executionTick, int argSpawnObjectID = 0, int degree = 0)
		{
			if (NGameController.IsBattleFinished)
				return;

			var skillExecutionInfo = SkillSystemHelper.GetSpawnSkillExecutionInfo(tableId, position, argSpawnObjectID);

			var message = new PbSpawnUnitObject
			{
	            TeamSide = argTeam,
				Id = NGameController.AllocateUnitObjectId(),
				TableId = tableId,
				Level = level,
				Position = position,

				SkillExecutionInfo = skillExecutionInfo,

				Degree = degree,

				ExecutionTick = executionTick,
			};

			NPlayMessageProcessor.ReqAddMessage(message);
		}

		public static void ReqSyncUpdateHp(int targetId, int sourceId, int sourceSpellCardId, float diffHp)
		{
			if (NGameController.IsBattleFinished)
				return;

			// The message is stamped with the current tick, so AddMessage applies the HP change
			// immediately instead of queuing it.
			var message = new PbSyncUpdateHp
			{
				TargetId = targetId,
				SourceId = sourceId,
				SourceSpellCardId = sourceSpellCardId,
				DiffHp = diffHp,
				ExecutionTick = NGameController.GameControlTick,
			};
			NPlayMessageProcessor.ReqAddMessage(message);
		}

		public static void ReqSyncUpdatePosition(int targetId, Transform tf)
		{
			if (NGameController.IsBattleFinished)
				return;

			// The position is read from the transform now, and Vector3 is a value type, so later
			// movement does not alter the message. Its tick comes from
			// GetExecutionGameControlTick, so the message may be queued for a later tick.
			var message = new PbSyncUpdatePosition
			{
				TargetId = targetId,
				Position =  tf.position,
				ExecutionTick = NGameController.GetExecutionGameControlTick()
			};
			NPlayMessageProcessor.ReqAddMessage(message);
		}

		public static void ReqSyncDeadUnitObject(int targetId, int sourceId, int sourceSpellCardId)
		{
			if (NGameController.IsBattleFinished)
				return;

			// Like the HP sync, it uses the current tick and is dispatched at once.
			var message = new PbSyncDeadUnitObject
			{
				TargetId = targetId,
				SourceId = sourceId,
				SourceSpellCardId = sourceSpellCardId,
				ExecutionTick = NGameController.GameControlTick
			};
			NPlayMessageProcessor.ReqAddMessage(message);
		}

		public static void ReqExecuteSkill(int actorId, SkillActionType actionType, int skillId, int[] targetIds
			, Vector3 actorPosition, Vector3 predictedActorPosition, Vector3 position, int coolTimeEndTick
			, TriggerEventType triggerEventType = TriggerEventType.None)
		{
			if (NGameController.IsBattleFinished)
				return;

			// The execution tick may lie ahead of GameControlTick, in which case the skill runs on
			// a later FixedUpdate than the request.
			var execTick = NGameController.GetExecutionGameControlTick();

			var message = new PbExecuteSkill
			{
				ActorId = actorId,
				SkillExecutionInfo = new SkillExecutionInfo() 
				{
					ActionType = actionType,
					TriggerEventType = triggerEventType,
					SkillId = skillId,
					TargetIds = targetIds,
					ActorPosition = actorPosition,
					PredictedActorPosition = predictedActorPosition,
					Position = position,
					CoolTimeEndTick = coolTimeEndTick,
				},
				ExecutionTick = execTick
			};
			NPlayMessageProcessor.ReqAddMessage(message);
		}
	}
}
