using System.Diagnostics;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// Measures the time between Start and Stop, for example the length of a build.
    /// </summary>
    public class PerformanceCounter
    {
        private readonly Stopwatch stopwatch = new();

        /// <summary>
        /// Starting again discards the previous measurement.
        /// </summary>
        public void Start() => stopwatch.Restart();

        public void Stop() => stopwatch.Stop();

        public double DurationMilliseconds => stopwatch.Elapsed.TotalMilliseconds;
    }
}
