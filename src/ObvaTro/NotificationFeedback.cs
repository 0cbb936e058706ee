/*
 * Three notification outcomes, Success, Warning and Error, coded zero through two.
 */
namespace ObvaTro
{
    public enum NotificationFeedback
    {
        Success = 0,
        Warning = 1,
        Error = 2,
    }
}
