/*
 * Defines the five play message classes, each adding payload fields to the ExecutionTick it
 * inherits from PlayMessageBase. NPlayMessageProcessor keys its handlers on the exact class, and
 * it declares one handler per class here.
 */
using UnityEngine;

namespace FenbeTia
{
	public class PbSpawnUnitObject : PlayMessageBase
	{
	    public TeamSide TeamSide;
		public int TableId;
		public int Id;
		public int Level;
		public Vector3 Position;
		public int Degree;

		/// <summary>
		/// Null when the spawned unit's skill map has no spawn description.
		/// </summary>
		public SkillExecutionInfo SkillExecutionInfo;
	}

	public class PbSyncUpdateHp : PlayMessageBase
	{
		public int TargetId;
		public int SourceId;
		public int SourceSpellCardId;
		public float DiffHp;
	}

	public class PbSyncUpdatePosition : PlayMessageBase
	{
		public int TargetId;
		public Vector3 Position;
	}

	public class PbSyncDeadUnitObject : PlayMessageBase
	{
		public int TargetId;
		public int SourceId;
		public int SourceSpellCardId;
	}

	public class PbExecuteSkill : PlayMessageBase
	{
		public int ActorId;
		public SkillExecutionInfo SkillExecutionInfo;
	}
}
