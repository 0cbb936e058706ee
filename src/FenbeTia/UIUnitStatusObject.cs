/*
 * A small HP bar that follows a unit. Init binds a NUnitObject, subscribes to its death and HP
 * events and offsets the bar by the unit's height. Update then moves the bar above the unit every
 * frame. OnHpChanged feeds the slider and redraws gradation ticks, one per m_fGradationUnit of HP.
 * Clear removes the subscriptions and runs from both Init and OnDestroy.
 */
using ObvaTro;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	/// <summary>
	/// 유닛이 표시할 미니 UI 객체
	/// </summary>
	public class UIUnitStatusObject : CachedMonoBehaviour
	{
		[SerializeField] private HpSlider m_uiHpSlider;

		[SerializeField] private GameObject m_objGradations;
		[SerializeField] private Image m_imgGradationImage;
		/// <summary>
		/// HP per gradation tick; a value of zero or less removes all ticks.
		/// </summary>
		[SerializeField] private float m_fGradationUnit = 10f;
		/// <summary>
		/// When positive, the tick count wraps at this value.
		/// </summary>
		[SerializeField] private int m_iMaxUnit = 10;
		
		/// <summary>
		/// The last drawn tick count; redrawing is skipped while it is unchanged.
		/// </summary>
		private int m_gradationCount = 0;

		private NUnitObject m_unitObj = null;
		private Vector3 m_posOffset = Vector3.zero;

		public virtual void Init(NUnitObject argUnitObj)
		{
			// Clear runs first, so a reused object stops listening to its previous unit.
			Clear();

			if(argUnitObj == null)
				return;

			m_unitObj = argUnitObj;
			m_unitObj.onMyDead.Add(OnDead);
			m_unitObj.onMyHpChanged.Add(OnHpChanged);
			m_posOffset = Vector3.up * m_unitObj.Height;

			transform.localRotation = Quaternion.identity;

			// The first call draws the bar from the unit's current values.
			OnHpChanged(m_unitObj.GetStatusValue(StatusType.MaxHp), m_unitObj.Hp, m_unitObj.ShieldHp);
		}

		public virtual void Clear()
		{
			if(m_unitObj == null)
				return;

			m_unitObj.onMyDead.Delete(OnDead);
			m_unitObj.onMyHpChanged.Delete(OnHpChanged);
		}

		public virtual void OnHpChanged(float argMaxHp, float argCurHp, float argShieldHp)
		{
			// The maximum grows to fit HP plus shield. For example, max 100, HP 80 and shield 40
			// give 120, so the shield fits on the bar.
			var maxHp = Math.Max(argMaxHp, argCurHp + argShieldHp);
			m_uiHpSlider.MaxHp = maxHp;
			m_uiHpSlider.Hp = argCurHp;
			m_uiHpSlider.ShieldHp = argShieldHp;
			
			UpdateGradations(m_uiHpSlider.MaxHp, m_fGradationUnit);
		}

		protected void UpdateGradations(float maxValue, float unitValue)
		{
			if (unitValue <= 0f)
			{
				m_objGradations.DestroyChildAll();
				return;
			}

			// For example, max 120 with unit 10 gives 12, and wrapping at 10 leaves 2. An exact
			// multiple of m_iMaxUnit gives 0, so no ticks are drawn.
			var unitCount = (int)(maxValue / unitValue);
			if (m_iMaxUnit > 0)
			{
				unitCount %= m_iMaxUnit;
			}

			if (m_gradationCount == unitCount)
				return;

			m_gradationCount = unitCount;
			
			m_objGradations.DestroyChildAll();
			
			if (unitCount <= 0)
			{
				return;
			}
			
			var width = m_objGradations.GetComponent<RectTransform>().rect.width;
			// Ticks are spaced width divided by count apart. The tick at i equal to count lands on
			// the width and is skipped, so width 100 with count 4 draws ticks at 25, 50 and 75.
			var x = width / m_gradationCount;

			if (x > 0)
			{
				for (int i = 1; i <= m_gradationCount; i++)
				{
					float newPos = x * i;
					if (newPos >= width)
						break;

					var gradationObject = Instantiate(m_imgGradationImage);
					gradationObject.gameObject.SetActive(true);
					gradationObject.transform.SetParent(m_objGradations.transform);
					gradationObject.transform.localScale = Vector3.one;
					gradationObject.transform.localRotation = Quaternion.identity;
					
					var gradationRect = gradationObject.GetComponent<RectTransform>();
					gradationRect.anchoredPosition3D = Vector3.right * newPos;
				}
			}
		}

		private void OnDead()
		{
			gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			Clear();
		}

		protected virtual void Update()
		{
			if(m_unitObj == null)
				return;

			// The bar follows the unit's position plus the height offset.
			transform.position = m_unitObj.Position + m_posOffset;
		}
	}
}
