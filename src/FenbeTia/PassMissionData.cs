using System.Collections.Generic;

namespace FenbeTia
{
	/// <summary>
	/// 패스 미션 정보
	/// </summary>
	public class PassMissionData : MissionData<PassMissionData>
	{
		int SeasonGroup = default (int); // 차수
		/// <summary>
		/// Order within a season group. GetNextMission steps through it by +1.
		/// </summary>
		int Num = default (int); // 챕터
		int GoalCount = default (int); // 목표량
		string ItemIcon = string.Empty; // 아이템 타입
		string ItemName = string.Empty; // 네임
		int ItemCount = default (int); // 아이템 갯수

		int freeReward_Type = default (int); // 무료보상 타입
		int freeReward_ID = default (int); // 무료보상 ID
		double freeReward_Count = default (double); // 무료보상 갯수

		int passReward_Type = default (int); // 프리미엄 보상 타입
		int passReward_ID = default (int); // 프리미엄 보상 ID
		double passReward_Count = default (double); // 프리미엄 보상 갯수

		/// <summary>
		/// 패스 시즌의 번호(그룹번호)
		/// </summary>
		public int seasonGroup { get { return SeasonGroup; } }
		/// <summary>
		/// 패스시즌의 맵에 찍히는 번호
		/// </summary>
		public int passNumber { get { return Num; } }
		/// <summary>
		/// 패스시즌 미션의 목표량
		/// </summary>
		public int goalCount { get { return questCount; } }
		/// <summary>
		/// 패스시즌 보상 이름
		/// </summary>
		public string passName { get { return ItemName; } }
		/// <summary>
		/// 패스시즌 보상 아이콘
		/// </summary>
		public string passIcon { get { return ItemIcon; } }
		/// <summary>
		/// 보상 갯수 string
		/// </summary>
		public int passShowAmount { get { return ItemCount; } }

		/// <summary>
		/// 보상데이터
		/// </summary>
		public RewardData rewardFree
		{
			get
			{
				// A new reward object is built on every read.
				return new RewardData ((REWARD_TYPE)freeReward_Type, freeReward_ID, freeReward_Count);
			}
		}

		/// <summary>
		/// 보상데이터
		/// </summary>
		public RewardData rewardPass
		{
			get
			{
				return new RewardData ((REWARD_TYPE)passReward_Type, passReward_ID, passReward_Count);
			}
		}

		/// <summary>
		/// 패스미션 그룹 데이터를 얻는다
		/// </summary>
		/// <param name="argGroupID"></param>
		/// <returns></returns>
		public static Group GetGroup (int argGroupID)
		{
			return Group.GetGroup (argGroupID);
		}



		/// <summary>
		/// 다음 미션 데이터를 얻는다.
		/// </summary>
		/// <param name="argMissionID"></param>
		/// <returns></returns>
		public static PassMissionData GetNextMission (int argMissionID)
		{
			// The next mission is the same season group's mission numbered one higher. This gives
			// null for an unknown id, an unknown group, or the last number.
			var data = GetTableData (argMissionID);
			if (data == null) { return null; }

			var group = Group.GetGroup (data.seasonGroup);
		
			if (group == null) { return null; }

			return group.GetMission (data.passNumber + 1);
		}

		public static IDictionary<int, PassMissionData> Table { get { return s_table; } }

		public static PassMissionData GetTableData (int argId)
		{
			return GetTableDataInternal (argId);
		}

		/// <summary>
		/// The static constructor runs once, before first use, so the table is loaded and grouped
		/// before any lookup.
		/// </summary>
		static PassMissionData ()
		{
			LoadTable ("tables/CastlePassTable.json");

			Group.PostProcess ();
		}

		#region --Class : 패스 미션 그룹

		/// <summary>
		/// All pass missions sharing one seasonGroup, kept in table enumeration order.
		/// </summary>
		public class Group
		{
			static Dictionary<int, Group> s_dicGroups = new Dictionary<int, Group> ();

			public Group (int argGroupID)
			{
				m_iGroupID = argGroupID;
			}

			int m_iGroupID;
			List<PassMissionData> m_lstMissionData = new List<PassMissionData> ();
			/// <summary>
			/// 패스미션 그룹 ID
			/// </summary>
			public int groupID { get { return m_iGroupID; } }

			/// <summary>
			/// 패스미션 데이터 리스트
			/// </summary>
			/// <returns></returns>
			public List<PassMissionData> missionList { get { return m_lstMissionData; } }

			/// <summary>
			/// 패스 미션을 얻는다.
			/// </summary>
			/// <returns>The mission.</returns>
			public PassMissionData GetMission (int argNo)
			{
				// Linear scan. If numbers repeat, the first match wins.
				foreach (var mission in missionList)
				{
					if (mission != null && mission.passNumber == argNo)
					{
						return mission;
					}
				}
				return null;
			}

			/// <summary>
			/// 해당 패스 그룹을 되돌린다.
			/// </summary>
			/// <returns></returns>
			/// <param name="argGroupID"></param>
			public static Group GetGroup (int argGroupID)
			{
				Group group = null;
				s_dicGroups.TryGetValue (argGroupID, out group);
				return group;
			}
	   
			/// <summary>
			/// 초기 로딩시 그룹을 나눈다.
			/// </summary>
			public static void PostProcess ()
			{
				// Appends without clearing, so it must run only once per load.
				foreach (var data in s_table.Values)
				{
					if (data == null) { continue; }
					var group = GetGroup (data.seasonGroup);
					if (group == null)
					{
						group = new Group (data.seasonGroup);
						s_dicGroups[data.seasonGroup] = group;
					}

					group.m_lstMissionData.Add (data);
				}
			}
		}
		#endregion
	}
}
