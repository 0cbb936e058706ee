namespace ObvaTro
{
    /// <summary>
    /// Declares one parameterless OnLogOut method for implementing managers to provide.
    /// </summary>
    public interface ISingletonManager
    {
        void OnLogOut();
    }
}
