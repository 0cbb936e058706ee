namespace FenbeTia
{
    /// <summary>
    /// [CC] Adds the crowd control Desc (CrowdControlDescStun, CrowdControlDescGrabAirborne, ...)
    /// to each target.
    /// </summary>
    public class BehaviourDescCrowdControl : BehaviourDescription
    {
        public CrowdControlDescription Desc { get; set; }
    }
}
