/*
 * Shared base for menu buttons that stay locked until a list of open conditions is met. Start
 * subscribes to language changes and to user initialization. Once the user is initialized,
 * InitCondition observes only the progress values the conditions need, applies the lock and fills
 * the condition text. Subclasses add their conditions before calling base.InitCondition, and may
 * override UpdateCondition to open the button on extra grounds.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StringLocalizer = ObvaTro.StringLocalizer;

namespace FenbeTia
{
	/// <summary>
	/// Single requirement pairing a condition type with a threshold; a NONE condition, as in Empty,
	/// has no text and is never satisfied.
	/// </summary>
	public struct OpenCondition
	{
		public static readonly OpenCondition Empty = new OpenCondition( CONDITION_TYPE.NONE, 0 );

		private CONDITION_TYPE	m_eType;
		private int				m_iValue;

		public OpenCondition( CONDITION_TYPE argType, int argValue )
		{
			m_eType = argType;
			m_iValue = argValue;
		}

		public CONDITION_TYPE type
		{
			get { return m_eType; }
		}

		public string conditionText
		{
			get {
				switch( m_eType ) {
					case CONDITION_TYPE.PLAYER_LEVEL:	return m_iValue.GetLevelText();
					case CONDITION_TYPE.STAGE_PROGRESS:	return m_iValue.GetStageText();
					default:							return string.Empty;
				}
			}
		}

		/// <summary>
		/// Thresholds are inclusive: a STAGE_PROGRESS condition of 30 is met at stage 30 but not at
		/// 29.
		/// </summary>
		public bool IsEnoughCondition( int argPlayerLevel, int argStageProgress )
		{
			switch( m_eType ) {
				case CONDITION_TYPE.PLAYER_LEVEL:
					if( argPlayerLevel >= m_iValue ) {
						return true;
					}
					break;

				case CONDITION_TYPE.STAGE_PROGRESS:
					if( argStageProgress >= m_iValue ) {
						return true;
					}
					break;
			}

			return false;
		}
	}

	public class UIButtonOpenLevel : MonoBehaviour
	{
		[SerializeField] private GameObject	m_objLock;
		[SerializeField] private Text		m_txtOpenCondition;

		protected bool			m_bInitialized;

		private int						m_iPlayerLevel;
		private int						m_iStageProgress;
		protected List<OpenCondition>	m_lstConditions = new List<OpenCondition>();

		protected virtual List<OpenCondition> openCondition
		{
			get { return m_lstConditions; }
		}

		protected virtual string openConditionText
		{
			get { return string.Empty; }
		}

		protected virtual void InitCondition()
		{
			bool isApplyPlayerLevel = false;
			bool isApplyStageProgress = false;

			// Records which condition types appear so that only the needed observers are
			// registered.
			var enumerator = m_lstConditions.GetEnumerator();
			while( enumerator.MoveNext() == true ) {
				if( enumerator.Current.type == CONDITION_TYPE.PLAYER_LEVEL ) {
					isApplyPlayerLevel = true;
				} else if( enumerator.Current.type == CONDITION_TYPE.STAGE_PROGRESS ) {
					isApplyStageProgress = true;
				}
			}

			if( isApplyPlayerLevel == true ) {
				NUserManager.playerLevel.AddObserver( OnPlayerLevel, true );
			}

			if( isApplyStageProgress == true ) {
				NUserManager.currentStage.AddObserver( OnStageProgress, true );
			}

			// The first lock state is applied here, before m_bInitialized is set, so observer
			// callbacks that ran earlier only stored their values.
			SetOpen( UpdateCondition() );
			m_bInitialized = true;

			UpdateConditionText();
		}

		private void UpdateConditionText()
		{
			if( m_txtOpenCondition == null ) {
				return;
			}

			string txtResult = string.Empty;

			var enumerator = m_lstConditions.GetEnumerator();
			while( enumerator.MoveNext() == true ) {
				// The texts of all conditions are combined through Attach with a ", " separator.
				txtResult = txtResult.Attach( enumerator.Current.conditionText, ", " );
			}

			m_txtOpenCondition.text = txtResult;
		}

		protected virtual bool UpdateCondition()
		{
			// Every condition must be met; an empty list counts as open.
			var enumerator = m_lstConditions.GetEnumerator();
			while( enumerator.MoveNext() == true ) {
				if( enumerator.Current.IsEnoughCondition( m_iPlayerLevel, m_iStageProgress ) == false ) {
					return false;
				}
			}

			return true;
		}

		protected virtual void SetOpen( bool argIsOpen )
		{
			m_objLock.SafeSetActive( !argIsOpen );
		}

		public virtual void OnPlayerLevel( ObEncInt argPlayerLevel )
		{
			m_iPlayerLevel = argPlayerLevel;

			if( m_bInitialized == true ) {
				SetOpen( UpdateCondition() );
			}
		}

		public virtual void OnStageProgress( ObEncInt argStageProgress )
		{
			m_iStageProgress = argStageProgress;

			if( m_bInitialized == true ) {
				SetOpen( UpdateCondition() );
			}
		}

		public virtual void OnUserInitialized( bool argSuccess )
		{
			// A failed initialization skips InitCondition, so no conditions are added or
			// evaluated.
			if( argSuccess == false ) {
				return;
			}
			
			InitCondition();
		}

		private void OnChangedLanguage( StringLocalizer.LANGUAGE argLanguage )
		{
			UpdateConditionText();
		}

		protected virtual void OnDestroy()
		{
			NUserManager.playerLevel.DelObserver( OnPlayerLevel );
			NUserManager.currentStage.DelObserver( OnStageProgress );
			StringLocalizer.onLanguage.Delete( OnChangedLanguage );
			NUserManager.isInitialized.DelObserver( OnUserInitialized );
		}

		protected virtual void Start()
		{
			StringLocalizer.onLanguage.Add( OnChangedLanguage );
			NUserManager.isInitialized.AddObserver( OnUserInitialized, true );
		}
	}
}
