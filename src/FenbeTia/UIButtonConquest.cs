/*
 * Conquest map button that opens at a stage-progress level from NCastleSettings. It shows a
 * collect indicator when any conquest storage is full or when a conquest the user does not yet
 * have has a battle level below the current stage. Stage progress, added conquests and
 * full-storage lists each recompute their own flag and then call ApplyIndicator, which combines
 * both flags.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
	public class UIButtonConquest : UIButtonOpenLevel
	{
		[SerializeField] private GameObject m_objCollectIndicator;
		private bool m_bHasEasyConquest = false;
		private bool m_bFullStorage = false;
		private int m_iCurrentStage;
		
		protected override void InitCondition()
		{
			// The stage condition is added before the base method runs.
			m_lstConditions.Add(new OpenCondition(CONDITION_TYPE.STAGE_PROGRESS, NCastleSettings.data.conquestOpenStage));
			
			base.InitCondition();
		}

		private void ApplyIndicator()
		{
			m_objCollectIndicator.SafeSetActive(m_bFullStorage || m_bHasEasyConquest);
		}

		private void UpdateConquests()
		{
			// The flag is reset first, so below the open stage the indicator's conquest part is
			// cleared.
			m_bHasEasyConquest = false;
			
			if (m_iCurrentStage < NCastleSettings.data.conquestOpenStage)
				return;
			
			foreach (var conquestData in NConquestData.Table.Values)
			{
				if (conquestData == null)
					continue;

				var userConquest = NConquestManager.GetUserConquest(conquestData.Id);
				// Conquests the user already has are skipped. The search stops at the first
				// unowned one whose battle level is strictly below the stage: battle level 10
				// counts at stage 11 but not at stage 10.
				if (userConquest != null)
				{
					continue;
				}

				if (conquestData.battleLevel < m_iCurrentStage)
				{
					m_bHasEasyConquest = true;
					break;
				}
			}
		}

		public void OnClick()
		{
			UIConquestMap.RequestOpen(1);
		}

		public override void OnStageProgress(ObEncInt argStageProgress)
		{
			base.OnStageProgress(argStageProgress);
			// The stage is stored before UpdateConquests reads it.
			m_iCurrentStage = argStageProgress;
			
			UpdateConquests();
			ApplyIndicator();
		}

		private void OnAddConquest(UserConquest argUserConquest)
		{
			UpdateConquests();
			ApplyIndicator();
		}

		private void OnFullStorages(System.Collections.Generic.List<CURRENCY> argFullStorages)
		{
			m_bFullStorage = false;
			// A null or empty list means no storage is full.
			if (argFullStorages != null
			    && argFullStorages.Count > 0)
			{
				m_bFullStorage = true;
			}

			ApplyIndicator();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			NConquestManager.onAddConquest.Delete(OnAddConquest);
			NConquestManager.onFullStorages.Delete(OnFullStorages);
		}

		protected override void Start()
		{
			base.Start();
			NConquestManager.onAddConquest.Add(OnAddConquest);
			NConquestManager.onFullStorages.Add(OnFullStorages);
			// Calling with the current list sets the flag without waiting for the event.
			OnFullStorages(NConquestManager.fullStorages);
		}
	}
}
