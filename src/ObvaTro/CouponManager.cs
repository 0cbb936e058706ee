/*
 * Redeems coupon codes on the client. ReqUseCoupon rejects a code already recorded as used.
 * Otherwise it looks the code up with the used group IDs passed to InCouponData.GetValidCoupon. On
 * a hit, RewardCoupon grants the reward, records the group and raises onCouponRewarded, and then
 * the code itself is recorded. A derived MonoBehaviour registers its ProcessRewardCoupon into the
 * shared funcRewardCoupon while it exists.
 */
namespace ObvaTro
{
  using System;
  using System.Collections.Generic;

  using UnityEngine;

  using CloudOnce;

  using FenbeTia;
  
  public abstract class CouponManager : MonoBehaviour
  {
    #region 에러
    public enum ERROR
    {
      NOT_INITIALIZED,
      NOT_EXIST,
      EXPIRED,
      REWARDED,
      REWARDED_GROUP
    }
    #endregion

#region Client
    /// <summary>
    /// Both lists use Latest persistence and start from empty lists as their defaults.
    /// </summary>
    public static CloudData<List<int>> s_usedClientGroups = new CloudData<List<int>>("CLOUD_USED_CLIENT_GROUP", PersistenceType.Latest, default, new List<int>());
    public static CloudData<List<string>> s_usedClientCoupons = new CloudData<List<string>>("CLOUD_USED_CLIENT_COUPON", PersistenceType.Latest, default, new List<string>());

    public static List<int> usedClientGroups => s_usedClientGroups.value;
    public static List<string> usedClientCoupons => s_usedClientCoupons.value;
    #endregion
    #region 인게임 쿠폰
    public static EventEx.Type<string, ERROR> onCouponFailed;
    public static EventEx.Type<string, InCouponData> onCouponRewarded;
    #endregion

    static EventEx.TypeCheck<bool, InCouponData> funcRewardCoupon;

    #region Unity 이벤트 함수
    private void OnDestroy() {
      funcRewardCoupon.Delete(ProcessRewardCoupon);
    }

    private void Awake() {
      // Awake registers this instance's handler into the static slot and OnDestroy deletes it, so
      // the slot follows the lifetime of the instance.
      funcRewardCoupon.Set(ProcessRewardCoupon);
    }
    #endregion

    protected abstract bool ProcessRewardCoupon(InCouponData argCouponData);
    
    protected virtual void ProcessAttachment(IAttachment newAttachment) {
      if(newAttachment == null) {
        return;
      }
    }

    #region 쿠폰 사용
    public static void ReqUseCoupon(string argCoupon) {
      if(usedClientCoupons.Contains(argCoupon)) {
        onCouponFailed.Call(argCoupon, ERROR.REWARDED);
      } 
      else {
        // The lookup receives the group IDs already used.
        InCouponData validCoupon = InCouponData.GetValidCoupon(argCoupon, usedClientGroups);
        if(validCoupon != null) {
          if(RewardCoupon(argCoupon, validCoupon)) {
            // The code is recorded and saved only when the reward succeeded, so a failed reward
            // leaves the code usable.
            s_usedClientCoupons.value.Add(argCoupon);
            s_usedClientCoupons.SaveLocal();
          }
        } else {
          // A second lookup with null in place of the used groups tells the two failures apart. If
          // it finds the coupon, the report is REWARDED_GROUP; otherwise it is NOT_EXIST.
          validCoupon = InCouponData.GetValidCoupon(argCoupon, null);
          if(validCoupon != null) {
            onCouponFailed.Call(argCoupon, ERROR.REWARDED_GROUP);
          } else {
            onCouponFailed.Call(argCoupon, ERROR.NOT_EXIST);
          }
        }
      }
    }

    static bool RewardCoupon(string argID, InCouponData argCoupon) {
      // If NCouponManager rejects the reward, nothing is recorded and no event is raised.
      if(NCouponManager.ProcessReward(argCoupon) == false) {
        return false;
      }

      // The group is saved before the caller records the code, so a later code from the same group
      // fails the first lookup.
      s_usedClientGroups.value.Add(argCoupon.groupID);
      s_usedClientGroups.SaveLocal();

      onCouponRewarded.Call(argID, argCoupon);
      
      return true;  
    }
    #endregion
  }
}
