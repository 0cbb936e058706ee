/*
 * Tutorial step whose action asks the game controller to start a wave.
 */
namespace FenbeTia
{
	public class UITutorialStepStart : UITutorialStep
	{
		protected override void OnAction()
		{
			NGameController.ReqStartWave();
		}
	}
}
