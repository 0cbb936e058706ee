/*
 * Artifact button unlocked once stage progress reaches the configured artifact stage; a click
 * opens the artifact screen.
 */
namespace FenbeTia
{
	public class UIButtonPlayerArtifact : UIButtonOpenLevel
	{
		protected override void InitCondition()
		{
			m_lstConditions.Add( new OpenCondition( CONDITION_TYPE.STAGE_PROGRESS, NCastleSettings.data.artifactOpenStage ) );
			base.InitCondition();
		}

		public void OnClick()
		{
			UIPlayerArtifact.RequestOpen( null );
		}
	}
}
