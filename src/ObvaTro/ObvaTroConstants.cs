/*
 * Gives the shared seconds-per-minute time constant as a float.
 */
namespace ObvaTro
{
    public static class ObvaTroConstants
    {
        public const float FLOAT_SECONDS_A_MINUTE = Constants.Time.SECONDS_PER_MINUTE;
    }
}
