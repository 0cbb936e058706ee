using UnityEngine;
using UnityEngine.Events;


namespace FenbeTia {
    /// <summary>
    /// 타워 구매 멈추기
    /// </summary>
    public class UITutorialStopBuyTower : UITutorialStep {
        
        /// <summary>
        /// No action of its own; opening and closing follow the base step.
        /// </summary>
        protected override void OnAction() {
        }

    }
}
