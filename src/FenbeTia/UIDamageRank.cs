/*
 * A damage meter whose unit icons slide between a start and an end point by each unit's
 * contribution relative to the top damage dealer's. A saved preference shows or hides the object
 * and adds or removes the handlers for NDamageMeter's contribution and clear events. Icons are
 * made on demand through a ChildMaker and cached by unit ID until the meters are cleared.
 */
using ObvaTro;
using static ObvaTro.EventEx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia {

	public class UIDamageRank : MonoBehaviour {

		public static PrefsBool isShowMeter = new PrefsBool("PREFS_KEY_SHOW_DAMAGE_METER");

		[SerializeField]
		private RectTransform m_trStart;
		Vector3 m_posStart = Vector3.zero;

		[SerializeField]
		private RectTransform m_trEnd;
		Vector3 m_posEnd = Vector3.zero;

		[SerializeField]
		private GameObject m_objRoot;
		ChildMaker m_makerIcon;

		[SerializeField]
		private UIUnitIcon m_prefabItem;
		Dictionary<int, MoveBehaviour> m_dicIcon = new Dictionary<int, MoveBehaviour>();

		/// <summary>
		/// Returns the cached mover for a unit, or builds an icon on first use with the table's
		/// resource ID, falling back to the raw unit ID when the table has no row. Returns null
		/// when no maker exists.
		/// </summary>
		private MoveBehaviour GetIcon(int argUnitID) {
			MoveBehaviour behaviour = null;
			m_dicIcon.TryGetValue(argUnitID, out behaviour);

			if (behaviour == null && m_makerIcon != null) {
				UIUnitIcon uiIcon = m_makerIcon.CreateChild<UIUnitIcon>();
				if (uiIcon != null) {
					Unit unit = Unit.GetTableData(argUnitID);
					uiIcon.SetIcon(unit != null ? unit.resourceID : argUnitID);
					behaviour = uiIcon.gameObject.AddComponent<MoveBehaviour>();
					m_dicIcon[argUnitID] = behaviour;
				}
			}
			return behaviour;
		}

		private void OnContributions(Dictionary<int, UnitDamageMeter> argMeters) {
			if (argMeters == null) { return; }

			// -1 means unset; the first meter in descending damage order supplies the scale, even
			// if its contribution is not the largest.
			float fMax = -1.0f;
			var meters = from x in argMeters.Values orderby x.damageTotal descending select x;

			var enumMeters = meters.GetEnumerator();
			while (enumMeters.MoveNext()) {
				float fContribution = enumMeters.Current.contribution;

				if (fMax < 0.0f) {
					fMax = fContribution;
				}
				MoveBehaviour behaviour = GetIcon(enumMeters.Current.unitID);
				if (behaviour == null) {
					continue;
				}
				Vector3 posTarget = m_posStart;
				// Example: contributions 40 and 10 place icons at the end and a quarter of the
				// way; if the top value is 0, every icon stays at the start.
				if (fMax > 0.0f) {
					posTarget = Vector3.Lerp(m_posStart, m_posEnd, fContribution / fMax);
				}

				behaviour.MoveFor(posTarget, 0.20f);
				// Meters are processed from the highest damage down, so the highest-damage icon
				// ends up as the last sibling of those moved, which UI draws on top.
				behaviour.transform.SetAsFirstSibling();
			}
		}

		private void OnClearMeters() {
			if (m_makerIcon != null) {
				m_makerIcon.ClearChildren();
			}
			m_dicIcon.Clear();
		}

		private void OnShowMeter(bool argShow) {
			gameObject.SetActive(argShow);
			if (argShow) {
				NDamageMeter.onContributions.Add(OnContributions);
				NDamageMeter.onClear.Add(OnClearMeters);
			} else {
				NDamageMeter.onContributions.Delete(OnContributions);
				NDamageMeter.onClear.Delete(OnClearMeters);
			}
		}

		void OnDestroy() {
			NDamageMeter.onContributions.Delete(OnContributions);
			NDamageMeter.onClear.Delete(OnClearMeters);
			isShowMeter.Unsubscribe(OnShowMeter);
		}

		void Start() {
			if (m_makerIcon == null && m_prefabItem.gameObject != null) {
				m_makerIcon = ChildMaker.CreateChildMaker(m_objRoot, m_prefabItem.gameObject);
			}

			// Start and end points are read from the transforms once; later layout changes are not
			// picked up.
			if (m_trEnd != null) {
				m_posEnd = m_trEnd.position;
			}
			if (m_trStart != null) {
				m_posStart = m_trStart.position;
			}
			isShowMeter.Subscribe(OnShowMeter);
		}
	}
}
