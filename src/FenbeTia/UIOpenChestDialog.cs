/*
 * Plays the reveal sequence after a shop gacha purchase or an equipment merge. Start subscribes to
 * NShopManager.onBuyRewarded and NItemManager.onItemMergeSuccess, and each handler does the same
 * setup: it picks a grade table, builds one UIOpenChestSlot per reward, spawns a chest prefab
 * chosen by the best reward and opens the popup. OnChestAnimationCompleted reveals the first card.
 * Each OnClickBackground then skips the running dialog clip, reveals the next card, or, once every
 * card has been shown, lays all slots out together. ClearPlay resets the progress fields
 * (_nextGoodsSlotIndex and the three flags) at the start of every play. Opening swaps the UI
 * camera's orthographic size and sets Time.timeScale to 1; closing destroys what was spawned,
 * restores both and runs the stored close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using ObvaTro;
using DG.Tweening;

namespace FenbeTia
{
	public class UIOpenChestDialog : UIPopupGlobal<UIOpenChestDialog>
	{
		/// <summary>
		/// One inspector-configured grade row: a reward whose grade value is at least condition
		/// uses this row's chest prefab, reveal effect, dialog clip, sound and amount-text color;
		/// GetGradeData expects the rows ordered by ascending condition.
		/// </summary>
		[Serializable]
		public struct GradeData
		{
			[SerializeField] private int m_iGradeCondition;
			[SerializeField] private GameObject m_prefabChest;
			[SerializeField] private GameObject m_prefabEffect;
			[SerializeField] private string m_szAniName;
			[SerializeField] private string m_szSoundPath;
			[SerializeField] private Color m_color;

			public int condition { get { return m_iGradeCondition; } }
			public GameObject prefabChest { get { return m_prefabChest; } }
			public GameObject prefabEffect { get { return m_prefabEffect; } }
			public string animationName { get { return m_szAniName; } }
			public string soundPath { get { return m_szSoundPath; } }
			public Color color { get { return m_color; } }
		}

		/// <summary>
		/// When the purchased product has this id and the SHOP_ID_EXTRA_SALES row exists in the
		/// shop table, retry buys SHOP_ID_EXTRA_SALES at that row's price instead.
		/// </summary>
		private const int SHOP_ID_ORIGINAL = 9001002;
		public const int SHOP_ID_EXTRA_SALES = 9001009;

		/// <summary>
		/// Orthographic size given to UIEventManager.uiCamera while the dialog is open; the
		/// previous size is recorded once in Awake and written back on close.
		/// </summary>
		[SerializeField] private float m_fCameraSize = 280f;

		[SerializeField] private Text m_txtChestCount;

		[SerializeField] private Animation m_animation;

		[SerializeField] private Transform m_tfChest;

		/// <summary>
		/// Slot template; each built slot starts under m_tfGoodsSlot, is moved to m_tfCurrentSlot
		/// while it is the revealed card, and is moved to a line transform by ShowAllCards.
		/// </summary>
		[SerializeField] private UIOpenChestSlot m_prefabSlot;
		[SerializeField] private Transform m_tfGoodsSlot;
		[SerializeField] private Transform m_tfGoodsSlot_Line01;
		[SerializeField] private Transform m_tfGoodsSlot_Line02;
		[SerializeField] private Transform m_tfGoodsSlot_LineSingle;
		[SerializeField] private Transform m_tfCurrentSlot;
		[SerializeField] private Transform m_tfContents;
		/// <summary>
		/// Unit card rewards are graded by card amount, equipment by its EQUIP_GRADE value.
		/// </summary>
		[SerializeField] private GradeData[] m_gradeUnitCards;
		[SerializeField] private GradeData[] m_gradeItemChests;

		[SerializeField] private GameObject m_objCloseButton;
		[SerializeField] private GameObject m_objRetryButton;
		[SerializeField] private UICurrencyAmount m_uiPriceRetry;
		[SerializeField] private GameObject m_objExtraSales;

		private GameObject m_objChest;
		private Animation m_aniChest;

		private List<UIOpenChestSlot> m_lstChestSlots = new List<UIOpenChestSlot>();
		/// <summary>
		/// Both callbacks are replaced by each play; Close and CloseSilently both call m_onClose.
		/// </summary>
		private EventEx.Type m_onRetry;
		private EventEx.Type m_onClose;

		private float m_fBackupCameraSize;
		/// <summary>
		/// Grade table ShowNextCard uses for the slot being revealed, set by the Play methods.
		/// </summary>
		private GradeData[] m_curGradeData;
		private UIOpenChestSlot m_curSlot;
		private GameObject m_curEffect;

		private SoundObject m_soundNextCard;

		/// <summary>
		/// Index of the next slot to reveal, which is also the number already revealed;
		/// OnClickBackground calls ShowAllCards once it reaches m_lstChestSlots.Count.
		/// </summary>
		private int _nextGoodsSlotIndex;
		private bool _chestAnimationCompleted;
		private bool _allAnimationStart;
		private bool _allAnimationCompleted;

		/// <summary>
		/// Walks the table from the last row down and returns the first row whose condition does
		/// not exceed argCondition. With conditions 0, 5, 10 and argCondition 7, row 10 fails and
		/// row 5 is returned. A null table, or a value below every condition, gives a default
		/// GradeData whose prefabs are null, so no chest or effect is spawned.
		/// </summary>
		private GradeData GetGradeData(GradeData[] argGrades, int argCondition)
		{
			if(argGrades != null)
			{
				for(int i = argGrades.Length - 1; i >= 0; i--)
				{
					if(argCondition >= argGrades[i].condition)
					{
						return argGrades[i];
					}
				}
			}
			return new GradeData();
		}

		/// <summary>
		/// Destroys every non-null slot object and empties the list; runs before each rebuild and
		/// on close.
		/// </summary>
		private void ClearChestSlots()
		{
			for(int i = 0, length = m_lstChestSlots.Count; i < length; i++)
			{
				if(m_lstChestSlots[i] == null)
				{
					continue;
				}
				Destroy(m_lstChestSlots[i].gameObject);
			}
			m_lstChestSlots.Clear();
		}

		/// <summary>
		/// Only UNIT_CARD rewards get a slot, so the slot count can be lower than argRewards.Count
		/// and other reward types are not part of the reveal.
		/// </summary>
		private void BuildChestSlots(List<RewardData> argRewards)
		{
			ClearChestSlots();
			if(m_prefabSlot == null)
			{
				return;
			}
			if(argRewards == null)
			{
				return;
			}
			for(int i = 0, length = argRewards.Count; i < length; i++)
			{
				if(argRewards[i].type != REWARD_TYPE.UNIT_CARD)
				{
					continue;
				}
				var slot = Instantiate(m_prefabSlot, m_tfGoodsSlot);
				if(slot == null)
				{
					continue;
				}
				slot.Initialize(argRewards[i]);
				m_lstChestSlots.Add(slot);
			}
		}

		/// <summary>
		/// Equipment counterpart of the reward overload; null entries get no slot.
		/// </summary>
		private void BuildChestSlots(List<UserEquipItem> argRewards)
		{
			ClearChestSlots();
			if(m_prefabSlot == null)
			{
				return;
			}
			if(argRewards == null)
			{
				return;
			}
			for(int i = 0, length = argRewards.Count; i < length; i++)
			{
				if(argRewards[i] == null)
				{
					continue;
				}
				var slot = Instantiate(m_prefabSlot, m_tfGoodsSlot);
				if(slot == null)
				{
					continue;
				}
				slot.Initialize(argRewards[i]);
				m_lstChestSlots.Add(slot);
			}
		}

		/// <summary>
		/// Single-slot variant used for a merge result.
		/// </summary>
		private void BuildChestSlot(UserEquipItem argItem)
		{
			ClearChestSlots();
			if(m_prefabSlot == null)
			{
				return;
			}
			if(argItem == null)
			{
				return;
			}
			var slot = Instantiate(m_prefabSlot, m_tfGoodsSlot);
			if(slot == null)
			{
				return;
			}
			slot.Initialize(argItem);
			m_lstChestSlots.Add(slot);
		}

		/// <summary>
		/// Replaces the current chest with a fresh instance at the local origin of m_tfChest and
		/// caches its Animation, so the Play methods and ShowNextCard can trigger its Open and
		/// Click clips.
		/// </summary>
		private void BuildChest(GameObject argPrefab)
		{
			ClearChest();
			if(argPrefab == null)
			{
				return;
			}
			m_objChest = Instantiate(argPrefab);
			if(m_objChest == null)
			{
				return;
			}
			var tf = m_objChest.transform;
			if(m_tfChest != null)
			{
				tf.SetParent(m_tfChest);
			}
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;

			m_aniChest = m_objChest.GetComponent<Animation>();
		}

		private void ClearChest()
		{
			if(m_objChest != null)
			{
				Destroy(m_objChest);
			}
			m_objChest = null;
			m_aniChest = null;
		}

		/// <summary>
		/// Resets reveal progress, so OnClickBackground ignores clicks until
		/// OnChestAnimationCompleted sets _chestAnimationCompleted again.
		/// </summary>
		private void ClearPlay()
		{
			_nextGoodsSlotIndex = 0;
			_chestAnimationCompleted = false;
			_allAnimationStart = false;
			_allAnimationCompleted = false;

			if(m_txtChestCount != null)
			{
				m_txtChestCount.text = string.Empty;
			}
		}

		/// <summary>
		/// Unlike the item paths, this path clears the close callback. With null rewards it returns
		/// after this reset without building slots or opening the dialog.
		/// </summary>
		private void PlayUnitCard(NShopData argShopData, List<RewardData> argTreasureRewards)
		{
			ClearPlay();

			m_curGradeData = m_gradeUnitCards;
			m_onClose.DeleteAll();

			if(argTreasureRewards == null)
			{
				return;
			}

			// The slot row and close button stay hidden until ShowAllCards, and the slots are
			// built inside the hidden row.
			m_tfGoodsSlot.SafeSetActive(false);
			m_objCloseButton.SafeSetActive(false);
			BuildChestSlots(argTreasureRewards);

			// The chest is chosen by the largest card amount among UNIT_CARD rewards: amounts 3,
			// 10 and 5 give 10, so the highest row whose condition is at most 10 supplies the
			// prefab.
			var iMaxAmount = 0;
			foreach(var treasureReward in argTreasureRewards)
			{
				if(treasureReward.type != REWARD_TYPE.UNIT_CARD || treasureReward.rewardAmount <= iMaxAmount)
				{
					continue;
				}
				iMaxAmount = (int)treasureReward.rewardAmount;
			}
			var grade = GetGradeData(m_gradeUnitCards, iMaxAmount);
			BuildChest(grade.prefabChest);

			// Opening applies the dialog camera size and sets Time.timeScale to 1 before the chest
			// and dialog clips start.
			Open();

			m_tfChest.SafeSetActive(true);
			if(m_aniChest != null)
			{
				m_aniChest.Play("Open");
			}
			if(m_animation != null)
			{
				m_animation.Play("OpenChestDialog_OpenChest");
			}
		}

		private void PlayItemChest(NShopData argShopData, List<UserEquipItem> argItemRewards)
		{
			ClearPlay();

			m_curGradeData = m_gradeItemChests;
			// After the popup closes, the inventory is requested open.
			m_onClose.Set(()=> { UIInventory.RequestOpen(); });

			if(argItemRewards == null)
			{
				return;
			}

			m_tfGoodsSlot.SafeSetActive(false);
			m_objCloseButton.SafeSetActive(false);
			BuildChestSlots(argItemRewards);

			// The chest follows the highest EQUIP_GRADE among the rewards that have an
			// EquipItemData row; null items and items with no row are ignored, which leaves NONE
			// if none match.
			var eMaxGrade = EQUIP_GRADE.NONE;
			foreach(var itemReward in argItemRewards)
			{
				var equipItemData = itemReward != null ? EquipItemData.GetTableData(itemReward.equipID) : null;
				if(equipItemData == null || equipItemData.grade <= eMaxGrade)
				{
					continue;
				}
				eMaxGrade = equipItemData.grade;
			}
			var grade = GetGradeData(m_gradeItemChests, (int)eMaxGrade);
			BuildChest(grade.prefabChest);

			Open();

			m_tfChest.SafeSetActive(true);
			if(m_aniChest != null)
			{
				m_aniChest.Play("Open");
			}
			if(m_animation != null)
			{
				m_animation.Play("OpenChestDialog_OpenChest");
			}
		}

		private void PlayMergeItem(UserEquipItem argMergeItem)
		{
			ClearPlay();

			m_curGradeData = m_gradeItemChests;
			if(argMergeItem == null)
			{
				return;
			}
			// On close the merged item gets its new-item effect in UIItemManage, but only if that
			// window is open at that moment.
			m_onClose.Set(()=> {
				if(UIItemManage.instance != null && UIItemManage.instance.isOpend)
				{
					UIItemManage.instance.PlayNewEffect(argMergeItem.uniqueID);
				}
			});

			m_tfGoodsSlot.SafeSetActive(false);
			m_objCloseButton.SafeSetActive(false);
			BuildChestSlot(argMergeItem);

			var eGrade = EQUIP_GRADE.NONE;
			var equipItemData = EquipItemData.GetTableData(argMergeItem.equipID);
			if(equipItemData != null)
			{
				eGrade = equipItemData.grade;
			}
			var grade = GetGradeData(m_gradeItemChests, (int)eGrade);
			BuildChest(grade.prefabChest);

			Open();

			m_tfChest.SafeSetActive(true);
			if(m_aniChest != null)
			{
				m_aniChest.Play("Open");
			}
			if(m_animation != null)
			{
				m_animation.Play("OpenChestDialog_OpenChest");
			}
		}

		/// <summary>
		/// Returns the name of the first state of m_animation reported as playing, or an empty
		/// string when none is playing or the component is missing.
		/// </summary>
		private string GetPlayingAnimationName()
		{
			if(m_animation != null)
			{
				foreach(AnimationState state in m_animation)
				{
					if(m_animation.IsPlaying(state.name))
					{
						return state.name;
					}						
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Puts the revealed slot back under m_tfGoodsSlot, hidden and reset, so ShowAllCards can
		/// later place it with the others.
		/// </summary>
		private void ClearCurrentSlot()
		{
			if(m_curSlot == null)
			{
				return;
			}
			if(m_tfGoodsSlot != null)
			{
				m_curSlot.transform.SetParent(m_tfGoodsSlot);
			}
			m_curSlot.transform.localScale = Vector3.one;
			m_curSlot.transform.localPosition = Vector3.zero;
			m_curSlot.gameObject.SetActive(false);
			m_curSlot = null;
		}

		/// <summary>
		/// Shows argSlot under m_tfCurrentSlot after putting the previous slot back. If
		/// m_tfCurrentSlot is null, no slot becomes current and ShowNextCard skips grading.
		/// </summary>
		private void SetCurrentSlot(UIOpenChestSlot argSlot)
		{
			ClearCurrentSlot();
			if(argSlot == null)
			{
				return;
			}
			if(m_tfCurrentSlot == null)
			{
				return;
			}
			argSlot.transform.SetParent(m_tfCurrentSlot);
			argSlot.transform.localScale = Vector3.one;
			argSlot.transform.localPosition = Vector3.zero;
			argSlot.gameObject.SetActive(true);
			m_curSlot = argSlot;
		}		

		private void ClearCurrentEffect()
		{
			if(m_curEffect == null)
			{
				return;
			}
			Destroy(m_curEffect);
			m_curEffect = null;
		}


		/// <summary>
		/// Spawns the grade effect under m_tfContents, or under m_objRoot when that is unassigned;
		/// a null prefab only removes the old effect.
		/// </summary>
		private void SetCurrentEffect(GameObject argPrefab)
		{
			ClearCurrentEffect();
			if(argPrefab == null)
			{
				return;
			}
			m_curEffect = Instantiate(argPrefab, m_tfContents != null ? m_tfContents : m_objRoot.transform);
			m_curEffect.name = "OpenChestCard";
		}

		/// <summary>
		/// Reveals the slot at _nextGoodsSlotIndex. It grades the slot with m_curGradeData, spawns
		/// that grade's effect, plays its dialog clip and sound, plays the chest's Click clip and
		/// then advances the index. If no slot becomes current, the clip name and sound path stay
		/// empty and no new effect is spawned.
		/// </summary>
		private void ShowNextCard()
		{
			SetCurrentSlot(m_lstChestSlots.SafeGetAt(_nextGoodsSlotIndex));
			var szAniName = string.Empty;
			var szSoundPath = string.Empty;
			if(m_curSlot != null && m_curGradeData != null)
			{
				var grade = GetGradeData(m_curGradeData, m_curSlot.gradeCondition);
				m_curSlot.SetGrade(grade);
				SetCurrentEffect(grade.prefabEffect);
				szAniName = grade.animationName;
				szSoundPath = grade.soundPath;
			}

			gameObject.SetActive(false);
			gameObject.SetActive(true);
			if(m_animation != null && !String.IsNullOrEmpty(szAniName))
			{
				m_animation.Play(szAniName);
			}
			if(m_aniChest != null)
			{
				m_aniChest.Play("Click");
			}
			// The sound is kept so that a background click can stop it when it skips the clip.
			m_soundNextCard = NSoundManager.ReqPlayEffectSolo(szSoundPath);

			_nextGoodsSlotIndex++;
			if(m_txtChestCount != null)
			{
				// Shows how many cards remain: with 5 slots the index is 1 after the first reveal
				// and the text reads 4; after the last reveal the text is cleared.
				var iCount = m_lstChestSlots.Count - _nextGoodsSlotIndex;
				if(iCount > 0)
				{
					m_txtChestCount.text = iCount.ToString();
				}
				else
				{
					m_txtChestCount.text = String.Empty;
				}
			}
		}

		/// <summary>
		/// Runs once per play, guarded by _allAnimationStart; it removes the single-card effect and
		/// lays every slot out at once.
		/// </summary>
		private void ShowAllCards()
		{
			if(_allAnimationStart)
			{
				return;
			}
			_allAnimationStart = true;

			ClearCurrentEffect();
			NSoundManager.ReqPlayEffectSolo("SFX_GainChestCard");

			var fScale = 1f;
			var length = m_lstChestSlots.Count;
			// More than 6 slots are split over two rows when both row transforms exist. Even
			// indices go to Line01 and odd ones to Line02, so 7 slots give rows of 4 and 3, and
			// both rows are scaled to 0.8.
			if(length > 6 && m_tfGoodsSlot_Line01 != null && m_tfGoodsSlot_Line02 != null)
			{
				for(int i = 0; i < length; i++)
				{
					if(m_lstChestSlots[i] == null)
					{
						continue;;
					}
					m_lstChestSlots[i].gameObject.SetActive(true);
					var tfTarget = i % 2 == 0 ? m_tfGoodsSlot_Line01 : m_tfGoodsSlot_Line02;
					var tfChild = m_lstChestSlots[i].transform;
					tfChild.SetParent(tfTarget);
					tfChild.localScale = Vector3.one;
					tfChild.localPosition = Vector3.zero;
				}
				fScale = 0.8f;
				m_tfGoodsSlot_Line01.localScale = Vector3.one * fScale;
				m_tfGoodsSlot_Line02.localScale = Vector3.one * fScale;
			}
			else if(m_tfGoodsSlot_LineSingle != null)
			{
				for(int i = 0; i < length; i++)
				{
					if(m_lstChestSlots[i] == null)
					{
						continue;;
					}
					m_lstChestSlots[i].gameObject.SetActive(true);
					var tfChild = m_lstChestSlots[i].transform;
					tfChild.SetParent(m_tfGoodsSlot_LineSingle);
					tfChild.localScale = Vector3.one;
					tfChild.localPosition = Vector3.zero;
				}
				// Fewer slots are drawn larger and further apart: 4 slots give scale 0.9 + 2 × 0.1
				// = 1.1 and spacing 25 + 2 × 15 = 55, while 6 slots give 0.9 and 25.
				fScale = 0.9f + (6 - length) * 0.1f;
				m_tfGoodsSlot_LineSingle.localScale = Vector3.one * fScale;

				var iSpacing = 25 + (6 - length) * 15;
				var hlg = m_tfGoodsSlot_LineSingle.GetComponent<HorizontalLayoutGroup>();
				if(hlg != null)
				{
					hlg.spacing = iSpacing;
				}
			}

			m_tfChest.SafeSetActive(false);
			m_objCloseButton.SafeSetActive(true);
			if(m_tfGoodsSlot != null)
			{
				m_tfGoodsSlot.gameObject.SetActive(true);
				m_tfGoodsSlot.localScale = Vector3.one * 0.2f;
				// The whole row pops from 0.2 to full size over 0.5 seconds with an OutBack ease,
				// and _allAnimationCompleted is set when the tween finishes.
				var seq = DOTween.Sequence().Append(m_tfGoodsSlot.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
				seq.OnComplete(()=>
				{
					_allAnimationCompleted = true;
				});
				seq.Play();
			}
		}

		public override void Open(EventEx.On onClose = null)
		{
			base.Open(onClose);
			SetCameraSize();

			Time.timeScale = 1f;
		}

		/// <summary>
		/// Tears down everything a play spawned, restores the camera size recorded in Awake and the
		/// game speed through TimeManager, then runs the close callback set by the last play.
		/// </summary>
		public override void Close()
		{
			base.Close();
			ClearCurrentEffect();
			ClearCurrentSlot();
			ClearChest();
			ClearChestSlots();
			RestoreCameraSize();
			TimeManager.ApplyGameSpeed();

			m_onClose.Call();
		}

		/// <summary>
		/// Same teardown as Close, after the base class's silent close; Start uses it to hide the
		/// dialog at launch.
		/// </summary>
		public override void CloseSilently()
		{
			base.CloseSilently();
			ClearCurrentEffect();
			ClearCurrentSlot();
			ClearChest();
			ClearChestSlots();
			RestoreCameraSize();
			TimeManager.ApplyGameSpeed();

			m_onClose.Call();
		}

		public void OnChestAnimationBoxOpened()
		{

		}

		/// <summary>
		/// Marks the chest as opened, which enables background clicks, and reveals the first card.
		/// </summary>
		public void OnChestAnimationCompleted()
		{
			_chestAnimationCompleted = true;
			ShowNextCard();
		}

		public void OnCardAnimationCompleted()
		{

		}

		/// <summary>
		/// Ignored before the chest animation ends and once the all-cards layout has started. If a
		/// dialog clip is playing, the click jumps it to its last frame and stops the reveal sound;
		/// otherwise it reveals the next card, or all cards after the last one.
		/// </summary>
		public void OnClickBackground()
		{
			if(!_chestAnimationCompleted || _allAnimationStart)
			{
				return;
			}

			if(m_animation != null && m_animation.isPlaying)
			{
				var szState = GetPlayingAnimationName();
				m_animation[szState].normalizedTime = 1f;
				if(m_soundNextCard != null)
				{
					m_soundNextCard.Stop();
				}
			}
			else if(m_lstChestSlots.Count > _nextGoodsSlotIndex)
			{
				ShowNextCard();
			}
			else
			{
				ShowAllCards();
			}
		}

		public void OnClickRetry()
		{
			m_onRetry.Call();
		}

		/// <summary>
		/// Sets up the retry button, then starts the matching reveal. A null shop entry hides retry
		/// and plays nothing. Purchasability is checked on the purchased entry, not on the
		/// substituted one. The retry callback captures the chosen shop id and closes the dialog if
		/// ReqBuyProduct returns false.
		/// </summary>
		private void OnBuyRewarded(NShopData argShopData, CurrencyAmount[] argCurrencyRewards, List<RewardData> argTreasureRewards, List<UserEquipItem> argItemRewards)
		{
			if(argShopData == null)
			{
				m_objRetryButton.SafeSetActive(false);
				m_onRetry.DeleteAll();
				return;
			}

			bool bExtraSales = false;
			var iShopID = argShopData.Id;
			var price = argShopData.price;
			if(iShopID == SHOP_ID_ORIGINAL)
			{
				var _shopData = NShopData.GetTableData(SHOP_ID_EXTRA_SALES);
				if(_shopData != null)
				{
					iShopID = SHOP_ID_EXTRA_SALES;
					bExtraSales = true;
					price = _shopData.price;
				}
			}
			else if(iShopID == SHOP_ID_EXTRA_SALES)
			{
				bExtraSales = true;
			}

			if(NShopManager.IsPurchasableNow(argShopData))
			{
				m_objExtraSales.SafeSetActive(bExtraSales);
				m_objRetryButton.SafeSetActive(true);
				m_onRetry.Set(()=> 
				{
					if(!NShopManager.ReqBuyProduct(iShopID))
					{
						ReqClose();
					}
				});

				if(m_uiPriceRetry != null)
				{
					m_uiPriceRetry.SetAmount(price);
				}
			}
			else
			{
				m_objRetryButton.SafeSetActive(false);
				m_onRetry.DeleteAll();
			}

			// The GACHA tab or the extra-sales id plays unit cards and ITEM_GACHA plays equipment;
			// other tabs start no reveal.
			if(argShopData.shopTab == SHOP_TAB.GACHA || argShopData.Id == SHOP_ID_EXTRA_SALES)
			{
				PlayUnitCard(argShopData, argTreasureRewards);
			}
			else if(argShopData.shopTab == SHOP_TAB.ITEM_GACHA)
			{
				PlayItemChest(argShopData, argItemRewards);
			}
		}

		/// <summary>
		/// Merges never offer a retry, and a null item is ignored.
		/// </summary>
		private void OnItemMergeSuccess(UserEquipItem argMergeItem)
		{
			if(argMergeItem == null)
			{
				return;
			}
			m_objRetryButton.SafeSetActive(false);
			m_onRetry.DeleteAll();
			PlayMergeItem(argMergeItem);
		}

		/// <summary>
		/// Removes the subscriptions added in Start.
		/// </summary>
		protected override void OnDestroy()
		{
			NShopManager.onBuyRewarded.Delete(OnBuyRewarded);
			NItemManager.onItemMergeSuccess.Delete(OnItemMergeSuccess);
			base.OnDestroy();
		}

		/// <summary>
		/// Records the UI camera size before any Open changes it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			BackupCameraSize();
		}

		/// <summary>
		/// Subscribes to purchase and merge results, then hides the dialog until one arrives.
		/// </summary>
		private void Start()
		{
			NShopManager.onBuyRewarded.Add(OnBuyRewarded);
			NItemManager.onItemMergeSuccess.Add(OnItemMergeSuccess);
			CloseSilently();
		}

		private void BackupCameraSize()
		{
			var cam = UIEventManager.uiCamera;
			if(cam != null)
			{
				m_fBackupCameraSize = cam.orthographicSize;
			}
		}

		private void SetCameraSize()
		{
			var cam = UIEventManager.uiCamera;
			if(cam != null)
			{
				cam.orthographicSize = m_fCameraSize;
			}
		}

		private void RestoreCameraSize()
		{
			var cam = UIEventManager.uiCamera;
			if(cam != null)
			{
				cam.orthographicSize = m_fBackupCameraSize;
			}
		}
	}
}
