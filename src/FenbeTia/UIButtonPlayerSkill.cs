/*
 * Player skill button unlocked at the configured player level, or earlier once the user has any
 * unspent or spent skill points. ApplyOpen recomputes the lock from the observed SP and from the
 * total used SP, which is reread after every skill level-up. It also shows the remaining point
 * count.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
	public class UIButtonPlayerSkill : UIButtonOpenLevel
	{
		[SerializeField] private GameObject			m_objAvailable;
		[SerializeField] private UICurrencyAmount	m_uiSkillPoint;

		private int m_iUserSp;
		private int m_iTotalUsedSp;

		protected override void InitCondition()
		{
			m_lstConditions.Add( new OpenCondition( CONDITION_TYPE.PLAYER_LEVEL, NCastleSettings.data.skillOpenLevel ) );

			NUserManager.userSP.AddObserver( OnUserSP, true );

			UserSkill.onLevelUp.Add( OnUserSkillLevelUp );

			m_iTotalUsedSp = NSkillManager.totalUsedSP;

			base.InitCondition();
		}

		protected override bool UpdateCondition()
		{
			// 잔여 SP 또는 사용하고 있는 SP가 있으면 오픈 상태로 판단
			if( m_iUserSp > 0 || m_iTotalUsedSp > 0 ) {
				return true;
			}

			return base.UpdateCondition();
		}

		private void ApplyOpen()
		{
			bool isUnblockCondition = UpdateCondition();

			// Only the lock waits for initialization; the point display below updates even before
			// it.
			if( m_bInitialized == true ) {
				SetOpen( isUnblockCondition );
			}

			// Since UpdateCondition here is true whenever SP is positive, this equals SP > 0; for
			// example, 3 SP shows the amount 3 and the available marker.
			bool isExistsPoint = isUnblockCondition && m_iUserSp > 0;

			if( m_uiSkillPoint != null ) {
				m_uiSkillPoint.gameObject.SetActive( isExistsPoint );
				if( isExistsPoint == true ) {
					m_uiSkillPoint.SetAmount( CURRENCY.SKILL_POINT, (double)m_iUserSp );
				}
			}

			m_objAvailable.SafeSetActive( isExistsPoint );
		}

		public void OnClick()
		{
			UIPlayerSkill.RequestOpen( null );
		}
		
		private void OnUserSP( ObEncInt argSP )
		{
			m_iUserSp = argSP;
			ApplyOpen();
		}

		private void OnUserSkillLevelUp( UserSkill argSkill )
		{
			m_iTotalUsedSp = NSkillManager.totalUsedSP;
			ApplyOpen();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			NUserManager.userSP.DelObserver( OnUserSP );

			UserSkill.onLevelUp.Delete( OnUserSkillLevelUp );
		}
	}
}
