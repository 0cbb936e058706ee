/*
 * Read-only stage settings: type, spawn limit, repeat starts, interval and spawn name lists.
 */
namespace FenbeTia
{
	public interface IStageData
	{
		STAGE_TYPE type { get; }

		int spawnMaxCount { get; }
		int[] spawnRepeat_StartArray { get; }
		float spawnInterval { get; }
		string[] spawnNames { get; }
		string[] spawnBossNames { get; }
	}
}
