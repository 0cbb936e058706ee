using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
	/// <summary>
	/// 계산된 가능한 보석 등급에 따른 보석 보상 확률 정보(N 상자 당)
	/// </summary>
	public class TreasureData : TableBaseId<int, TreasureData> {
		/// <summary>
		/// 전체 보상 묶음 정보 그룹
		/// </summary>
		public class GroupData {
			int m_iGroupID = 0;
			float m_fTotalWeight = 0f;
			List<TreasureData> m_lstTreasures = new List<TreasureData>();
			
			// Property
			
			public GroupData(int argID) {
				m_iGroupID = argID;
				m_fTotalWeight = 0f;
			}
			
			public float totalWeight { get { return m_fTotalWeight;} }
			public List<TreasureData> treasureList { get { return m_lstTreasures;} }
			
			// Function
			
			/// <summary>
			/// 보상 정보 추가
			/// </summary>
			public void AddTreasure(TreasureData argTreasure) {
				// Rows from other groups are ignored so that the total weight matches the list.
				if(argTreasure == null || argTreasure.groupID != m_iGroupID)
					return;

				m_fTotalWeight += argTreasure.weight;
				m_lstTreasures.Add(argTreasure);
			}
			
			/// <summary>
			/// 랜덤한 보상 정보 반환
			/// </summary>
			public TreasureData PickRandom() {
				// Unity's float Range includes both ends. Cumulative weights pick the item: with
				// weights 1 and 3, r in [0,1] picks the first and r in (1,4] picks the second. If
				// r overshoots the final sum, the last item is returned. An empty group returns
				// null.
				float rndWeight = UnityEngine.Random.Range(0f, m_fTotalWeight);
				TreasureData pick = null;
				float weightSum = 0f;
				foreach(var td in m_lstTreasures) {
					weightSum += td.weight;
					pick = td;
					if(rndWeight <= weightSum)
						break;
				}
				
				DebugEmpty.LogFormat("TreasureData.GroupData.PickRandom() - Total = {0}, Random value = {1}, cur weight = {2}", m_fTotalWeight, rndWeight, weightSum);
				
				return pick;
			}
			
			/// <summary>
			/// 선택 보상 수령에 필요한 보상아이템 공간과 가용한 공간 비교.(찾아진 보상 아이템 데이터 중 최대 지급개수로 비교한다.)
			/// </summary>
			public bool CheckRewardAvailable(int argCount, bool argNotice = false) {
				// 장비 공간 구하기
				int maxEquipReward = 0;
				// Space is checked as the largest single equip reward times the count. For
				// example, a maximum of 3 with count 2 needs 6 slots. A count of 0 is treated as
				// 1.
				foreach(var item in m_lstTreasures) {
					if(item == null)
						continue;
					// 가변(rarity_word)에 대비 하지 않고 최대보상개수로 처리함
					maxEquipReward = Mathf.Max(maxEquipReward, item.itemRewardAmount);
				}

				// ItemNo 또는 Xp를 지급하는 보상
				if(maxEquipReward > 0 && !NItemManager.CheckEquipItemSpace(maxEquipReward * Mathf.Max(argCount, 1), argNotice))
					return false;

				return true;
			}

			/// <summary>
			/// 보상의 종류 찾아오기
			/// </summary>
			public CURRENCY GetRewardCurrency() {
				foreach(var item in m_lstTreasures) {
					// The first currency row wins. NONE is returned if there is none.
					if(item.rewardType == REWARD_TYPE.CURRENCY)
						return (CURRENCY)item.rewardID;
				}
				return CURRENCY.NONE;
			}

			/// <summary>
			/// 보상 개수의 범위 가져오기
			/// </summary>
			public void GetRewardRange(REWARD_TYPE argReward, int argRewardID, out int argMin, out int argMax) {
				// With no match, min stays int.MaxValue and max stays 0, so min > max marks an
				// empty result.
				argMin = int.MaxValue;
				argMax = 0;
				foreach(var td in m_lstTreasures) {
					if(td.rewardType != argReward || td.rewardID != argRewardID)
						continue;
					if(td.rewardCount < argMin)
						argMin = td.rewardCount;
					if(td.rewardCount > argMax)
						argMax = td.rewardCount;
				}
			}
		}

		int Key = 0; // 테이블 아이디
		/// <summary>
		/// 보상아이템 그룹 ID
		/// </summary>
		int Group = 0;

		float Weight = 0f; // 보상 가중치

		int RewardType = 0; // 보상 종류
		int RewardID = 0; // 보상 ID값(CURRENCY, UnitID)
		int RewardCount = 0; // 보상 개수

		/// <summary>
		/// ID - 테이블 아이디
		/// </summary>
		public override int Id { get { return Key;} }

		/// <summary>
		/// 보상아이템 그룹 ID
		/// </summary>
		public int groupID { get { return Group;} }

		public float weight { get { return Weight;} } // 보상 가중치
		
		public REWARD_TYPE rewardType { get { return (REWARD_TYPE)RewardType;} } // 보상 종류
		public int rewardID { get { return RewardID;} } // 보상 ID값(CURRENCY, UnitID)
		public int rewardCount { get { return RewardCount;} } // 보상 개수
		/// <summary>
		/// 필요한 장비아이템 공간(내부 지급처리용법. 실제 보상 처리액은 최대 지급량으로 처리함.)
		/// </summary>
		public int itemRewardAmount { get { return rewardType ==REWARD_TYPE.EQUIP_ITEM ? RewardCount : 0;} }
		/// <summary>
		/// 보상 데이터 변환.
		/// </summary>
		public RewardData rewardData { get { return new RewardData(rewardType, rewardID, rewardCount);} }

		#region Data Access

		static Dictionary<int, GroupData> s_dicGroups = new Dictionary<int, GroupData>();

		public static GroupData GetGroupData(int argGroupID) {
			GroupData data = null;
			// Built on first request and cached for good. An unknown ID produces an empty group
			// that is also cached, so this never returns null.
			if(!s_dicGroups.TryGetValue(argGroupID, out data)) {
				data = new GroupData(argGroupID);

				foreach(var td in Table.Values) {
					if(td == null || td.groupID != argGroupID)
						continue;
					data.AddTreasure(td);
				}
				s_dicGroups[argGroupID] = data;
			}
			return data;
		}

		/// <summary>
		/// 보상 그룹을 선택하여 그 보상들중 하나를 선택한다.
		/// </summary>
		public static TreasureData PickRandomTreasure(int argGroupID) {
			GroupData group = GetGroupData(argGroupID);
			if(group == null)
				return null;
			return group.PickRandom();
		}

		public static new IDictionary<int, TreasureData> Table { get { return s_table; } }

		/// <summary>
		/// 무료 상자 데이터 가져오기
		/// </summary>
		public static TreasureData GetTableData( int argId) {
			return GetTableDataInternal(argId);
		}
		#endregion

		/// <summary>
		/// Runs on first access to TreasureData, so Table is loaded before any group lookup.
		/// </summary>
		static TreasureData()
		{
			LoadTable("tables/TreasureTable.json", true);
		}
	}
}
