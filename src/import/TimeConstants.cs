/*
 * Unit constants; ten ticks per microsecond makes one tick 100 nanoseconds.
 */
namespace Tobii.Ivt.import
{
    public static class Minutes
    {
        public const long PerHour = 60;
    }

    internal static class Ticks
    {
        public const long PerMicroSecond = 10;
    }
}
