/*
 * Shows the player's level and an experience bar, refreshed by level and experience observers
 * added in Start and removed in OnDestroy.
 */
using ObvaTro;

using static ObvaTro.EventEx;

using ObvaTro.ObservableType;


namespace FenbeTia
{
	public class UIPlayerStatus : UnityEngine.MonoBehaviour
	{
		#region UnityObject
		[UnityEngine.SerializeField]
		UnityEngine.UI.Slider m_sliderExp;

		[UnityEngine.SerializeField]
		UnityEngine.UI.Text m_txtLevel;
		#endregion // UnityObject

		#region Methods
		public void OnClick()
		{
			UIUserInfo.RequestOpen(NetworkManager.cloudID);
		}

		private void OnPlayerLevel(ObEncInt argLevel)
		{
			m_txtLevel.text = argLevel.ToString();

			// A level change also redraws the bar, because the bar's range comes from the current
			// level's data.
			OnPlayerExp(NUserManager.playerExp);
		}

		private void OnPlayerExp(ObEncLong argExp)
		{
			float fExp = argExp;

			NUserLevel levelData = NUserManager.playerLevelData;
			float fMinExp = 0.0f;
			float fMaxExp = 0.0f;
			// The slider runs from startExp to totalExp, so a range of 100 to 250 is half filled
			// at 175 experience. Without level data, the minimum, maximum and value are all zero.
			if (levelData != null)
			{
				fMinExp = levelData.startExp;
				fMaxExp = levelData.totalExp;
			}
			else
			{
				fExp = 0.0f;
			}

			if (m_sliderExp != null)
			{
				m_sliderExp.minValue = fMinExp;
				m_sliderExp.maxValue = fMaxExp;
				m_sliderExp.value = fExp;
			}
		}

		private void OnDestroy()
		{
			NUserManager.playerLevel.DelObserver(OnPlayerLevel);
			NUserManager.playerExp.DelObserver(OnPlayerExp);
		}
		
		// Use this for initialization
		void Start()
		{
			NUserManager.playerLevel.AddObserver(OnPlayerLevel, true);
			NUserManager.playerExp.AddObserver(OnPlayerExp, true);
		}
		#endregion // Methods
	}
}
