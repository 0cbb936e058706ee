/*
 * Shows one storage currency's panel: its level bonus, income, stored amount against capacity,
 * level-up price and a level-up indicator. Start subscribes to storage, income and level-up events
 * and to the gold and initialization observables, and OnDestroy removes the same set.
 * OnUserInitialized fills the whole panel from the conquest manager, while later callbacks refresh
 * only the parts they affect. UpdateLevel must set capacity and price before the slider and
 * indicator read them.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UIStorage : MonoBehaviour
    {
        #region Serialize Fileds
        /// <summary>
        /// Selects the currency this panel shows; every callback ignores data for any other
        /// currency.
        /// </summary>
        [SerializeField] private CURRENCY m_eType;

        [SerializeField] private Text m_txtName;
        [SerializeField] private Text m_txtLevel;

        [SerializeField] private UICurrencyAmount m_uiIncome;

        [SerializeField] private Text m_txtStorage;
        [SerializeField] private Text m_txtStorageMax;
        [SerializeField] private Slider m_sliderStorage;

        [SerializeField] private UICurrencyAmount m_uiLevelUpPrice;

        [SerializeField] private GameObject m_objMaxLevel;
        [SerializeField] private GameObject m_objButtonLvUp;
        [SerializeField] private GameObject m_objIndicator;
        #endregion

        #region Values
        /// <summary>
        /// These cached values let the slider and indicator be recomputed when only one input
        /// changes.
        /// </summary>
        double m_storageAmount;
        double m_maxCapacity;
        double m_levelUpPrice;
        #endregion

        #region Update UI Methods
        void UpdateLevel(int argLevel)
        {
            if (m_txtLevel != null)
            {
                // Level 1 shows no text, and level 3 shows "+2".
                var parseValue = argLevel - 1;
                if (parseValue > 0)
                    m_txtLevel.text = $"+{parseValue}";
                else
                    m_txtLevel.text = string.Empty;
            }

            // Both values are reset so that a level with no table data leaves capacity and price
            // at 0, and the slider then reads 0.
            m_levelUpPrice = 0;
            m_maxCapacity = 0;
            var tableData = (NStorageData)NStorageData.GetTableData(argLevel);
            if (tableData != null)
            {
                m_levelUpPrice = tableData.GetLevelUpPrice(m_eType);
                m_maxCapacity = tableData.GetMaxStorage(m_eType);
            }

            if (m_uiLevelUpPrice != null)
                m_uiLevelUpPrice.SetAmount(CURRENCY.GOLD, m_levelUpPrice);

            if (m_txtStorageMax != null)
                m_txtStorageMax.text = $"/{m_maxCapacity.ToStringWithComma()}";

            // If the next level has no positive max storage, the max-level marker is shown in
            // place of the level-up button.
            var isMaxLevel = NStorageData.GetMaxStorage(m_eType, argLevel + 1) <= 0d;
            m_objMaxLevel.SafeSetActive(isMaxLevel);
            m_objButtonLvUp.SafeSetActive(!isMaxLevel);

            // These calls come after the table lookup because both read the new capacity and
            // price.
            UpdateSlider();
            UpdateLevelUpIndicator(NUserManager.userGold);
        }

        void UpdateStorage(System.Collections.Generic.List<CurrencyAmount> argDiff)
        {
            if (argDiff == null)
                return;

            // The amount is fetched again from the manager only when this currency appears in the
            // diff; the diff values themselves are not used.
            bool bContains = false;
            foreach (var x in argDiff)
            {
                if (x.type == m_eType)
                {
                    bContains = true;
                    break;
                }
            }

            if (bContains)
            {
                // 변화된 재화가 Storage라면 
                var amount = NConquestManager.GetStorageAmount(m_eType);
                SetStorage(amount);
            }
        }

        void SetStorage(double argAmount)
        {
            m_storageAmount = argAmount;

            if (m_txtStorage != null)
                m_txtStorage.text = argAmount.ToStringWithComma();

            UpdateSlider();
        }

        void SetIncome(double argIncome)
        {
            if (m_uiIncome != null)
                m_uiIncome.SetAmount(m_eType, argIncome);
        }

        /// <summary>
        /// Shows the fill ratio; for example, 250 stored with a capacity of 1000 sets the slider to
        /// 0.25.
        /// </summary>
        void UpdateSlider()
        {
            if (m_sliderStorage == null)
                return;

            // A capacity of 0, such as for a level with no table data, would otherwise divide by
            // zero.
            if (m_maxCapacity > 0)
            {
                m_sliderStorage.value = (float)(m_storageAmount / m_maxCapacity);
            }
            else
            {
                m_sliderStorage.value = 0;
            }
        }

        /// <summary>
        /// 레벨업 알림 상태 업데이트
        /// </summary>
        void UpdateLevelUpIndicator(double argUserGold)
        {
            // The indicator is lit only when gold covers the price and capacity is still below the
            // manager's limit. For example, with price 500, gold 600, capacity 1000 and limit 2000
            // it is on, and with gold 400 it is off.
            bool indicator = false;

            if (m_levelUpPrice <= argUserGold)
            {
                double levelUpLimit = NConquestManager.GetStorageCapacityLimit(m_eType);
                indicator = m_maxCapacity < levelUpLimit;
            }

            if (m_objIndicator != null)
                m_objIndicator.SetActive(indicator);
        }
        #endregion

        #region Action Event Handler
        /// <summary>
        /// Only sends the request; the panel updates later, when onLevelUp calls
        /// OnUserStorageLevelUp.
        /// </summary>
        public void OnClickLevelUp()
        {
            NConquestManager.ReqStorageLevelUp(m_eType);
        }
        #endregion

        #region Callback Method
        void OnUserStorageLevelUp(UserStorage argStorage)
        {
            if (argStorage == null)
                return;

            // onLevelUp is shared by all storages, so each panel handles only its own type.
            if (argStorage.type != m_eType)
                return;

            UpdateLevel(argStorage.level);
        }

        void OnChangedConquestIncome(CURRENCY argCurrency, double argIncome)
        {
            if (argCurrency != m_eType)
                return;

            SetIncome(argIncome);
        }

        void OnConquestStorage(System.Collections.Generic.List<CurrencyAmount> argAmounts)
        {
            UpdateStorage(argAmounts);
        }

        void OnCollectStorage(System.Collections.Generic.List<CurrencyAmount> argAmounts, bool argDouble)
        {
            UpdateStorage(argAmounts);
        }

        void OnUserInitialized(bool argSuccess)
        {
            var userStorage = NConquestManager.GetUserStorage(m_eType);
            // Leaves the panel untouched when the manager has no storage for this currency.
            if (userStorage == null)
                return;

            UpdateLevel(userStorage.level);
            SetStorage(NConquestManager.GetStorageAmount(m_eType));
            SetIncome(NConquestManager.GetConquestIncome(m_eType));
        }

        void OnUserGold(ObvaTro.ObservableType.ObEncDouble argUserGold)
        {
            // Converts the observable value to a plain double for the price comparison.
            double parseVal = argUserGold;
            UpdateLevelUpIndicator(parseVal);
        }
        #endregion

        #region Unity Event Methods
        void OnDestroy()
        {
            // Removes every subscription made in Start so that shared events no longer call this
            // destroyed component.
            UserStorage.onLevelUp.Delete(OnUserStorageLevelUp);
            NConquestManager.onChangedConquestIncome.Delete(OnChangedConquestIncome);
            NConquestManager.onConquestStorage.Delete(OnConquestStorage);
            NConquestManager.onCollectStorage.Delete(OnCollectStorage);

            NUserManager.userGold.DelObserver(OnUserGold);
            NUserManager.isInitialized.DelObserver(OnUserInitialized);
        }

        void Start()
        {
            if (m_txtName != null)
                m_txtName.SetLocalizedText(m_eType.GetStorageName());

            UserStorage.onLevelUp.Add(OnUserStorageLevelUp);
            NConquestManager.onChangedConquestIncome.Add(OnChangedConquestIncome);
            NConquestManager.onConquestStorage.Add(OnConquestStorage);
            NConquestManager.onCollectStorage.Add(OnCollectStorage);

            NUserManager.userGold.AddObserver(OnUserGold, false);
            NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
        }
        #endregion
    }
}
