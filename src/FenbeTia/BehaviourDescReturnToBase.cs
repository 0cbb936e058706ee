namespace FenbeTia
{
    /// <summary>
    /// [귀환] Runs BehaviourDescsOnReturnToBase once, on all the targets.
    /// </summary>
    public class BehaviourDescReturnToBase : BehaviourDescription
    {
        public bool RemoveAllCrowdControls;
        public BehaviourDescription[] BehaviourDescsOnReturnToBase;
    }
}
