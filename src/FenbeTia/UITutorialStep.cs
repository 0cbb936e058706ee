/*
 * Base popup for one tutorial step. It opens when its step name, game state, stage and minimum
 * gold all match, types a localized message out letter by letter, and then shows a guide button.
 * Tutorial step and game state events re-check the conditions, optionally after a delay polled in
 * Update. A click runs the subclass's OnAction; then, by m_ePostProcess, the popup either destroys
 * itself and advances the tutorial, re-checks its conditions, or closes.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
	public abstract class UITutorialStep : UIPopupBase
	{
		#region ENUM
		public enum POST_PROCESS
		{
			CLOSE,
			DESTROY,	//	제거 후 다음 스텝으로 넘어감
			REPEAT,		//	오픈 조건 검사부터 반복
		}
		#endregion

		//	================================
		//	CONDITION
		//	================================
		[Header("CONDITION")]
		[SerializeField] private string m_szOpenStepName = string.Empty;
		
		/// <summary>
		/// GameState.NONE, or zero and below for the stage and gold fields, turns that check off.
		/// </summary>
		[SerializeField] private GameState m_eOpenGameState = GameState.NONE;
		
		[SerializeField] private int m_iOpenStage = 0;
		
		[SerializeField] private int m_iOpenMinGold = 0;
		
		[SerializeField] protected POST_PROCESS m_ePostProcess = POST_PROCESS.DESTROY;

		[SerializeField] private float m_fConditionCheckDelay = 0.0f;
		/// <summary>
		/// Time at which a delayed condition check is due; zero means none is pending.
		/// </summary>
		private float m_fDelayCheckTime;

		public virtual bool isOpenCondition
		{
			get
			{
				// 튜토리얼 스탭
				if (m_szOpenStepName != TutorialManager.currentStep)
					return false;
				
				// 게임 상태, 스테이지, 최소 금액
				if (m_eOpenGameState != GameState.NONE && m_eOpenGameState != NGameController.GameState)
					return false;

				if (m_iOpenStage > 0 && m_iOpenStage != (int) NUserManager.currentStage)
					return false;

				if (m_iOpenMinGold > 0 && (double) NUserManager.userGold < m_iOpenMinGold)
					return false;

				return true;
			}
		}

		private void OnConditionChanged()
		{
			if (m_fConditionCheckDelay > 0.0f)
				// 좌표 계산을 위해서 한두곤 정도는 이후에 체크해야함
				m_fDelayCheckTime = Time.time + m_fConditionCheckDelay;
			else
				ApplyConditions();
		}

		public void UpdateDelayCheck()
		{
			if (m_fDelayCheckTime <= 0f)
				return;

			if (Time.time < m_fDelayCheckTime)
				return;

			m_fDelayCheckTime = 0f;
			ApplyConditions();
		}

		protected virtual void ApplyConditions()
		{
			if (isOpenCondition)
				Open();
			else
				Close();			
		}

		private void PostProcess()
		{
			switch (m_ePostProcess)
			{
			case POST_PROCESS.DESTROY:
				Destroy(gameObject);
				// NextStep raises onStep, which makes UITutorialSteps instantiate the prefabs
				// whose conditions now match.
				TutorialManager.NextStep();
				break;

			case POST_PROCESS.REPEAT:
				ApplyConditions();
				break;

			default:
				Close();
				break;
			}
		}

		//	================================
		//	SYSTEM
		//	================================
		public override void Open(EventEx.On onClose = null)
		{
			base.Open(onClose);
			
			Play();
		}

		public void OnClickAction()
		{
			OnAction();
			PostProcess();
		}
		
		private void OnTutorialStep(int argStep)
		{
			OnConditionChanged();
		}

		private void OnGameState(GameState argState)
		{
			OnConditionChanged();
		}

		protected abstract void OnAction();
		
		//	================================
		//	NARRATION
		//	================================
		[Header("NARRATION")]

		[SerializeField] private Text m_txtMessage;
		[SerializeField] private GameObject m_objGuideButton;

		[SerializeField] private float m_fTextSpeed = 5f;
		[SerializeField] private float m_fTextDelay = 1f;

		private string m_szMessage = string.Empty;
		private string m_szMessageKey = null;
		private Coroutine m_coPlayPage = null;
		private int m_iLetterIndex;

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			TutorialManager.onStep.Delete(OnTutorialStep);
			NGameController.onGameState.Delete(OnGameState);
		}

		private void Start()
		{
			TutorialManager.onStep.Add(OnTutorialStep);
			NGameController.onGameState.Add(OnGameState);

			// Starts closed, then checks right away in case the conditions already hold.
			CloseSilently();
			
			// 인게임에서만 유효한 경우도 잇을 수 있기에, 체크 기능 추가
			OnConditionChanged();
		}

		private void Update()
		{
			// 약간 텀을 둔다음에 체크
			UpdateDelayCheck();
		}

		public void Play()
		{
			if (m_txtMessage == null)
				return;

			m_objGuideButton.SafeSetActive(false);
			
			if (m_txtMessage != null)
			{
				// The text component's starting text is kept as the localization key on the first
				// Play only, because that text is overwritten below.
				if (m_szMessageKey == null)
					m_szMessageKey = m_txtMessage.text;
				m_szMessage = StringLocalizer.GetLocalizedString(m_szMessageKey);
				m_txtMessage.text = string.Empty;
			}
			
			// A speed of 5 gives 0.2 s per letter. A speed of zero or below falls back to 5 s per
			// letter.
			float fDuration = m_fTextSpeed > 0f ? 1f / m_fTextSpeed : 5f;

			// Any running typing coroutine is stopped first, so a replay does not interleave with
			// it.
			if (m_coPlayPage != null)
				StopCoroutine(m_coPlayPage);
			m_coPlayPage = StartCoroutine(CoPlayPage(m_szMessage, fDuration, m_fTextDelay));
		}

		private System.Collections.IEnumerator CoPlayPage(string argMessage, float argLetterDuration, float argTextDelay)
		{
			if (m_txtMessage != null)
			{
				//	텍스트 딜레이
				yield return new WaitForSeconds(argTextDelay);
			
				WaitForSeconds waitLetter = new WaitForSeconds(argLetterDuration);

				m_txtMessage.color = Color.white;
				int iLength = argMessage.Length;
				m_iLetterIndex = 0;

				// "Hi" shows "H" and then "Hi", waiting one letter duration after each. An empty
				// message goes straight to the guide button.
				for (int iCount = iLength; m_iLetterIndex < iCount; ++m_iLetterIndex)
				{
					m_txtMessage.text = argMessage.Substring(0, m_iLetterIndex + 1);
					yield return waitLetter;
				}	
			}

			m_objGuideButton.SafeSetActive(true);
		}
	}
}
