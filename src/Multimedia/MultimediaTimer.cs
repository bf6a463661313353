/*
 * Multimedia timer types: a period-bounds struct and mode values, including a kill flag.
 */
namespace Multimedia
{
    public struct TimerCaps
    {
        public int periodMin;
        public int periodMax;
    }

    public enum TimerMode
    {
        OneShot = 0,
        Periodic = 1,
        TIME_KILL_SYNCHRONOUS = 0x0100,
    }
}
