/*
 * Keeps the tutorial step as a PrefsInt counter, maps it to the step names that UITutorialStep
 * compares against, and raises onStep each time NextStep advances it.
 */
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
	public class TutorialManager : MonoBehaviour
	{
		private const int IGNORE_TUTORIAL_STAGE = 3;

		private static PrefsInt s_currentStep = new PrefsInt("PREFS_TUTORIAL_STEP", 0);
		public static string currentStep 
		{
			get
			{
				// Values 0, 1 and 2 map to their own names; any other value yields UPGRADE_ARCHER.
				if ((int)s_currentStep == 0)
					return "START";
				else if ((int)s_currentStep == 1)
					return "USE_HERO_SKILL";
				else if ((int)s_currentStep == 2)
					return "UPGRADE_CASTLE";
				else
					return "UPGRADE_ARCHER";
			}
		}

		public static bool isFinished
		{
			get
			{
				// 다 편해졌다 싶을 시기면 무조건 완료
				if ((int)NUserManager.currentStage > IGNORE_TUTORIAL_STAGE)
					return true;
				
				
				return (int)s_currentStep > 2;
			}
		}
		
		public static void NextStep()
		{
			s_currentStep.Value = s_currentStep.Value + 1;
			onStep.Call((int)s_currentStep);
		}
		
		public static EventEx.Type<int> onStep = new EventEx.Type<int>();
	}
}
