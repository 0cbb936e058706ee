/*
 * Converts a coupon's three reward slots into currency. GetReward reads one slot by index, while
 * ProcessReward and the ProcessRewardCoupon override credit every valid slot through
 * NUserManager.AddMoney. ProcessAttachment credits an attachment after
 * NMailManager.GetCurrencyAmount converts it, under a different source label. A slot counts only
 * when both its type and its amount are above zero, and the raw type number is cast straight to
 * CURRENCY.
 */
using ObvaTro;

namespace FenbeTia
{
	public class NCouponManager : CouponManager
	{

		#region Override Method

		/// <summary>
		/// Index 0, 1 or 2 selects slot 1, 2 or 3; any other index, null data or an invalid slot
		/// returns CurrencyAmount.empty, so index 1 with RewardType2 3 and RewardAmount2 0 gives
		/// empty.
		/// </summary>
		public static CurrencyAmount GetReward(InCouponData argCouponData, int argIndex)
		{
			if (argCouponData == null)
				return CurrencyAmount.empty;

			if (argIndex == 0)
			{
				if(argCouponData.RewardType1 > 0 && argCouponData.RewardAmount1 > 0)
					return new CurrencyAmount((CURRENCY)argCouponData.RewardType1, argCouponData.RewardAmount1);
			}
			else if (argIndex == 1)
			{
				if (argCouponData.RewardType2 > 0 && argCouponData.RewardAmount2 > 0)
					return new CurrencyAmount((CURRENCY)argCouponData.RewardType2, argCouponData.RewardAmount2);
			}
			else if (argIndex == 2)
			{
				if (argCouponData.RewardType3 > 0 && argCouponData.RewardAmount3 > 0)
					return new CurrencyAmount((CURRENCY)argCouponData.RewardType3, argCouponData.RewardAmount3);
			}


			return CurrencyAmount.empty;
		}


		/// <summary>
		/// Returns true for any non-null coupon even when no slot was valid, so true does not mean
		/// anything was credited.
		/// </summary>
		public static bool ProcessReward(InCouponData argCouponData)
		{
			if (argCouponData == null)
				return false;

			// Slots are checked independently, so two slots with the same type are credited
			// through two separate AddMoney calls.
			if (argCouponData.RewardType1 > 0 && argCouponData.RewardAmount1 > 0)
				NUserManager.AddMoney((CURRENCY)argCouponData.RewardType1, argCouponData.RewardAmount1, "클라이언트쿠폰");
			if (argCouponData.RewardType2 > 0 && argCouponData.RewardAmount2 > 0)
				NUserManager.AddMoney((CURRENCY)argCouponData.RewardType2, argCouponData.RewardAmount2, "클라이언트쿠폰");
			if (argCouponData.RewardType3 > 0 && argCouponData.RewardAmount3 > 0)
				NUserManager.AddMoney((CURRENCY)argCouponData.RewardType3, argCouponData.RewardAmount3, "클라이언트쿠폰");

			return true;
		}

		/// <summary> 쿠폰 아이템 보상 </summary>
		protected override bool ProcessRewardCoupon(InCouponData argCouponData)
		{
			if (argCouponData == null)
				return false;

			if (argCouponData.RewardType1 > 0 && argCouponData.RewardAmount1 > 0)
				NUserManager.AddMoney((CURRENCY)argCouponData.RewardType1, argCouponData.RewardAmount1, "클라이언트쿠폰");
			if (argCouponData.RewardType2 > 0 && argCouponData.RewardAmount2 > 0)
				NUserManager.AddMoney((CURRENCY)argCouponData.RewardType2, argCouponData.RewardAmount2, "클라이언트쿠폰");
			if (argCouponData.RewardType3 > 0 && argCouponData.RewardAmount3 > 0)
				NUserManager.AddMoney((CURRENCY)argCouponData.RewardType3, argCouponData.RewardAmount3, "클라이언트쿠폰");

			return true;
		}

		/// <summary> 쿠폰 첨부 보상 </summary>
		protected override void ProcessAttachment(IAttachment newAttachment)
		{
			if (newAttachment == null)
				return;

			var amount = NMailManager.GetCurrencyAmount(newAttachment);

			NUserManager.AddMoney(amount, "파이어베이스쿠폰");
		}

		#endregion
	}

}
