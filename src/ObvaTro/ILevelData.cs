/*
 * Read-only contract exposing a single integer level for implementing types.
 */
namespace ObvaTro
{
    public interface ILevelData
    {
        int level { get; }
    }
}
