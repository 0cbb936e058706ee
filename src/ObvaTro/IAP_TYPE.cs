/*
 * Fixed integer codes for IAP_TYPE; NONE is zero, GLOBAL jumps to 100.
 */
namespace ObvaTro
{
    public enum IAP_TYPE
    {
        NONE = 0,
        UNITY = 1,
        ONESTORE = 2,

        GLOBAL = 100,
    };
}
