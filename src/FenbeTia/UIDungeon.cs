/*
 * Popup listing one item for each dungeon table row. Open refuses when server time has expired,
 * firing that event instead, or when stage progress falls short of the configured dungeon open
 * stage; otherwise it opens and rebuilds the list. Both close paths clear the created rows, and
 * starting a stage closes the popup silently.
 */
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
	public class UIDungeon : UIPopupGlobal<UIDungeon>
	{
		[SerializeField] UIDungeonItemMaker m_uiItemMaker = null;

		void Initialize()
		{
			if(m_uiItemMaker == null) return;
			
			// The scroll position is restored before the rows are rebuilt.
			m_uiItemMaker.RestorePosition();
			m_uiItemMaker.ClearChildren();
				
			foreach(NDungeonListData table in NDungeonListData.Table.Values)
			{
				if(table == null) continue;
				UIDungeonItem item = m_uiItemMaker.CreateChild();
				if(item == null) continue;

				item.Initialize(table);
			}
		}

		public override void Open(EventEx.On onClose = null)
		{
			if(TimeManager.isExpiredServerTime == true)
			{
				TimeManager.onExpiredServerTime.Call();
				return;
			}

			// Runs only after the time check passes. The third argument is the message handed to
			// the progress check.
			if(NUserManager.IsEnoughStageProgress(NCastleSettings.data.dungeonOpenStage, true, "요일던전 이용 불가") == false) return;

			base.Open(onClose);

			// The list is built after the base open, so it is rebuilt on every successful open.
			Initialize();
		}

		public override void Close()
		{
			base.Close();
			if(m_uiItemMaker != null) m_uiItemMaker.ClearChildren();
		}

		public override void CloseSilently()
		{
			base.CloseSilently();
			if(m_uiItemMaker != null) m_uiItemMaker.ClearChildren();
		}

		void OnStartStage(IStageData argStageData, int argLevel) { CloseSilently(); }

		protected override void OnDestroy()
		{
			base.OnDestroy();
			NGameController.onStartStage.Delete(OnStartStage);
		}

		// Use this for initialization
		void Start()
		{
			// The starting scroll position is saved for RestorePosition.
			if(m_uiItemMaker != null) m_uiItemMaker.BackupPosition();

			NGameController.onStartStage.Add(OnStartStage);
			CloseSilently();
		}
	}
}
