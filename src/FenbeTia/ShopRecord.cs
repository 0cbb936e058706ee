using System;
using UnityEngine;
using ObvaTro;

namespace FenbeTia {
	/// <summary>
	/// 상점 구매 기록
	/// </summary>
	[Serializable]
	public class ShopRecord {
		public static ObvaTro.EventEx.Type<ShopRecord> onShopRecord;
		public static ObvaTro.EventEx.Type<ShopRecord> onIsBuyLimit;
		public static ObvaTro.EventEx.Type<ShopRecord> onIsExpired;

		int m_iShopID = 0; // 상점 ID
		BUY_TYPE m_eBuyType = BUY_TYPE.DAILY; // 구매횟수 처리 방식
		int m_iBuyLimit = 0; // 구매제한 횟수
		/// <summary>
		/// Expiry is measured from m_dateBuy, which every IncBuyCount moves to now.
		/// </summary>
		int m_iPeriodHours = 0; // 기간제한 시간(에포크 타임 기준 계산) - 현재 계정 생성후 구매가능 제한에만 사용됨.
		int m_iBuyCount = 0; // 현재 구매 횟수
		/// <summary>
		/// MinValue means the item has never been bought.
		/// </summary>
		DateTime m_dateBuy = DateTime.MinValue; // 구매한 시간

		public ShopRecord(int argShopID, BUY_TYPE argBuyType, int argBuyLimit, int argPeriodHours) {
			m_iShopID = argShopID;
			m_eBuyType = argBuyType;
			m_iBuyLimit = argBuyLimit;
			m_iPeriodHours = argPeriodHours;
		}

		public int shopID { get { return m_iShopID;} }
		public BUY_TYPE buyType { get { return m_eBuyType;} }
		/// <summary>
		/// 현재 구매 횟수
		/// </summary>
		public int buyCount { get {
				// Reading buyCount has a side effect: after a day boundary it zeroes the count and
				// raises onShopRecord.
				if(buyType == BUY_TYPE.DAILY && isDayPassed)
					ClearBuyCount(); // 리셋
				return m_iBuyCount;
			}
		}
		/// <summary>
		/// 마지막 구매한 시간
		/// </summary>
		public DateTime buyDate { get { return m_dateBuy;} }

		/// <summary>
		/// N시간 후 기간이 지나면 구매 불가하도록 하는 타입
		/// </summary>
		public bool isLimitPeriod { get { return m_iPeriodHours > 0;} }
		/// <summary>
		/// 하루가 지났는지
		/// </summary>
		public bool isDayPassed { get { return m_dateBuy.HasDayPassed(TimeManager.LocalNow); } }
		/// <summary>
		/// N시간이 지나서 만료되었는지
		/// </summary>
		public bool isExpired { get {
				if(isLimitPeriod)
					return IsHourPassed(m_iPeriodHours);
				return false;
			} }

		/// <summary>
		/// 현재 구매 가능한지
		/// </summary>
		public bool isPurchasable { get {
				// A count equal to the limit blocks purchase. A limit of 0 blocks every purchase
				// once a record exists.
				if(buyCount >= m_iBuyLimit)
					return false;
				return !isExpired;
			} }

		/// <summary>
		/// N시간이 지났는지
		/// </summary>
		public bool IsHourPassed(int argHours) {
			// The check is strict: at exactly the boundary the period has not passed.
			if(TimeManager.LocalNow > m_dateBuy.AddHours(argHours))
				return true;
			return false;
		}

		/// <summary>
		/// 추가 구매 가능 여부. argNotice:TRUE, 불가능한 경우 콜백함수 호출
		/// </summary>
		public bool IsPurchasable(int argAmount, bool argNotice) {
			// For example, limit 3, count 2 and amount 2 gives 4 > 3, so the purchase is rejected.
			// The limit is checked before expiry, so only onIsBuyLimit fires when both apply.
			if(buyCount + argAmount > m_iBuyLimit) {
				if(argNotice)
					onIsBuyLimit.Call(this);
				return false;
			}
			if(isExpired) {
				if(argNotice)
					onIsExpired.Call(this);
				return false;
			}
			return true;
		}

		public void IncBuyCount(int argAmount) {
			// Reads buyCount so a stale daily count is cleared before adding. The new date also
			// restarts the expiry window.
			m_iBuyCount = buyCount + argAmount;
			m_dateBuy = TimeManager.LocalNow;

			onShopRecord.Call(this);
		}

		public void ClearBuyCount() { // 리셋
			// No event fires when the count is already zero.
			if(m_iBuyCount <= 0)
				return;
			
			m_iBuyCount = 0;

			onShopRecord.Call(this);
		}
	}
}
