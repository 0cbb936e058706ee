using System.Collections.Generic;

namespace FenbeTia
{
	/// <summary>
	/// 미션 데이터
	/// </summary>
	public abstract class MissionData<T> : TableBaseId<int, T> where T : MissionData<T>
	{
		/// <summary>
		/// One dictionary per concrete mission table. It stays empty until PostProcess runs.
		/// </summary>
		static protected Dictionary<QUEST_TYPE, List<T>> s_dicTypeList = new Dictionary<QUEST_TYPE, List<T>> (QuestTypeComparer.Instance);

		int Key = default (int); // KEY

		string Name = string.Empty; // 미션 이름
		int QuestType = default (int); // 퀘스트타입
		int QuestSubType = default (int); // 퀘스트 타입의 세부 타입
		int QuestCount = default (int); // 퀘스트 목표량

		/// <summary>
		/// 미션 이름
		/// </summary>
		public string questName { get { return Name; } }
		/// <summary>
		/// 퀘스트 타입
		/// </summary>
		public QUEST_TYPE questType { get { return (QUEST_TYPE)QuestType; } }
		/// <summary>
		/// 퀘스트 타입의 세부타입
		/// </summary>
		public int questSubType { get { return QuestSubType; } }
		/// <summary>
		/// 퀘스트 목표량
		/// </summary>
		public int questCount { get { return QuestCount; } }

		public override int Id { get { return Key; } }

		/// <summary>
		/// Appends without clearing, so running it again lists every row twice.
		/// </summary>
		protected static void PostProcess ()
		{
			foreach (var pair in s_table)
			{
				// Each row is grouped by its raw QuestType cast to the enum, even for values with
				// no named member.
				QUEST_TYPE questType = pair.Value.questType;
				List<T> list = null;
				s_dicTypeList.TryGetValue (questType, out list);
				if (list == null)
				{
					list = new List<T> ();
					s_dicTypeList[questType] = list;
				}

				list.Add (pair.Value);
			}
		}

		/// <summary>
		/// Gives null, not an empty list, for a type with no missions. The stored list itself is
		/// returned, so changes made by a caller change the index.
		/// </summary>
		protected static List<T> GetMissionListInternal (QUEST_TYPE argType)
		{
			List<T> list = null;
			s_dicTypeList.TryGetValue (argType, out list);

			return list;
		}
	}
}
