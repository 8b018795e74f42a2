using System.Diagnostics;

namespace TelviTia.Scheduling.TimeScheduler
{
    /// <summary>
    /// Lets one pass run at a time, and starts no pass sooner than the given delay after the
    /// previous one began. A refused pass is meant to be dropped, not queued.
    /// </summary>
    public class DelayedMutex
    {
        private readonly object sync = new object();
        private readonly Stopwatch sinceLastBegin = new Stopwatch();
        private readonly double seconds;
        private bool running;

        public DelayedMutex(double seconds)
        {
            this.seconds = seconds;
        }

        /// <summary>
        /// Returns true when the caller may run its pass, which it must end with End().
        /// </summary>
        public bool Begin()
        {
            lock (sync)
            {
                if (running || (sinceLastBegin.IsRunning && sinceLastBegin.Elapsed.TotalSeconds < seconds))
                    return false;

                running = true;
                sinceLastBegin.Restart();
                return true;
            }
        }

        public void End()
        {
            lock (sync)
                running = false;
        }
    }
}
