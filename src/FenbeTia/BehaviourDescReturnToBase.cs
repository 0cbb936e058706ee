namespace FenbeTia
{
    /// <summary>
    /// [귀환] Runs BehaviourDescsOnReturnToBase for each target.
    /// </summary>
    public class BehaviourDescReturnToBase : BehaviourDescription
    {
        public bool RemoveAllCrowdControls;
        public BehaviourDescription[] BehaviourDescsOnReturnToBase;
    }
}
