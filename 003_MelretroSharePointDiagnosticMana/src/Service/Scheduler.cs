/*
 * Runs the diagnostic collection service's job scheduler: a startup gate, a periodic job
 * dispatcher, and a shutdown routine. Start first blocks in CheckPreReqs until the repository
 * connection, schema and initial data all succeed, then checks the license. It then builds the
 * work queue and starts a timer that calls checkForJobsToRun on each tick. Each tick queues every
 * per-farm job whose isTimeToRun says it is due. _ourJobs mirrors queued and running jobs so that
 * duplicates can be refused; the queue's completion events remove entries from it. Stop sets
 * _stopped, which ends every retry loop and the heartbeat, then drains the queue or kills the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Data.SqlClient;
using BBS.TracerX;
using BlackHen;
using BlackHen.Threading;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SQL;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.DbInit;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
	public class Scheduler
	{
		/// <summary>
		/// Status codes in startup order; _currentStatus moves through 2 to 6 as CheckPreReqs and
		/// Start advance, and codes 10 to 12 mark a failed attempt that is still being retried.
		/// </summary>
		public const int STATUS_NOTSTARTED = 1;
		public const int STATUS_CHECKING_PREREQS = 2;
		public const int STATUS_CHECKING_DBCONNECTION = 3;
		public const int STATUS_CHECKING_DBTABLES = 4;
		public const int STATUS_CHECKING_DBDATA = 5;
		public const int STATUS_STARTED = 6;
		public const int STATUS_SUSPENDED = 7;
		public const int STATUS_STOPPING = 8;
		public const int STATUS_STOPPED = 9;
		public const int STATUS_STARTUPERROR_BADInstanceConnection = 10;
		public const int STATUS_STARTUPERROR_TABLECREATEFAILED = 11;
		public const int STATUS_STARTUPERROR_DATAINITFAILED = 12;

		/// <summary>
		/// Milliseconds between timer ticks; 60000 is one minute. The value is read once, when
		/// Start creates the timer.
		/// </summary>
		private int _waitInterval = 60000;
		private int _maxThreads = 50; // maximum number of threads we can use
		private int _maxConcurrentThreads = 50; // maximum number of threads we'll use at once.
		/// <summary>
		/// Set only by Stop. Every retry loop, sleep loop and the heartbeat polls this flag so that
		/// shutdown interrupts startup quickly.
		/// </summary>
		private bool _stopped;
		private int _currentStatus = STATUS_NOTSTARTED;
		private ServiceTimer _timer;
		private Thread _thread;
		private WorkQueue _jobPool;
		/// <summary>
		/// When true, the timer callback, AddJobToPool and both queue event handlers return at
		/// once.
		/// </summary>
		private bool _suspended;
		/// <summary>
		/// Tracks jobs handed to the queue so that AddJobToPool can refuse duplicates. It is also
		/// used as the lock object, so every read or change must happen inside lock (_ourJobs).
		/// </summary>
		private List<JobParent> _ourJobs;
		private string _lastErrorMessage;
		/// <summary>
		/// Filled by SetupDatabase from VerifyInstallSchema. It stays null until the schema check
		/// succeeds.
		/// </summary>
		private Dictionary<string, TableActions> _dbSetupSummary = null;
		private static Logger logX = Logger.GetLogger("Melretro.SharePoint.DiagnosticManager.CoreServices.Scheduler");

		public int WaitInterval
		{
			get
			{
				return _waitInterval;
			}
			set
			{
				// Both bounds are inclusive. For example, 100 and 600000 are accepted, while 99
				// throws.
				if ((value >= 100) && (value <= 600000) ) // at least 100ms...at most 10 minutes
				{
					_waitInterval = value;
				}
				else
				{
					throw new Exception("WaitInterval must be in the range [100ms, 10minutes]"); 
				}
			}
		}

		public int WorkQueueCount
		{
			get
			{
				return _jobPool.Count;
			}
		}

		public int OurJobsCount
		{
			get
			{
				// Taken on the same lock as the timer thread and the queue callbacks, so the count
				// is not read while the list is being changed.
				lock (_ourJobs)
				{ return _ourJobs.Count; }
			}
		}

		public bool Ready
		{
			get 
			{
				// Both objects are created together in Start once the prerequisites pass.
				// SetupForTests creates only the list, so Ready stays false after it.
				if ((_jobPool != null) && (_ourJobs != null))
				{
					return true;
				}

				return false;
			}
		}

		public int Status
		{
			get
			{
				return _currentStatus;
			}
		}

		public string LastErrorMessage
		{
			get
			{
				return _lastErrorMessage;
			}

			set
			{
				_lastErrorMessage = value;
			}
		}

		public string StatusMessage
		{
			get
			{
				// Any value outside the twelve constants falls to "Unknown".
				switch (_currentStatus)
				{
					case STATUS_NOTSTARTED:
						return "Not Started";
					case STATUS_CHECKING_PREREQS:
						return "Checking Prerequisites";
					case STATUS_CHECKING_DBCONNECTION:
						return "Checking Database Connection";
					case STATUS_CHECKING_DBTABLES:
						return "Checking/Creating Database Tables and Stored Procedures";
					case STATUS_CHECKING_DBDATA:
						return "Checking/Creating Initial Table Data";
					case STATUS_STARTED:
						return "Started";
					case STATUS_SUSPENDED:
						return "Suspended";
					case STATUS_STOPPING:
						return "Shutting down.";
					case STATUS_STOPPED:
						return "Stopped";
					case STATUS_STARTUPERROR_BADInstanceConnection:
						return "Startup error - SQL Server connection failed";
					case STATUS_STARTUPERROR_TABLECREATEFAILED:
						return "Startup error - Creating database tables failed";
					case STATUS_STARTUPERROR_DATAINITFAILED:
						return "Startup error - Creating initial table data failed";
					default:
						return "Unknown";
				}
			}
		}

		public Thread Thread
		{
			get { return _thread; }
		}

		public Dictionary<string, TableActions> DBSetupSummary
		{
			get { return _dbSetupSummary; }
		}

		/// <summary>
		/// Both thread limits come from the same global setting and replace the field defaults of
		/// 50.
		/// </summary>
		public Scheduler()
		{
			_stopped = false;
			_maxConcurrentThreads = CoreGlobals.CollectionService_MaxJobThreads;
			_maxThreads = CoreGlobals.CollectionService_MaxJobThreads;
			_currentStatus = STATUS_NOTSTARTED;
		}

		/// <summary>
		/// Start blocks in Heartbeat until Stop is called, so running it on its own named thread
		/// lets the caller carry on. The returned thread is also exposed through the Thread
		/// property.
		/// </summary>
		public Thread StartOnThread()
		{
			ThreadStart ts = new ThreadStart(this.Start);
			_thread = new Thread(ts);
			_thread.Name = "ISPDM Scheduling Thread";
			_thread.Start();
			return _thread;
		}

		/// <summary>
		/// Start does not return until Stop sets _stopped, because Heartbeat loops for the
		/// scheduler's lifetime.
		/// </summary>
		public void Start()
		{
			using (logX.InfoCall())
			{
				try
				{
					CheckPreReqs();

					// CheckPreReqs returns early when Stop was called during startup; no pool or
					// timer is created in that case.
					if (_stopped)
					{
						return;
					}

					CreateJobPool();
					_ourJobs = new List<JobParent>();
					_stopped = false;

					//start timer for regular checking...
					_timer = new ServiceTimer(checkForJobsToRun, _waitInterval);
					_timer.Start();
					// STARTED is set only after the timer has been created, so a status of 6 means
					// ticks are scheduled.
					_currentStatus = STATUS_STARTED;
					_lastErrorMessage = null;
					
					// Keeps the calling thread here, rechecking the license, until shutdown.
					Heartbeat();
				}
				catch (Exception ex)
				{
					// Failures from the pool, the timer or the license check in CheckPreReqs end
					// startup here with only a log entry; the status keeps whatever value the
					// failed step left.
					logX.ErrorFormat("Exception caught during scheduler setup:\n{0}", ex.Message);
				}
			}
		}

		/// <summary>
		/// Each phase is retried indefinitely until it succeeds or Stop is called. Each helper
		/// makes 30 attempts itself, so a single helper call can take about 30 minutes before this
		/// loop calls it again.
		/// </summary>
		public void CheckPreReqs()
		{
			using (logX.DebugCall())
			{
				_currentStatus = STATUS_CHECKING_PREREQS;
				bool connectionValidated = false;
				// Exceptions are swallowed so that a throwing check counts as one failed attempt
				// and is retried.
				while ((!_stopped) && (connectionValidated == false))
				{
					//keep trying to connect
					try
					{
						connectionValidated = CheckRepositoryConnection();
					}
					catch (Exception)
					{
					}
				}

				// Checked after each phase so that a stop during one phase never starts the next.
				if (_stopped)
				{
					return;
				}

				bool tablesCreated = false;
				// The schema must exist before InitDBData writes rows into it.
				while ((!_stopped) && (tablesCreated == false))
				{
					try
					{
						tablesCreated = SetupDatabase();
					}
					catch (Exception)
					{
					}
				}

				if (_stopped)
				{
					return;
				}

				bool dataInited = false;
				// Data initialization runs only after the tables pass, which the order of these
				// three loops guarantees.
				while ((!_stopped) && (dataInited == false))
				{
					try
					{
						dataInited = InitDBData();
					}
					catch (Exception)
					{
					}
				}

				if (_stopped)
				{
					return;
				}

				//check license 
				LicenseHelper.CheckLicense(true);
			}
		}

		/// <summary>
		/// Rechecks the license once its interval has expired, until the scheduler is stopped.
		/// </summary>
		public void Heartbeat()
		{
			using (logX.DebugCall())
			{
				// Each pass sleeps one second, so Stop is noticed within about a second of
				// _stopped being set.
				while (!(_stopped))
				{
					try
					{
						// Despite the one-second polling, a license recheck happens only once a
						// day has passed since the previous one.
						LicenseHelper.CheckLicenseIfIntervalExpired(TimeSpan.FromDays(1));   

						Thread.Sleep(1000);  //don't hammer the system, check once a second
					}
					catch (Exception ex)
					{
						// An exception skips the one-second sleep, so a persistent failure repeats
						// this loop without pausing.
						logX.Warn("Scheduler Heartbeat caught an error: {0}\n{1}", ex.Message, ex.StackTrace);
					}
				}
			}
		}

        /// <summary>
        /// Setting _stopped first lets the startup retry loops and Heartbeat exit while the rest of
        /// the shutdown runs.
        /// </summary>
        public void Stop()
        {
            using (logX.InfoCall())
            {
                try
                {
                    // The timer is stopped before the drain, so no new ticks add jobs while the
                    // queue empties.
                    _stopped = true;
                    _currentStatus = STATUS_STOPPING;

                    //first stop timer
                    if (_timer != null)
                    {
                        _timer.Stop();
                    }

                    //next wait for jobs to complete... 
                    if (JobPoolShutdown(2) == false)
                    {
                        // JobPoolShutdown returns false after about two minutes of waiting or on
                        // an error waiting for the pool; the whole process is then ended instead
                        // of waiting longer.
                        logX.InfoFormat("Shutdown is taking too long.  Forcing system down now.");
                        Process process = Process.GetCurrentProcess();
                        process.Kill();
                    }

                    logX.Debug("All Scheduler processing jobs have stopped.");

                    // The finally block below sets STOPPED again, so the exception path also ends
                    // in this state.
                    _currentStatus = STATUS_STOPPED;
                    _lastErrorMessage = null;
                }
                catch (Exception e)
                {
                    _lastErrorMessage = string.Format("Error caught while Stopping Schedule: {0}\n{1}", e.Message, e.StackTrace);
                    logX.WarnFormat(_lastErrorMessage);
                }
                finally
                {
                    //force state as stopped
                    _currentStatus = STATUS_STOPPED;

                    // Disposing and nulling the timer in finally means it is released even when
                    // draining throws.
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only gates new scheduling and the event handlers; jobs already queued or running are not
        /// touched.
        /// </summary>
        public void SuspendAllCollection()
        {
            _suspended = true;
            _currentStatus = STATUS_SUSPENDED;
        }

        public void ResumeAllCollection()
        {
            _suspended = false;
            _currentStatus = STATUS_STARTED;
        }

        /// <summary>
        /// Performs one scheduling pass right away instead of waiting for the next tick. It still
        /// honors _stopped and _suspended.
        /// </summary>
        public void RunScheduledTasks()
        {
            checkForJobsToRun(null);
        }

        /// <summary>
        /// Skips the schedule check but still passes through the duplicate check in AddJobToPool.
        /// Nothing is queued before the pool exists.
        /// </summary>
        public void RunJobOutOfBounds(JobParent job)
        {
            if ((job != null) && (_jobPool != null))
            {
                AddJobToPool(job);
            }
        }

        public void LogJobs()
        {
            lock (_ourJobs)
            {
                Console.WriteLine("_ourJobs.Count = {0}", _ourJobs.Count);
                Console.WriteLine("_jobPool.Count = {0}", _jobPool.Count);
                foreach (JobParent job in _ourJobs)
                {
                    Console.WriteLine("Job ({0}) State = {1}", job.Name, job.State);
                }
            }
        }

        /// <summary>
        /// Uses the same rule as AddJobToPool: a job counts as running when a tracked job with the
        /// same Name and SPFarmID is Running, Queued or Waiting.
        /// </summary>
        public bool IsJobRunning(JobParent job)
        {
            lock (_ourJobs)
            {
                foreach (JobParent jp in _ourJobs)
                {
					// A tracked job that has finished but is still in the list does not count.
					// Only the three active states match.
					if ((jp.Name.CompareTo(job.Name) == 0) && (jp.SPFarmID == job.SPFarmID))
					{
						if ((jp.State == WorkItemState.Running) || (jp.State == WorkItemState.Queued) || (jp.State == WorkItemState.Waiting))
						{
							return true;
						}
					}
                }
            }

            return false;
        }

        /// <summary>
        /// Leaves _jobPool null, so code that touches the queue still needs Start.
        /// </summary>
        public void SetupForTests()
        {
            _currentStatus = STATUS_SUSPENDED;
            _lastErrorMessage = null;
            _ourJobs = new List<JobParent>();
            
        }

        /// <summary>
        /// Timer callback. Every exception ends up in the outer catch, so a failing tick is logged
        /// and the timer keeps firing.
        /// </summary>
        private void checkForJobsToRun(object state)
        {
            using (logX.DebugCall())
            {
                try
                {
                    // Suspended or stopping schedulers skip the whole pass, including the farm
                    // query.
                    if (_stopped || _suspended)
                    {
                        return;
                    }

                    if (_jobPool == null)
                    {
                        logX.ErrorFormat("_jobPool is null, which usually means that the scheduler was not started properly.\nSkipping the check to run any jobs.");
                        return;
                    }

                    // This is only a warning; the pass goes on and adds jobs beyond the concurrent
                    // limit to the queue.
                    if (_jobPool.Count >= _jobPool.ConcurrentLimit)
                        logX.InfoFormat("Job Pool Stress warning:\n\tMax Threads = {0}\n\tPool Count = {1}\n\tPool Limit = {2}\n",
                            _maxConcurrentThreads, _jobPool.Count, _jobPool.ConcurrentLimit);

                    List<SPMonitoredFarm> farms = RepositoryHelper.GetSPMonitoredFarms();
                    // The early return happens only on the first empty result, to log once. Later
                    // empty results fall through to a loop with nothing to do.
                    if ((farms.Count == 0) && (CoreGlobals.logNoFarmsFirstTime == true))
                    {
                        CoreGlobals.logNoFarmsFirstTime = false;
                        logX.Info("No farms found in this database.  No scheduled jobs will run until a farm has been added.");
                        return;
                    }

                    // A single timestamp is shared by every isTimeToRun check in this pass, so all
                    // jobs are judged against the same instant.
                    DateTime now = DateTime.UtcNow;
                    foreach (SPMonitoredFarm farm in farms)
                    {
                        // A fresh job object is created for each type on every tick; duplicates
                        // are filtered by AddJobToPool, not here.
                        JobParent job = new GatherTopology(farm.SPFarmID);
                        if (job.isTimeToRun(now))
                        {
                            AddJobToPool(job);
                        }

						job = new GatherTopologyRemotely(farm.SPFarmID);
						if (job.isTimeToRun(now))
						{
							AddJobToPool(job);
						}
                        
                        job = new GatherTopologyViaWebPart(farm.SPFarmID);
                        if (job.isTimeToRun(now))
                        {
                            AddJobToPool(job);
                        }
       
                        job = new GatherSPItemCounts(farm.SPFarmID);
                        if (job.isTimeToRun(now))
                        {
                            AddJobToPool(job);
                        }

                        job = new GatherSiteData(farm.SPFarmID);
                        if (job.isTimeToRun(now))
                        {
                            AddJobToPool(job);
                        }

                        job = new GatherServerPerfMetrics(farm.SPFarmID);
                        if (job.isTimeToRun(now))
                        {
                            AddJobToPool(job);
                        }

                        job = new GatherDatabaseFragmentation(farm.SPFarmID);
                        if (job.isTimeToRun(now))
                        {
                            AddJobToPool(job);
                        }

						// One page-load job is created per test type (portal root, default zone,
						// central admin). They share SPFarmID, so the duplicate check depends on
						// their Name values to tell them apart.
						job = new GatherPageLoadTimes(farm.SPFarmID, (int)PageLoadTestTypes.PortalRootSite);
						if (job.isTimeToRun(now))
						{
							AddJobToPool(job);
						}

						job = new GatherPageLoadTimes(farm.SPFarmID, (int)PageLoadTestTypes.DefaultZone);
						if (job.isTimeToRun(now))
						{
							AddJobToPool(job);
						}

						job = new GatherPageLoadTimes(farm.SPFarmID, (int)PageLoadTestTypes.CentralAdmin);
						if (job.isTimeToRun(now))
						{
							AddJobToPool(job);
						}


						job = new GatherPageDetailLoadTimes(farm.SPFarmID, (int)PageLoadTestTypes.PortalRootSite);
						if (job.isTimeToRun(now))
						{
							AddJobToPool(job);
						}

						job = new GatherPageDetailLoadTimes(farm.SPFarmID, (int)PageLoadTestTypes.DefaultZone);
						if (job.isTimeToRun(now))
						{
							AddJobToPool(job);
						}

						job = new GatherPageDetailLoadTimes(farm.SPFarmID, (int)PageLoadTestTypes.CentralAdmin);
						if (job.isTimeToRun(now))
						{
							AddJobToPool(job);
						}

                        // Grooming is checked last for each farm and follows the same
                        // due-check-then-queue pattern.
                        job = new GroomDatabase(farm.SPFarmID);
                        if (job.isTimeToRun(now))
                        {
                            AddJobToPool(job);
                        }
                    }
                }
                catch (Exception e)
                {
                    logX.ErrorFormat("Error checking for jobs to run.  Double-check that the SQL Server is up:\n{0}", e.Message);
                }
            }
        }


        /// <summary>
        /// Registers the job in _ourJobs under the lock, then hands it to the queue outside the
        /// lock. The queue's completion event later removes it from the list.
        /// </summary>
        protected void AddJobToPool(JobParent job)
        {
            using (logX.DebugCall())
            {
                if (_suspended)
                {
                    return;
                }

                // The scan and the Add run under one lock, so two threads cannot both see no
                // duplicate and then both add the same job.
                lock (_ourJobs)
                {
                    //search currently queued jobs for an already running version of this job...

					if ((job is GatherOnePageDetailLoadTime) || (job is GatherOnePageLoadTime) || (job is GatherOneServerPerfMetrics))
					{ }
					else
					{
						// The three single-item job types skip this scan and can be queued many
						// times at once. Any other job is refused while a same-Name, same-farm
						// entry is Running, Queued or Waiting.
						foreach (JobParent jp in _ourJobs)
						{
							if ((jp.Name.CompareTo(job.Name) == 0) && (jp.SPFarmID == job.SPFarmID))
							{
								if ((jp.State == WorkItemState.Running) || (jp.State == WorkItemState.Queued) || (jp.State == WorkItemState.Waiting))
								{
									logX.WarnFormat("Job Pool Throttling: Job ({0}) For Farm ({1}) is already queued or running.  Not adding another to the queue.", job.Name, job.SPFarmID);
									return;
								}
							}
						}
					}


                    // Added before the queue sees the job, so a quick completion event can find it
                    // in the list.
                    _ourJobs.Add(job);
                }

                _jobPool.Add(job);
            }
        }

        /// <summary>
        /// Raised by the queue when an item finishes; it removes that item by reference identity.
        /// </summary>
        protected void jobPool_CompletedWorkItem(Object sender, WorkItemEventArgs e)
        {
            using (logX.DebugCall())
            {
                // While suspended, finished jobs are not removed, so they stay in _ourJobs until
                // AllWorkCompleted clears the list.
                if (_suspended)
                {
                    return;
                }
                
                lock (_ourJobs)
                {
                    //remove job from our list of jobs now...
                    foreach (JobParent j in _ourJobs)
                    {
                        if (e.WorkItem == j)
                        {
							// Returning right after Remove ends the foreach before it can continue
							// over the changed list.
							_ourJobs.Remove(j);
                            return;
                        }
                    }

                    logX.WarnFormat("Job pool says job completed, but we couldn't find it: {0}", e.WorkItem);
                }
            }
        }

        /// <summary>
        /// When the queue reports it is empty, any entries left in _ourJobs are stale and are
        /// cleared, so later duplicate checks start fresh.
        /// </summary>
        protected void jobPool_AllWorkCompleted(Object sender, EventArgs e)
        {
            using (logX.DebugCall())
            {
                if (_suspended)
                {
                    return;
                }

                lock (_ourJobs)
                {
                    if (_ourJobs.Count > 0)
                    {
                        logX.WarnFormat("Job pool says all work has been completed.  But we still have {0} jobs in our list", _ourJobs.Count);
                        _ourJobs.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Both events are wired here, so the tracking list in _ourJobs only stays in step for
        /// pools created through this method.
        /// </summary>
        protected void CreateJobPool()
        {
            _jobPool = new WorkQueue();
            _jobPool.ConcurrentLimit = _maxConcurrentThreads;

            // The upper bound is the configured maximum thread count from the constructor.
            WorkThreadPool wPool = new WorkThreadPool(1, _maxThreads);
            _jobPool.WorkerPool = wPool;

            _jobPool.AllWorkCompleted += new EventHandler(jobPool_AllWorkCompleted);
            _jobPool.CompletedWorkItem += new WorkItemEventHandler(jobPool_CompletedWorkItem);
        }

        /// <summary>
        /// maxTimeout is in minutes. It returns true once the queue is empty or when no pool
        /// exists, and false on timeout or error.
        /// </summary>
        protected bool JobPoolShutdown(int maxTimeout)    // in minutes
        {
            if (_jobPool != null)
            {
                //first clear the job pool...
                _jobPool.Clear();

                // Starts true so that the "waiting" message is logged once, on the first pass
                // only.
                bool printedWarning = true;
                DateTime startTime = DateTime.UtcNow;

                //loop with timeout (timeout is overall timeout for the entire loop
                //and the wait for all the items to finish!
                while (_jobPool.Count > 0)
                {
                    if (printedWarning == true)
                    {
                        printedWarning = false;
                        logX.Debug("Waiting for all processing threads to finish before stopping scheduler.");
                    }
                    try
                    {
                        const int WaitAllSeconds = 20;
                        // Each wait lasts 20 seconds. With maxTimeout 2, the elapsed check fails
                        // after about seven waits, roughly 140 seconds, and the method returns
                        // false.
                        if (_jobPool.WaitAll(new TimeSpan(0, 0, 0, WaitAllSeconds, 0)) == false)
                        {
                            if (_jobPool.Count > 0)
                            {
                                logX.DebugFormat("Waiting for {0} processing threads to complete before shutting down.", _jobPool.Count);
                                // The overall limit is checked only after a wait times out with
                                // items still queued, so the real total can run up to 20 seconds
                                // past maxTimeout.
                                if ((DateTime.UtcNow - startTime) > new TimeSpan(0, 0, maxTimeout, 0, 0))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logX.ErrorFormat("Error waiting on job pool threads: {0}", e.Message);
                        return false;
                    }
                }

                // The pool is released only after a full drain; the timeout and error paths leave
                // it in place.
                _jobPool = null;
                return true;
            }

            return true;
        }

        /// <summary>
        /// Makes up to 30 attempts and sleeps 60 seconds after each failure, so this call can take
        /// about 30 minutes before giving up.
        /// </summary>
        private bool CheckRepositoryConnection()
        {
            _currentStatus = STATUS_CHECKING_DBCONNECTION;
            int retryCount = 0;

            // The empty second argument is passed unchanged to the helper.
            String connectionString = SQLHelpers.CreateRepositoryConnectionString(CoreGlobals.RepositoryHost, "");

            string loggedConnectionString;
            try
            {
                // A copy of the connection string with the password masked is built for the error
                // messages; if parsing fails, "(unavailable)" is used.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "*****";
                }
                loggedConnectionString = builder.ConnectionString;
            }
            catch (Exception)
            {
                loggedConnectionString = "(unavailable)";
            }

            // The pre-increment makes attempts 1 through 30 run. A successful open and close
            // returns at once and clears the last error.
            while (++retryCount <= 30)
            {
                try
                {
                    using (SqlConnection sqlConnect = new SqlConnection(connectionString))
                    {
                        sqlConnect.Open();
                        sqlConnect.Close();

                        _lastErrorMessage = null;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    _currentStatus = STATUS_STARTUPERROR_BADInstanceConnection;
                    _lastErrorMessage = string.Format("SQL Server Connection Failed during scheduler startup: {0}\n{1}\nConnection String: {2}", e.Message, e.Source, loggedConnectionString);
                    logX.Error(_lastErrorMessage);

                    //Sleep for 10 seconds
                    //CHECK FOR STOPPED VALUE each time through, so we'll stop quickly...
                    for (int i = 0; i < 6; i++)
                    {
                        // The 60-second pause is split into six 10-second sleeps, so Stop is
                        // noticed within about 10 seconds.
                        if (_stopped == true)
                        {
                            return false;
                        }

                        Thread.Sleep(TimeSpan.FromSeconds(10));
                    }
                }
            }

            //if we poop out...log it...
            EventLogger.Instance.Write(String.Format("CheckRepositoryConnection: The {0} Collection Service could not connect to the repository.", "Melretro SharePoint diagnostic manager"), EventLogger.Severity.Error);
            // Reached only after all 30 attempts fail; CheckPreReqs then calls this method again.
            return false;
        }

        /// <summary>
        /// Same 30-attempt, 60-second-pause retry shape as the connection check. Each attempt sets
        /// the status back to CHECKING_DBTABLES before trying.
        /// </summary>
        private bool SetupDatabase()
        {
            int retryCount = 0;

            while (++retryCount <= 30)
            {
                try
                {
                    _currentStatus = STATUS_CHECKING_DBTABLES;

                    //These calls are creating the tables...
                    DatabaseSchema database = new DatabaseSchema();

                    // The summary is kept only on success and is exposed through DBSetupSummary.
                    _dbSetupSummary = database.VerifyInstallSchema();

                    _lastErrorMessage = null;
                    return true;
                }
                catch (Exception e)
                {
                    string message = string.Format("The Melretro SharePoint DiagnosticManager Collection Service was unable to initialize the database during service startup:\n\n{0}", e.Message);
                    _currentStatus = STATUS_STARTUPERROR_TABLECREATEFAILED;
                    _lastErrorMessage = message;
                    EventLogger.Instance.Write(message, EventLogger.Severity.Error);
                    logX.Error(message, e);

                    //Sleep for 10 seconds
                    //CHECK FOR STOPPED VALUE each time through, so we'll stop quickly...
                    for (int i = 0; i < 6; i++)
                    {
                        if (_stopped == true)
                        {
                            return false;
                        }

                        Thread.Sleep(TimeSpan.FromSeconds(10));
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs metric, message and reporting initialization in that order. A failure in any of
        /// them restarts all three on the next attempt.
        /// </summary>
        private bool InitDBData()
        {
            int retryCount = 0;

            while (++retryCount <= 30)
            {

                try
                {
                    _currentStatus = STATUS_CHECKING_DBDATA;

                    //These calls are initializing the tables with data...
                    MetricInit mInit = new MetricInit();
                    // If this throws, MessageInit and ReportingInit are not reached in this
                    // attempt.
                    mInit.InitDBInfo();

                    MessageInit init = new MessageInit();
                    init.InitDBInfo();

                    ReportingInit rInit = new ReportingInit();
                    rInit.InitDBInfo();

                    _lastErrorMessage = null;

                    return true;
                }
                catch (Exception e)
                {
                    string message = string.Format("The Melretro SharePoint DiagnosticManager Collection Service was unable to setup inital data during service startup:\n\n{0}", e.Message);
                    _currentStatus = STATUS_STARTUPERROR_DATAINITFAILED;
                    _lastErrorMessage = message;
                    EventLogger.Instance.Write(message, EventLogger.Severity.Error);
                    logX.Error(message, e);

                    //Sleep for 10 seconds
                    //CHECK FOR STOPPED VALUE each time through, so we'll stop quickly...
                    for (int i = 0; i < 6; i++)
                    {
                        if (_stopped == true)
                        {
                            return false;
                        }

                        Thread.Sleep(TimeSpan.FromSeconds(10));
                    }
                }
            }

            return false;
        }

        public delegate void RunWithTimeoutMethod();

        /// <summary>
        /// Runs method on its own thread and waits up to maxDuration. It throws TimeoutException
        /// when the limit passes, and rethrows the method's own exception on the caller's thread.
        /// </summary>
        public static void RunWithTimeout(string name, TimeSpan maxDuration, RunWithTimeoutMethod method)
        {
            Exception methodException = null;
            // The delegate captures methodException, so an exception on the worker thread is saved
            // for the caller to rethrow after the wait.
            ThreadStart processMethod = delegate()
            {
                try
                {
                    method();
                }
                catch (Exception e)
                {
                    logX.ErrorFormat("RunWithTimeout method failed with: {0}\n{1}", e.Message, e.StackTrace);
                    methodException = e;
                }
            };


            Thread thread = new Thread(processMethod);
            if (string.IsNullOrEmpty(name))
            {
                thread.Name = "RunWithTimeout";
            }
            else
            {
                thread.Name = name;
            }

            bool joinReturned = false;
            try
            {
                thread.Start();

                // Joins in 1-second slices rather than once for the full duration, so the
                // service-shutdown flag is checked about once a second.
                TimeSpan joinTimeout = new TimeSpan(0, 0, 1);
                DateTime startTime = DateTime.UtcNow;
                TimeSpan interval = DateTime.UtcNow - startTime;
                while (interval < maxDuration)
                {
                    // For example, with maxDuration of 30 seconds this makes about 30 one-second
                    // joins before the loop ends with joinReturned still false.
                    joinReturned = thread.Join(joinTimeout);
                    if (joinReturned == true)
                    {
                        break;
                    }

                    // On shutdown the worker is aborted and treated as returned, so no
                    // TimeoutException is thrown for it.
                    if (ServiceEngine.Instance.aborting == true)
                    {
                        logX.WarnFormat("Service engine is shutting down.  Aborting thread ({0})", thread.Name);
                        thread.Abort();
                        joinReturned = true;
                        break;
                    }

                    interval = (DateTime.UtcNow - startTime);
                }
            }
            catch (Exception)
            {
                // If waiting itself throws, the worker is aborted when it is in one of these
                // states. A successful abort marks it as returned and skips the timeout path.
                if ((thread.ThreadState == System.Threading.ThreadState.Background) ||
                    (thread.ThreadState == System.Threading.ThreadState.Running) ||
                    (thread.ThreadState == System.Threading.ThreadState.Suspended) ||
                    (thread.ThreadState == System.Threading.ThreadState.WaitSleepJoin))
                {
                    //this last bit is usually what is happening here...something nasty, but...whatcha gonna do...
                    try
                    {
                        thread.Abort();
                        joinReturned = true;
                    }
                    catch (Exception)
                    {
                        //ignore this...
                    }
                }
            }

            // A false value here means the loop ran out of time without the worker finishing.
            if (joinReturned == false)
            {
                string errorMessage = string.Format("The request was canceled because it took longer than {0} seconds.", maxDuration.TotalSeconds);

                logX.Warn(errorMessage);
                thread.Abort();

                //Make sure the thread is aborted...so we don't time out in 30 minutes...instead quickly...
                DateTime killStartTime = DateTime.UtcNow;
                TimeSpan interval = DateTime.UtcNow - killStartTime;
                // Polls every 10 ms for up to 2 seconds for the aborted thread to stop before
                // throwing, so the timeout is reported right away.
                TimeSpan maxWaitInterval = new TimeSpan(0, 0, 2);
                while (interval < maxWaitInterval)
                {
                    if ((thread.ThreadState == System.Threading.ThreadState.Aborted) || (thread.ThreadState == System.Threading.ThreadState.Stopped))
                    {
                        break;
                    }

                    Thread.Sleep(10);

                    interval = (DateTime.UtcNow - killStartTime);
                }
                // The timeout is thrown whether or not the aborted thread stopped within the
                // 2-second window.
                throw new TimeoutException(errorMessage);
            }

            // Reached only when the worker finished or was aborted. A failure saved by the
            // delegate is rethrown here, on the caller's thread.
            if (methodException != null)
            {
                throw methodException;
            }
        }
    }
}
