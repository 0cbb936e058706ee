/*
 * Returns a Korean display name for three quest types, and an empty string for any other type.
 */
namespace FenbeTia
{
	public static class QuestTypeExtensions
	{
		public static string GetName (this QUEST_TYPE source)
		{
			switch (source)
			{
			case QUEST_TYPE.KILL_MONSTER:
				return "몬스터 처치";
			case QUEST_TYPE.KILL_BOSS_MONSTER:
				return "보스 몬스터 처치";
			case QUEST_TYPE.CLEAR_WAVE:
				return "웨이브 클리어";
			}
			return string.Empty;
		}
	}
}
