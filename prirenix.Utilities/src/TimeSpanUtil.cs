/*
 * Divides milliseconds by 1000 to give seconds: 1500 gives 1.5.
 */
namespace prirenix.Utilities
{
    public static class TimeSpanUtil
    {
        public static double ConvertMillisecondsToSeconds(double milliseconds)
        {
            return milliseconds / 1000;
        }
    }
}
