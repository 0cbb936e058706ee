/*
 * Shows the dungeon key count and the time until the next key. Observers added in Start and
 * removed in OnDestroy keep both up to date.
 */
using ObvaTro;
using ObvaTro.ObservableType;


namespace FenbeTia
{
	public class UIDungeonKey : UnityEngine.MonoBehaviour
	{
		#region UIUnityObject
		[UnityEngine.SerializeField]
		UICurrencyAmount m_uiDungeonKey;

		[UnityEngine.SerializeField]
		UITextResize m_txtRaidKeyGenRemainTime;
		#endregion // UIUnityObject


		private void OnDungeonKey(ObEncInt argAmount)
		{
			int nAmount = argAmount;

			if (m_uiDungeonKey != null)
			{
				m_uiDungeonKey.SetAmount(CURRENCY.DUNGEON_KEY, nAmount);
			}
		}


		private void OnDungeonKeyGenRemainSeconds(ObInt argRemainSeconds)
		{
			int nRemainSeconds = argRemainSeconds;

			if (m_txtRaidKeyGenRemainTime != null)
			{
				// Positive remaining seconds appear as formatted time in parentheses; zero or
				// negative clears the label.
				if (nRemainSeconds > 0)
				{
					m_txtRaidKeyGenRemainTime.SetText("(" + nRemainSeconds.RemainSecondsToString() + ")");
				}
				else
				{
					m_txtRaidKeyGenRemainTime.SetText(string.Empty);
				}
			}
		}


		void OnDestroy()
		{
			NDungeonManager.dungeonKey.DelObserver(OnDungeonKey);
			NDungeonManager.dungeonKeyCoolRemain.DelObserver(OnDungeonKeyGenRemainSeconds);
		}


		// Use this for initialization
		void Start()
		{
			NDungeonManager.dungeonKey.AddObserver(OnDungeonKey, true);
			NDungeonManager.dungeonKeyCoolRemain.AddObserver(OnDungeonKeyGenRemainSeconds, true);
		}
	}
}
