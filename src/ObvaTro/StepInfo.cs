namespace ObvaTro
{
    /// <summary>
    /// One step of an analytics funnel (FirebaseManager.Funnel.AddStep). The Funnel calls are empty,
    /// so it carries nothing.
    /// </summary>
    public struct StepInfo
    {
    }
}
