/*
 * Guild button unlocked by the configured stage; a click opens the member screen for guild members
 * and the join screen otherwise.
 */
namespace FenbeTia
{
	public class UIButtonGuild : UIButtonOpenLevel
	{
		protected override void InitCondition()
		{
			m_lstConditions.Add( new OpenCondition( CONDITION_TYPE.STAGE_PROGRESS, NCastleSettings.data.guildOpenStage ) );
			base.InitCondition();
		}

		public void OnClick()
		{
			if( NetworkManager.isGuildMember == true ) {
				UIGuildMember.RequestOpen( -1 );
			} else {
				UIGuildJoin.RequestOpen( null );
			}
		}
	}
}
