/*
 * Raid button unlocked at the configured raid stage; a click opens the raid list.
 */
namespace FenbeTia
{
	public class UIButtonRaid : UIButtonOpenLevel
	{
		protected override void InitCondition()
		{
			m_lstConditions.Add( new OpenCondition( CONDITION_TYPE.STAGE_PROGRESS, NCastleSettings.data.raidOpenStage ) );
			base.InitCondition();
		}

		public void OnClick()
		{
			UIRaidList.RequestOpen( null );
		}
	}
}
