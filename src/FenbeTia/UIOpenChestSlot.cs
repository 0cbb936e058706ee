/*
 * Represents one reward tile in the chest dialog, holding either a RewardData or a UserEquipItem.
 * Initialize fills its CardSlot with a unit card or equipment view, gradeCondition gives the value
 * the dialog grades it by, and SetGrade applies that grade's color.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
	public class UIOpenChestSlot : CachedMonoBehaviour
	{
		public GameObject CardSlot;
		public Text AmountText;
		public Text TagText;
		public Image NewTag;
		public Text DuplicateText;
		public Image Curtain;
		public GameObject NewCardEffect;
		public GameObject Dust;
		public Text DustText;

		[SerializeField] private UIOpenChestSlotCard m_prefabUnitCard;
		[SerializeField] private UIOpenChestSlotItem m_prefabEquipItem;

		private RewardData m_rewardData;
		private UserEquipItem m_rewardEquipItem;

		/// <summary>
		/// Equipment returns its EquipItemData grade, or 0 when the table has no row; unit cards
		/// return their amount, so 3 cards give 3; anything else returns 0.
		/// </summary>
		public int gradeCondition
		{
			get
			{
				if(m_rewardEquipItem != null)
				{
					var data = EquipItemData.GetTableData(m_rewardEquipItem.equipID);
					if(data != null)
					{
						return (int)data.grade;
					}
				}
				else if(m_rewardData.type == REWARD_TYPE.UNIT_CARD)
				{
					return (int)m_rewardData.rewardAmount;
				}
				return 0;
			}
		}

		public RewardData rewardData { get { return m_rewardData; } }

		private void Initialize()
		{
			base.name = "GoodsSlot";
			transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Only UNIT_CARD rewards build a view; other types leave CardSlot untouched.
		/// </summary>
		public void Initialize(RewardData argRewardData)
		{
			m_rewardData = argRewardData;
			m_rewardEquipItem = null;
			Initialize();

			if(m_rewardData.type == REWARD_TYPE.UNIT_CARD)
			{
				InitUnitCard(NArtifact.GetTableData(m_rewardData.rewardID), (int)m_rewardData.rewardAmount);
			}
		}

		public void Initialize(UserEquipItem argEquipItem)
		{
			m_rewardData = RewardData.empty;
			// As long as argEquipItem is not null, gradeCondition takes the equipment branch and
			// reads its table grade.
			m_rewardEquipItem = argEquipItem;
			Initialize();

			if(m_rewardEquipItem != null)
			{
				if(CardSlot == null)
				{
					return;
				}
				UnityUtility.DestroyChildAll(CardSlot);

				if(m_prefabEquipItem == null)
				{
					return;
				}

				var unit = Instantiate(m_prefabEquipItem, CardSlot.transform);
				if(unit == null)
				{
					return;
				}
				unit.transform.localScale = Vector3.one;
				unit.transform.localPosition = Vector3.zero;
				unit.SafeSetActive(true);

				unit.SetEquipItem(argEquipItem);
				if(AmountText != null)
				{
					AmountText.text = string.Empty;
				}
			}
		}

		private void InitUnitCard(NArtifact argUnitCard, int argAmount)
		{
			if(argUnitCard == null)
			{
				return;
			}
			if(CardSlot == null)
			{
				return;
			}
			// Previous children are destroyed so that the slot holds a single card view; the
			// amount then reads x3 for 3 cards.
			UnityUtility.DestroyChildAll(CardSlot);

			if(m_prefabUnitCard == null)
			{
				return;
			}

			var card = Instantiate(m_prefabUnitCard, CardSlot.transform);
			if(card == null)
			{
				return;
			}
			card.transform.localScale = Vector3.one;
			card.transform.localPosition = Vector3.zero;
			card.SafeSetActive(true);

			card.SetUnitCard(argUnitCard);
			if(AmountText != null)
			{
				AmountText.text = string.Format("x{0}", argAmount);
			}
		}

		/// <summary>
		/// Only unit card rewards are recolored, by tinting their amount text.
		/// </summary>
		public void SetGrade(UIOpenChestDialog.GradeData argGradeData)
		{
			if(m_rewardData.type == REWARD_TYPE.UNIT_CARD )
			{
				if(AmountText != null)
				{
					AmountText.color = argGradeData.color;
				}
			}
		}
	}
}
