// Stand-in for UnityEngine.SocialPlatforms.IScore (the Unity engine is not available here): the game's
// own CloudOnce stub only names it in a callback type, so it has no members.
namespace UnityEngine.SocialPlatforms
{
	public interface IScore { }
}
