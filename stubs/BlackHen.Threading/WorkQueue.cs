// Stand-in for the BlackHen.Threading library, which no package registry serves. It holds only the
// members the collection service calls: work items that a queue runs on the threads of a worker
// pool, at most ConcurrentLimit at a time, with completion events and waits.
using System;
using System.Collections.Generic;
using System.Threading;

namespace BlackHen.Threading
{
    public enum WorkItemState
    {
        Created,
        Scheduled,
        Queued,
        Running,
        Waiting,
        Completed,
        Failed
    }

    /// <summary>A unit of work run by a WorkQueue.</summary>
    public abstract class WorkItem
    {
        private volatile WorkItemState state = WorkItemState.Created;

        public WorkItemState State { get { return state; } internal set { state = value; } }

        /// <summary>The exception that ended Perform, when it failed.</summary>
        public Exception FailedException { get; internal set; }

        public abstract void Perform();
    }

    public class WorkItemEventArgs : EventArgs
    {
        public WorkItemEventArgs(WorkItem workItem)
        {
            WorkItem = workItem;
        }

        public WorkItem WorkItem { get; private set; }
    }

    public delegate void WorkItemEventHandler(object sender, WorkItemEventArgs e);

    /// <summary>Runs work on up to MaxThreads threads at once.</summary>
    public class WorkThreadPool
    {
        private readonly object sync = new object();
        private readonly Queue<ThreadStart> pending = new Queue<ThreadStart>();
        private int minThreads, maxThreads, running;

        public WorkThreadPool(int minThreads, int maxThreads)
        {
            if (minThreads < 0 || maxThreads < 1 || minThreads > maxThreads) throw new ArgumentOutOfRangeException("maxThreads");
            this.minThreads = minThreads;
            this.maxThreads = maxThreads;
        }

        public int MinThreads { get { return minThreads; } }

        public int MaxThreads
        {
            get { return maxThreads; }
            set
            {
                if (value < 1) throw new ArgumentOutOfRangeException("value");
                lock (sync) maxThreads = value;
                Dispatch();
            }
        }

        internal void Run(ThreadStart work)
        {
            lock (sync) pending.Enqueue(work);
            Dispatch();
        }

        private void Dispatch()
        {
            lock (sync)
            {
                while (running < maxThreads && pending.Count > 0)
                {
                    ThreadStart work = pending.Dequeue();
                    running++;
                    Thread t = new Thread(() =>
                    {
                        try { work(); }
                        finally
                        {
                            lock (sync) running--;
                            Dispatch();
                        }
                    });
                    t.IsBackground = true;
                    t.Start();
                }
            }
        }
    }

    /// <summary>Queues work items and runs at most ConcurrentLimit of them at a time on its WorkerPool.</summary>
    public class WorkQueue
    {
        private readonly object sync = new object();
        private readonly Queue<WorkItem> queued = new Queue<WorkItem>();
        private int running;
        private int concurrentLimit = 25;
        private WorkThreadPool workerPool = new WorkThreadPool(0, 25);

        public event EventHandler AllWorkCompleted;
        public event WorkItemEventHandler CompletedWorkItem;

        public int ConcurrentLimit
        {
            get { return concurrentLimit; }
            set
            {
                if (value < 1) throw new ArgumentOutOfRangeException("value");
                lock (sync) concurrentLimit = value;
                Dispatch();
            }
        }

        public WorkThreadPool WorkerPool
        {
            get { return workerPool; }
            set { workerPool = value ?? throw new ArgumentNullException("value"); }
        }

        /// <summary>The items queued or running.</summary>
        public int Count { get { lock (sync) return queued.Count + running; } }

        public void Add(WorkItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            lock (sync)
            {
                item.State = WorkItemState.Queued;
                queued.Enqueue(item);
            }
            Dispatch();
        }

        /// <summary>Drops the items that have not started.</summary>
        public void Clear()
        {
            lock (sync)
            {
                queued.Clear();
                Monitor.PulseAll(sync);
            }
        }

        public void WaitAll()
        {
            lock (sync)
            {
                while (queued.Count + running > 0) Monitor.Wait(sync);
            }
        }

        /// <summary>Waits until no item is queued or running; false when the time ran out first.</summary>
        public bool WaitAll(TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (sync)
            {
                while (queued.Count + running > 0)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(sync, left);
                }
                return true;
            }
        }

        private void Dispatch()
        {
            lock (sync)
            {
                while (running < concurrentLimit && queued.Count > 0)
                {
                    WorkItem item = queued.Dequeue();
                    running++;
                    item.State = WorkItemState.Scheduled;
                    workerPool.Run(() => Execute(item));
                }
            }
        }

        private void Execute(WorkItem item)
        {
            item.State = WorkItemState.Running;
            try
            {
                item.Perform();
                item.State = WorkItemState.Completed;
            }
            catch (Exception ex)
            {
                item.FailedException = ex;
                item.State = WorkItemState.Failed;
            }
            bool allDone;
            lock (sync)
            {
                running--;
                allDone = queued.Count + running == 0;
            }
            CompletedWorkItem?.Invoke(this, new WorkItemEventArgs(item));
            if (allDone) AllWorkCompleted?.Invoke(this, EventArgs.Empty);
            lock (sync) Monitor.PulseAll(sync);
            Dispatch();
        }
    }
}
