/*
 * Checks that ExThreadPool runs at most its limit of queued jobs at once and starts the rest as
 * slots free up. Four jobs block on one event under a limit of two; after a pause only two have
 * started. Setting the event lets all four finish and the pool then reports not alive.
 */
using System.Diagnostics;
using System.Threading;
using TorreLor.Client.Common;
using Xunit;

namespace TorreLor.Client.Tests
{
    public class ExThreadPoolTests
    {
        [Fact]
        public void StartPoolRunsNoMoreThanMaxThreadAtOnceAndThenTheRest()
        {
            var pool = new ExThreadPool(2);
            var release = new ManualResetEvent(false);
            int started = 0;
            for (int i = 0; i < 4; i++)
            {
                pool.addThread(o => { Interlocked.Increment(ref started); release.WaitOne(); }, i);
            }

            pool.startPool();
            WaitFor(() => started == 2);
            // The pause gives a wrongly started third job time to show up in the count.
            Thread.Sleep(800);
            Assert.Equal(2, started);
            Assert.True(pool.isAlive());

            release.Set();
            WaitFor(() => started == 4);
            WaitFor(() => !pool.isAlive());
            Assert.Equal(4, started);
        }

        /// <summary>
        /// Polls every 20 ms for up to 10 seconds and does not assert; the assertions after the
        /// call report a timeout.
        /// </summary>
        private static void WaitFor(System.Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(20);
            }
        }
    }
}
