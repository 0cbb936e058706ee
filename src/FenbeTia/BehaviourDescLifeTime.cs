namespace FenbeTia
{
    /// <summary>
    /// Waits DurationSeconds; for a default skill it also stands for the cool time.
    /// </summary>
    public class BehaviourDescLifeTime : BehaviourDescription
    {
        public float DurationSeconds;
    }
}
