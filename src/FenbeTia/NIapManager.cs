using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObvaTro;
using static ObvaTro.EventEx;

namespace FenbeTia {
	/// <summary>
	/// 유니티 인앱 딜러 플러그인 초기화 및 이벤트 처리
	/// </summary>
	public class NIapManager : ObvaTro.IAPManager
	{
		// Static Callback Events
		public static Type<NShopData> onIapFailed;
		public static Type<NShopData> onIapSuccess;
		public static ObvaTro.EventEx.Type onWrongIap;

		// Local Static
		static string s_standardCurrency = string.Empty; // 'string.Empty'는 초기화 X
		static float s_standardPrice = -1f; // -1이면 초기화 X

		/// <summary>
		/// Transaction IDs seen by this instance. Contains is a linear scan.
		/// </summary>
		List<string> m_lstTrIDs = new List<string>(); // 중복 트랜잭션 ID방지

		// Functions

		bool IsVaildTrID(string argTrID)
		{
			// An empty ID, or one already recorded, is rejected.
			if(string.IsNullOrEmpty(argTrID) || m_lstTrIDs.Contains(argTrID))
				return false;
			return true;
		}

		void AddTrID(string argTrID)
		{
			m_lstTrIDs.Add(argTrID);
		}

		/// <summary>
		/// 기준 통화 반환
		/// </summary>
		public static string GetCurrencyCode()
		{
			// 인앱에서 Standard 선택자 정보가 실제 정보와 달리 '$'로 출력되는 현상이 있어, 임시처리
			// 정산일에서는 인앱 프로젝트의 Standard 통화 정보를 찾아와 이 값을 바꾸어 주어야 함.
			// iOS & Android
			// 정산일 쪽에서는 'fenbetia.gem.300'가 어느 통화에 해당하는 정보인지 체크하여 알맞게 바꾸어야 함.
			if (s_standardCurrency == string.Empty)
				s_standardCurrency = "\\";
			return s_standardCurrency;
		}

		/// <summary>
		/// 기준 가격
		/// </summary>
		public static float standardPrice
		{
			get {
				// 가격 체크
				if (s_standardPrice < 0f) {
					// Set to 0 before the lookup so the lookup happens only once. It stays 0 if
					// the product is missing or not priced in cash.
					s_standardPrice = 0f;
					// 기준가격 상품 번호가 임시(보석 300개)이며 기획서에 따로 정해준 것이 없으니 이것을 사용함
					var sd = NShopData.GetStoreProduct("fenbetia.gem.300");
					if (sd != null) {
						if (sd.price.type == CURRENCY.CASH)
							s_standardPrice = (float)sd.price.amount;
					}
				}
				return s_standardPrice;
			}
		}

		/// <summary>
		/// 가격표시
		/// </summary>
		public static string GetPriceValue(float argMultiplier)
		{
			// For example, price 1200 with multiplier 1.5 gives the currency code followed by
			// "1800", formatted in the current culture.
			return GetCurrencyCode() + (standardPrice * argMultiplier).ToString();
		}
	}
}
