/*
 * Weighted selection over a list of entries, each carrying a weight, a value and an optional name.
 * PropotionalValueGroup sums the weights lazily into totalProportion, storing each entry's running
 * total, and maps a 0..1 position to an index. RandomPick picks by the same walk from a random
 * position. Subclasses supply the list and its enumerator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
	/// <summary>
	/// 비율이 존재하는 값
	/// </summary>
	public class ProportionalValue<T>
	{
		[SerializeField]
		private string m_szName;

		[SerializeField]
		private float m_fProportion;

		[SerializeField]
		private T m_value;

		/// <summary>
		/// Running sum of weights up to and including this entry, written by Initialize in
		/// enumerator order.
		/// </summary>
		private float m_fAccumProportion;

		public ProportionalValue(float newProp, T newValue, string newName = "")
		{
			this.m_fProportion = newProp;
			this.m_value = newValue;
			this.m_szName = newName;
		}

		public float accumProportion { get { return this.m_fAccumProportion; } }
		public string name { get { return this.m_szName; } }
		public float proportion { get { return this.m_fProportion; } }
		public T value { get { return this.m_value; } }

		public void SetAccumProportion(float fAccumProportion)
		{
			this.m_fAccumProportion = fAccumProportion;
		}
	}

	public abstract class PropotionalValueGroup<T, TRandom> where TRandom : ProportionalValue<T>
	{
		/// <summary>
		/// -1 marks an uncomputed total. Once computed it is not refreshed, so Initialize must be
		/// called again after the list or the weights change.
		/// </summary>
		protected float m_fTotalProportion = -1;
		public abstract List<TRandom> listValues { get; set; }

		public float totalProportion
		{
			get
			{
				if (m_fTotalProportion < 0)
				{
					Initialize();
				}

				return m_fTotalProportion;
			}
		}

		public void Initialize()
		{
			m_fTotalProportion = 0f;
			var getters = GetValueEnumerator();

			while (getters.MoveNext())
			{
				// Null entries are skipped and get no running total.
				if (getters.Current == null)
				{
					continue;
				}

				m_fTotalProportion += getters.Current.proportion;
				getters.Current.SetAccumProportion(m_fTotalProportion);
			}
		}

		/// <summary>
		/// 현재 위치에 대한 인덱스 가져오기
		/// </summary>
		public int GetIndex01(float fProgress)
		{
			if (listValues == null || listValues.Count <= 0)
			{
				return -1;
			}

			// Walks the entries, subtracting weights until the remainder reaches zero. With
			// weights 1, 2, 1 and progress 0.5 the remainder goes 2, then 1, then -1, selecting
			// index 1; progress 0 selects the first non-null entry. Returns 0 if the loop ends
			// without a match.
			var fPropCache = Mathf.Clamp(fProgress * totalProportion, 0f, totalProportion);

			for (int i = 0; i < listValues.Count; ++i)
			{
				if (listValues[i] == null)
				{
					continue;
				}

				fPropCache -= listValues[i].proportion;

				if (fPropCache <= 0f)
				{
					return i;
				}
			}

			return 0;
		}

		public T GetValue(int iIndex)
		{
			var valueInfo = GetValueInfo(iIndex);
			if (valueInfo != null)
			{
				return valueInfo.value;
			}
			return default(T);
		}

		public TRandom GetValueInfo(int iIndex)
		{
			if (listValues == null)
			{
				return null;
			}

			if (iIndex < 0 || iIndex >= listValues.Count)
			{
				return null;
			}

			return listValues[iIndex];
		}

		public abstract IEnumerator<TRandom> GetValueEnumerator();
	}

	public abstract class RandomPick<T, TRandom> : PropotionalValueGroup<T, TRandom>
		where TRandom : ProportionalValue<T>
	{
		public T PickValue
		{
			get
			{
				var pick = this.Pick;
				if (pick != null)
				{
					return pick.value;
				}
				return default(T);
			}
		}

		public TRandom Pick
		{
			get
			{
				// Unity's float Random.Range includes both ends, so drawing the full total lands
				// on the last weighted entry. Null is returned when no entry brings the remainder
				// to zero.
				var fProp = Random.Range(0, this.totalProportion);
				var enumerator = GetValueEnumerator();
				while (enumerator.MoveNext())
				{
					if (enumerator.Current == null)
					{
						continue;
					}

					fProp -= enumerator.Current.proportion;

					if (fProp <= 0f)
					{
						return enumerator.Current;
					}
				}

				return null;
			}
		}

		public int PickIndex
		{
			get
			{
				if (listValues == null || listValues.Count <= 0)
				{
					return -1;
				}

				// Same walk as GetIndex01 but from a random position, and over listValues by index
				// rather than through the enumerator; 0 is the fallback and -1 the empty result.
				var fPropCache = Random.Range(0, this.totalProportion);

				for (int i = 0; i < listValues.Count; ++i)
				{
					if (listValues[i] == null)
					{
						continue;
					}

					fPropCache -= listValues[i].proportion;

					if (fPropCache <= 0f)
					{
						return i;
					}
				}

				return 0;
			}
		}
	}
}
