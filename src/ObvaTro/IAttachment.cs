/*
 * Read-only key and value pair, used as IMailData's attachment element type.
 */
namespace ObvaTro
{
    public interface IAttachment
    {
        string key { get; }
        string value { get; }
    }
}
