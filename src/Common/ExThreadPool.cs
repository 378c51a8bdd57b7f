/*
 * Queues threads with their start arguments and starts them in order from a background task,
 * pausing whenever MaxThread started threads have not yet been seen as stopped. addThread creates
 * each Thread unstarted and stores it with its argument in threadPool. startPool walks that list,
 * while isAlive and stopPool read the same list. MaxThread is reread on every pass of the
 * scheduling loop, so setMaxThread also affects a run already in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorreLor.Client.Common
{
    /// <summary>
    /// 线程池
    /// </summary>
    public class ExThreadPool
    {
        /// <summary>
        /// Each entry is a two-element array: index 0 is read as the Thread and index 1 is passed
        /// to Thread.Start.
        /// </summary>
        public List<object[]> threadPool = new List<object[]>();
        /// <summary>
        /// Limit on threads started and not yet observed as stopped. The parameterless constructor
        /// keeps this default.
        /// </summary>
        public int MaxThread = 10;

        public ExThreadPool()
        {
        }

        public ExThreadPool(int maxpoolsize)
        {
            MaxThread = maxpoolsize;
        }

        public void addThread(ParameterizedThreadStart ts, object args)
        {
            // The thread is only created here; startPool starts it later.
            Thread thread = new Thread(ts);
            object[] param_ = new object[2];
            param_[0] = thread;
            param_[1] = args;

            threadPool.Add(param_);
        }

        public void setMaxThread(int maxthread)
        {
            this.MaxThread = maxthread;
        }

        public int getMaxThread()
        {
            return this.MaxThread;
        }

        /// <summary>
        /// 获取当前线程池个数
        /// </summary>
        public int getCount()
        {
            return threadPool.Count();
        }

        /// <summary>
        /// 任意的任务正在运行
        /// </summary>
        public bool isAlive()
        {
            // A queued thread that was never started is Unstarted, not Stopped, so queued threads
            // also make this return true. An empty list gives false.
            foreach (object[] list in threadPool)
            {
                Thread thread = list[0] as Thread;

                if (thread == null)
                {
                    continue;
                }

                if (thread.ThreadState == ThreadState.Stopped)
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        public void startPool()
        {
            // The task is not awaited, so this method returns at once and the loop runs in the
            // background.
            var t = Task.Factory.StartNew(() =>
            {
                int i = 0;
                // i is the next queue index; count is the number of threads started and not yet
                // seen as stopped.
                int count = 0;

                List<Thread> runpool = new List<Thread>();

                //还有任务未启动，循环
                while (i < threadPool.Count)
                {
                    // threadPool.Count is reread on each pass, so entries appended while the loop
                    // is still running are started too.
                    object[] list = threadPool[i];

                    i++;
                    count++;

                    // Every start waits 100 ms first, so 20 queued threads take at least two
                    // seconds to start even below the limit.
                    Thread.Sleep(100);

                    Thread o = list[0] as Thread;
                    object args = list[1] as object;
                    // Background threads do not keep the process alive when it exits.
                    o.IsBackground = true;

                    runpool.Add(o);
                    o.Start(args);

                    // After each start this blocks until count is below MaxThread. With MaxThread
                    // 10, starts one to nine leave count at 1 to 9 and break at once. The tenth
                    // makes count 10, so the loop polls every 500 ms until some started thread is
                    // seen Stopped.
                    while (true)
                    {
                        //正在执行的线程数，比设置的线程数小，继续添加
                        if (count < MaxThread)
                        {
                            break;
                        }
                        else
                        {
                            Thread t1 = null;
                            for (int j = 0; j < runpool.Count; j++)
                            {
                                t1 = runpool[j];

                                if (t1 == null)
                                {
                                    continue;
                                }

                                if (t1.ThreadState == ThreadState.Stopped)
                                {
                                    // Clearing the slot keeps a stopped thread from being counted
                                    // down again on later polls.
                                    runpool[j] = null;
                                    count--;
                                }
                            }

                            Thread.Sleep(500);
                        }
                    }
                }

                //while结束离开循环，所有任务均已启动
            });
        }

        public void stopPool()
        {
            // Returns without doing anything when the list is null or empty.
            if (threadPool == null)
            {
                return;
            }

            if (!(threadPool.Count > 0))
            {
                return;
            }

            try
            {
                int beg = 0; //任务开始序号
                for (int i = beg; i < this.threadPool.Count; i++)
                {
                    object[] list = threadPool[i];

                    Thread o = list[0] as Thread;
                    // Any exception from Abort ends the loop through the empty catch, so threads
                    // after that one are not aborted.
                    o.Abort();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
