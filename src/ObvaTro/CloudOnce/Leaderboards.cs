/*
 * GetPlatformID returns an empty string for any internal ID.
 */
namespace ObvaTro.CloudOnce
{
  public static class Leaderboards
  {
    public static string GetPlatformID(string internalId)
    {
      return string.Empty;
    }
  }
}
