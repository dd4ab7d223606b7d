/*
 * Keeps the process-wide cached license summary and applies it to the monitored servers in the
 * repository. GetLicenseSummary builds a summary from the keys stored in the repository or from a
 * list passed by the caller, and it creates and stores a trial key when the repository holds none.
 * The public CheckLicense reads the repository and passes the summary to the private CheckLicense,
 * which caches it, resumes or suspends collection, and grants, withdraws or copies each server's
 * license flag before saving every server. SetLicenseKeys runs an add, remove or replace inside
 * one transaction, recomputes the summary within it, commits, and then applies the result. The
 * public entry points share one static lock, which is reentrant, so CurrentLicense can call
 * CheckLicense while already holding it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.SqlClient;

using Microsoft.ApplicationBlocks.Data;

using System.Security.Cryptography;
using System.Text;

using BBS.TracerX;
using FENSAREX.License;
using System.Data;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.License
{
    public static class LicenseHelper
    {
        /// <summary>
        /// This holds the summary last passed to the private CheckLicense, whether or not
        /// enforcement was on.
        /// </summary>
        private static LicenseSummary _currentLicense;
        /// <summary>
        /// This starts at MinValue, so the first CheckLicenseIfIntervalExpired call always runs a
        /// check. It only moves forward after an enforcing check that completes.
        /// </summary>
        private static DateTime _lastChecked = DateTime.MinValue;
        private static readonly Logger LOG = Logger.GetLogger("LicenseHelper");
        /// <summary>
        /// This lock guards the cached summary and orders the repository reads and key writes.
        /// </summary>
        private static object _lock = new object();

        /// <remarks>This isn't synchronized with anything, so you might successfully add a new key to the database
        /// and still get the old license for a short while.</remarks>
        public static LicenseSummary CurrentLicense
        {
            get
            {
                lock (_lock)
                {
                    // The license is loaded lazily on first access with enforcement on, so that
                    // first read can suspend or resume collection and rewrite server license
                    // flags. Later reads return the cache until some CheckLicense call replaces
                    // it.
                    if (_currentLicense == null)
                    {
                        _currentLicense = CheckLicense(true);
                    }
                    return _currentLicense;
                }
            }
        }

        public static DateTime LastChecked
        {
            get { return _lastChecked; }
        }

        /// <summary>
        /// The operation runs inside a transaction. The summary is recomputed from the keys as they
        /// stand after the change, committed, and then enforced, so the cache and the server flags
        /// reflect the new keys. An operation value other than the three handled leaves the keys
        /// alone but still recomputes and enforces.
        /// </summary>
        public static LicenseSummary SetLicenseKeys(LicenseKeyOperation operation, IEnumerable<string> keyList)
        {

            using (LOG.DebugCall())
            {
                LOG.Debug("operation = ", operation);

                SqlConnection connection;
                connection = new SqlConnection(CoreGlobals.RepositoryConnectionString);
                try
                {
                    connection.Open();
                    SqlTransaction trans;
                    LicenseSummary summary;

                    // The lock is taken after the connection opens but before the transaction
                    // begins, so no license check reads keys halfway through a change.
                    lock (_lock)
                    {
                        trans = connection.BeginTransaction(IsolationLevel.ReadUncommitted);

                        try
                        {
                            switch (operation)
                            {
                                case LicenseKeyOperation.Add:
                                    AddLicenseKeys(trans, keyList);
                                    break;
                                case LicenseKeyOperation.Remove:
                                    RemoveLicenseKeys(trans, keyList);
                                    break;
                                case LicenseKeyOperation.Replace:
                                    ReplaceLicenseKeys(trans, keyList);
                                    break;
                            }

                            // The transaction is passed in, and the null key list makes the
                            // summary read the keys as this transaction now sees them.
                            summary = GetLicenseSummary(trans, connection, null);

                            trans.Commit();

                            // Enforcement runs after the commit, so the servers are only
                            // reassigned once the key change is stored.
                            CheckLicense(true, summary);

                            return summary;
                        }
                        catch (ServiceException exc)
                        {
                            // Service exceptions are validation messages from the key operations,
                            // so they are rethrown unchanged after the rollback.
                            LOG.Error("ServiceException caught in SetLicenseKeys: ", exc);
                            trans.Rollback();
                            throw;
                        }
                        catch (Exception exc)
                        {
                            LOG.Error("Exception caught in SetLicenseKeys: ", exc);
                            trans.Rollback();
                            // Any other failure is wrapped, so callers of SetLicenseKeys only ever
                            // see ServiceException from this catch.
                            throw new ServiceException("Error Unknown", exc);
                        }

                    }
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Dispose();
                    }
                }
            }
        }


        /// <summary>
        /// Failures are logged and swallowed, so a periodic caller keeps running. LastChecked is
        /// then left as it was, which means the next call tries again.
        /// </summary>
        public static void CheckLicenseIfIntervalExpired(TimeSpan interval)
        {
            // For example, with a one-day interval and a last check 25 hours ago, the difference
            // exceeds the interval and a full enforcing check runs.
            if (DateTime.Now - LastChecked > interval)
            {
                LOG.DebugFormat(
                    "Checking license since the last check was at {0} and the interval {1} expired.", 
                    LastChecked, 
                    interval);

                try
                {
                    CheckLicense(true);
                }
                catch (Exception exc)
                {
                    LOG.Error("Daily license check failed:", exc);
                }
            }
        }

        /// <summary>
        /// Reads the stored keys on a fresh connection without a transaction and applies the
        /// result. With enforce false, the server flags are still recomputed and saved, but
        /// collection is not resumed or suspended and LastChecked stays unchanged.
        /// </summary>
        public static LicenseSummary CheckLicense(bool enforce)
        {
            
            using (LOG.DebugCall())
            {
                LicenseSummary summary;
                SqlConnection connection;
                
                    lock (_lock)
                    {
                        connection = new SqlConnection(CoreGlobals.RepositoryConnectionString);
                        try
                        {
                            connection.Open();
                            // A null key list means the keys come from the repository, and a trial
                            // key may be created and stored if there are none.
                            summary = GetLicenseSummary(null, connection, null);
                        }
                        finally
                        {
                            if (connection != null)
                            {
                                connection.Dispose();
                            }
                        }

                        // The connection is already disposed here, so enforcement does its
                        // repository work through its own helper calls.
                        CheckLicense(enforce, summary);

                        return summary;
                    }
            }
        }

        /**
            ===========================================================================
            Name:      DeactivateUnlicensedServerPastGracePeriod

            Description:  
                This function wil check to see if a server has been unlicensed since the beginning of its registration
                and will make it inactive if it has not been allocated a license after a 14 day grace period
            Parameters:
                INPUTS:  
                    SPMonitoredServer - The object holding the monitored server data in the repository
                OUTPUTS:  
                    NONE
    
            Returns:  No return value

        ===========================================================================
        */
        private static void DeactivateUnlicensedServerPastGracePeriod(SPMonitoredServer server)
        {
            // A licensed server is never touched. An unlicensed one is deactivated only after the
            // grace period.
            if (!server.LicenseAllocated)
            {
                TimeSpan t = DateTime.UtcNow - server.RegisteredDate;
                // TimeSpan.Days counts whole days only, so a server registered 14 days and 23
                // hours ago still gets Days 14 and stays active; deactivation starts at 15 full
                // days.
                if(t.Days > 14)
                {
                    LOG.DebugFormat("Monitored server {0} has been registered {1} days ago, this exceeds 14 day grace period.  The server will be marked inactive and alerts will be disabled.", server.ServerName, t.Days);
                    server.Active = false;
                    // Marking the server inactive here only changes the object. It is persisted
                    // only if the caller saves the server afterwards.
                    server.CreateDisabledAlerts();
                }
                else
                {
                    LOG.DebugFormat("Monitored server {0} has been registered {1} days ago, this is less then 14 day grace period.   The server will continue being monitored.", server.ServerName, t.Days);
                }
            }
        }

        /// <summary>
        /// Callers hold _lock. This method replaces the cache first, then either redistributes
        /// server licenses (status OK) or, when enforcing, disables every server (any other
        /// status).
        /// </summary>
        private static void CheckLicense(bool enforce, LicenseSummary license)
        {
            using (LOG.DebugCall())
            {
                LOG.Debug("enforce = ", enforce);

                _currentLicense = license;

                if (_currentLicense.Status == LicenseStatus.OK)
                {
                    if (enforce)
                    {
                        ServiceEngine.Instance.ResumeAllCollection();
                    }

                    // The time left is measured against local time, and a past expiration gives a
                    // negative span, which is below either threshold.
                    TimeSpan remain = _currentLicense.Expiration - DateTime.Now;
                    LOG.Debug("Remaining time = ", remain);

                    // Trials warn within 7 days of expiry and paid licenses within 14.
                    int remainingDaysWarning = 7;
                    if (!_currentLicense.IsTrial)
                    {
                        remainingDaysWarning = 14;
                    }

                    if (remain < TimeSpan.FromDays(remainingDaysWarning))
                    {
                        string msg = string.Format("License will expire soon: {0}", _currentLicense);
                        LOG.Warn(msg);

                        try
                        {
                            // The event log write is best effort. A failure is logged and does not
                            // stop the license from being applied.
                            Logger.EventLogging.EventLog.WriteEntry(
                                msg, EventLogEntryType.Warning, 31000, 1);
                        }
                        catch (Exception exc)
                        {
                            LOG.Error("Error writing to the event log for message:\n {0} \nError: {1}", msg, exc.ToString());
                        }
                    }

                    // Disable monitoring on servers over the license limit.
                    var Servers = Helpers.RepositoryHelper.GetSPMonitoredServers2();
                    int LicensedServerCount = _currentLicense.LicensedServers;
                    List<SPMonitoredServer> MonitoredLicensedServers = new List<SPMonitoredServer>();
                    List<SPMonitoredServer> UnmonitoredUnlicensedServers = new List<SPMonitoredServer>();
                    List<SPMonitoredServer> DuplicateServers = new List<SPMonitoredServer>();


                    // Servers used as URLs are ignored entirely. Of the rest, the first occurrence
                    // of each host is sorted into licensed or candidate lists, and later matches
                    // are set aside as duplicates.
                    for (int l = 0; l < Servers.Count; l++)
                    {
                        if (!Servers[l].UsedAsURL)
                        {
                            // Build a list of allowable servers for license distribution
                            SPMonitoredServer monitoredServer = Servers[l];
                            bool Dup = false;
                            // Only earlier entries are compared, so the first matching host in
                            // list order counts as the original.
                            for (int dupcheck = 0; dupcheck < l; dupcheck++)
                            {
                                if (Statics.HostsMatch(monitoredServer.ServerName, Servers[dupcheck].ServerName))
                                {
                                    // This is a duplicate, so make a note to set its license on
                                    // to be the same as the original
                                    DuplicateServers.Add(monitoredServer);
                                    Dup = true;
                                    break;
                                }
                            }

                            if (!Dup)
                            {
                                // Dedicated mail servers and SQL cluster main servers never enter
                                // either list, so they neither use up nor receive a license here.
                                if (monitoredServer.LicenseAllocated && !monitoredServer.UsedAsDedicatedMailServer &&
                                    !monitoredServer.IsSQLClusterMain)
                                {
                                    MonitoredLicensedServers.Add(monitoredServer);
                                }
                                else if (!monitoredServer.LicenseAllocated && !monitoredServer.DontAutoLicense &&
                                         !monitoredServer.UsedAsDedicatedMailServer && !monitoredServer.IsSQLClusterMain)
                                {
                                    // if we didnt set the don't autolicense flag,
                                    // and its not an IS dedicated mail server
                                    // and its not an IS cluster SQL server
                                    UnmonitoredUnlicensedServers.Add(monitoredServer);
                                }
                            }
                        }
                    }

                    // With an unlimited count, every eligible unlicensed server receives a
                    // license.
                    if (LicensedServerCount == FENSAREXLic.Unlimited)
                    {

                        for (int l = 0; l < UnmonitoredUnlicensedServers.Count; l++)
                        {
                            UnmonitoredUnlicensedServers[l].LicenseAllocated = true;
                        }
                    }
                    else if (LicensedServerCount > MonitoredLicensedServers.Count)
                    {
                        // For example, a limit of 5 with 3 licensed servers leaves 2, so only the
                        // first 2 candidates in list order get licenses and the rest stay
                        // unlicensed.
                        int LeftToAllocate = LicensedServerCount - MonitoredLicensedServers.Count;
                        for (int l = 0; l < Math.Min(UnmonitoredUnlicensedServers.Count, LeftToAllocate); l++)
                        {
                            UnmonitoredUnlicensedServers[l].LicenseAllocated = true;
                        }
                    }
                    else if (LicensedServerCount < MonitoredLicensedServers.Count)
                    {
                        // Licenses are taken back from the end of the list. With a limit of 2 and
                        // 4 licensed servers, entries at indexes 3 and 2 lose theirs, and the
                        // first 2 keep theirs.
                        for (int l = MonitoredLicensedServers.Count - 1; l >= LicensedServerCount; l--)
                        {
                            MonitoredLicensedServers[l].LicenseAllocated = false;
                            LOG.ErrorFormat("Monitored Server count exceeds License Limit: {0}\nServer {1} registered on {2} used to have an active license, and now does not.",
                            _currentLicense, MonitoredLicensedServers[l].ServerName, MonitoredLicensedServers[l].RegisteredDate);

                            // A server that loses its license here is deactivated only if it is
                            // also past the grace period measured from its registration date.
                            DeactivateUnlicensedServerPastGracePeriod(MonitoredLicensedServers[l]);
                        }
                    }
                    else
                    {
                        // No change - we're already licensing the correct number of servers.

                    }

                    // before saving, we need to make sure we reassigned the dup servers license flag to
                    // their original from the active server list
                    for (int dupinx = 0; dupinx < DuplicateServers.Count; dupinx++)
                    {
                        // Duplicates copy the license flag from the first server whose name
                        // matches case-insensitively, so they follow their original without using
                        // up a count.
                        SPMonitoredServer orig = null;
                        for (int originx = 0; originx < Servers.Count; originx++)
                        {
                            if (Servers[originx].ServerName.ToLower().CompareTo(DuplicateServers[dupinx].ServerName.ToLower()) == 0)
                            {
                                orig = Servers[originx];
                                break;
                            }
                        }
                        // If no name matches, the duplicate keeps whatever flag it had.
                        if (orig != null) DuplicateServers[dupinx].LicenseAllocated = orig.LicenseAllocated;
                    }

                    // Every server is saved, including URL and mail entries that were excluded
                    // above, so all flag changes made in this pass are persisted.
                    for (int l = 0; l < Servers.Count; l++)
                    {
                        // The grace check runs before the save, so a deactivation it makes is
                        // stored in the same call.
                        if (!Servers[l].UsedAsURL && !Servers[l].UsedAsMailServer)
                        {
                            DeactivateUnlicensedServerPastGracePeriod(Servers[l]);
                        }


                        Helpers.RepositoryHelper.AddSPMonitoredServer(Servers[l]);
                        // We are going to track unlicensed servers after some grace period just for awareness.    
                        if (!Servers[l].LicenseAllocated && Servers[l].IsNewServer && Servers[l].UsedAsWFEHost)
                        {
                            // New unlicensed web front-end servers are logged with the date their
                            // 14-day grace ends.
                            LOG.ErrorFormat("Monitored Server count exceeds License Limit: {0}\nServer {1} registered on {2} has a 14 day grace period which will expire {3}",
                                            _currentLicense, Servers[l].ServerName, Servers[l].RegisteredDate,Servers[l].RegisteredDate.AddDays(14));
                        }
                        else if (!Servers[l].LicenseAllocated)
                            {
                                // Older unlicensed web front-end servers are logged only within 20
                                // days of registration, which limits how long these errors keep
                                // repeating.
                                if (((DateTime.UtcNow - Servers[l].RegisteredDate).TotalDays < 20) && Servers[l].UsedAsWFEHost)
                            {
                                LOG.ErrorFormat("Monitored Server count exceeds License Limit: {0}\nServer {1} registered on {2} has gone over the 14 day grace period which expired {3}.",
                                            _currentLicense, Servers[l].ServerName, Servers[l].RegisteredDate, Servers[l].RegisteredDate.AddDays(14));
                            }
                        }
                    }
                }
                else
                {
                    LOG.ErrorFormat("License Violation: {0}", _currentLicense);
                    if (enforce)
                    {
                        // On a violation with enforcement on, collection stops and every server
                        // loses its license.
                        ServiceEngine.Instance.SuspendAllCollection();

                        // Disable all monitoring.
                        var servers = Helpers.RepositoryHelper.GetSPMonitoredServers2();
                        foreach (var server in servers)
                        {
                            // Only the cleared license flag is saved; Active is set to false after
                            // the save call.
                            server.LicenseAllocated = false;
                            Helpers.RepositoryHelper.AddSPMonitoredServer(server);
                            server.Active = false;
                            server.CreateDisabledAlerts();
                        }
                    }
                }

                // Only enforcing checks move LastChecked, so non-enforcing checks do not delay the
                // next periodic check.
                if (enforce)
                {
                    _lastChecked = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Summarizes the license from the license keys in the database or an explicit list.
        /// </summary>
        /// <param name="transaction">SqlTransaction object.</param>
        /// <param name="connection">SqlConnection object.</param>
        /// <param name="keyList">Optional list of keys to summarize.  Null or an empty list causes repository keys to be used.</param>
        /// <returns>The LicenseSummary object.</returns>
        private static LicenseSummary GetLicenseSummary(SqlTransaction transaction, SqlConnection connection, List<string> keyList)
        {
            using (LOG.DebugCall())
            {
                // The limit stays -1 if the procedure returns a null server count.
                int serverCountLimit = -1;
                String instanceName = null;
                bool getKeysFromRepository = true;

                // A caller's empty list is filled in place with the repository keys, and
                // AddLicenseKeys and RemoveLicenseKeys rely on this to see the stored keys.
                if (keyList == null)
                {
                    LOG.Debug("keyList is null, will get keys from repository.");
                    keyList = new List<string>();
                }
                else
                {
                    LOG.Debug("keyList.Count = ", keyList.Count);
                }


                try
                {
                    using (SqlCommand cmd = SqlHelper.CreateCommand(connection, "p_GetSPLicenseKeys"))
                    {
                        // The command must be enlisted in the caller's transaction when there is
                        // one, because ADO.NET rejects commands on a connection with a pending
                        // transaction that are not enlisted.
                        cmd.Transaction = transaction;
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            // A non-empty list is summarized as given. The reader is still opened
                            // only so the procedure runs and fills its output parameters.
                            if (keyList.Count == 0)
                            {
                                int keyOrd = reader.GetOrdinal("LicenseKey");
                                while (reader.Read())
                                {
                                    string key = reader.GetString(keyOrd);
                                    keyList.Add(key);
                                }
                            }
                            else
                            {
                                getKeysFromRepository = false;
                            }
                        }

                        // Output parameters are read only after the reader is disposed, because
                        // ADO.NET fills them once the reader is closed.
                        SqlParameter serverCountParam = cmd.Parameters["@ReturnServerCount"];
                        var serverCountSql = (System.Data.SqlTypes.SqlInt32)serverCountParam.SqlValue;
                        if (!serverCountSql.IsNull)
                        {
                            serverCountLimit = serverCountSql.Value;
                        }

                        SqlParameter farmCountParam = cmd.Parameters["@ReturnFarmCount"];
                        var farmCountSql = (System.Data.SqlTypes.SqlInt32)farmCountParam.SqlValue;
                        if (!farmCountSql.IsNull)
                        {
                            farmCountSql.Value.ToString();
                        }

                        SqlParameter instanceNameParam = cmd.Parameters["@ReturnInstanceName"];
                        var instanceNameSql = (System.Data.SqlTypes.SqlString)instanceNameParam.SqlValue;
                        instanceName = instanceNameSql.Value;

                        // A trial is created only when the keys came from the repository and none
                        // exist, never for a list the caller supplied.
                        if (getKeysFromRepository && (keyList.Count == 0))
                        {
                            keyList.Add(CreateTrial(transaction, connection, instanceName));
                        }
                    }

                    LicenseSummary summary
                            = LicenseSummary.SummarizeKeys(serverCountLimit, instanceName, keyList);

                    LOG.Info("Returning license: ", summary);
                    return summary;

                }
                catch (Exception exc)
                {
                    // Every failure is wrapped, including a ServiceException, so callers get a
                    // ServiceException whose inner exception holds the cause.
                    LOG.Fatal(exc);
                    throw new ServiceException("Error unknown", exc);
                }
            }

        }

        // Used - internal.
        private static string CreateTrial(SqlTransaction transaction, SqlConnection connection, string instance)
        {

            using (LOG.DebugCall())
            {

                // The query goes through the transaction when there is one, for the same
                // enlistment reason as the key read.
                DateTime creationDate = transaction != null
                     ? (DateTime)SqlHelper.ExecuteScalar(transaction, CommandType.Text, "select dbo.fn_GetSPDatabaseCreationDate()")
                     : (DateTime)SqlHelper.ExecuteScalar(connection, CommandType.Text, "select dbo.fn_GetSPDatabaseCreationDate()");

                FENSAREXLic trial = new FENSAREXLic();

                // The trial expires 14 days after the database was created, so recreating it later
                // gives the same expiration rather than a fresh period.
                trial.ExpirationDate = creationDate.AddDays(14);
                trial.IsTrial = true;
                trial.Limit1 = (int)FENSAREXLic.Unlimited;
                trial.ProductID = 3000;
                trial.ProductVersion = new Version(2, 0);
                trial.SetScopeHash(instance);
                // The key string is produced with the bytes from LicensePW.
                string result = trial.GetKeyString(LicensePW());

                // The trial key is stored at once, inside the caller's transaction if there is
                // one, so later summaries read it from the repository.
                AddKeysUnchecked(transaction, connection, new[] { result });

                return result;
            }
        }

        // Used - from UI, add, delete
        private static void ReplaceLicenseKeys(SqlTransaction transaction, IEnumerable<string> keyList)
        {
            using (LOG.DebugCall())
            {

                if (keyList == null)
                {
                    throw new ServiceException("The list of keys is null.");
                }

                // An incoming List is used directly; any other sequence is copied once so that it
                // can be counted and enumerated again.
                List<string> list = keyList as List<string> ?? new List<string>(keyList);

                if (list.Count == 0)
                {
                    throw new ServiceException("The list of keys is empty.");
                }


                LicenseSummary summary;


                // Because the list is non-empty, the summary covers only the replacement keys and
                // ignores what is stored.
                summary = GetLicenseSummary(transaction, transaction.Connection, list);

                if (null != summary.BadKey)
                {
                    throw new ServiceException(string.Format("Can't add key '{0}'.  {1}", summary.BadKey.KeyString, summary.BadKey.Comment));
                }

                var status = summary.Status;

                switch (status)
                {
                    case LicenseStatus.OK:

                        // The delete runs in the same transaction as the inserts, so a failure in
                        // either is undone by the rollback in SetLicenseKeys.
                        SqlHelper.ExecuteNonQuery(transaction, "p_DeleteSPLicenseKey", DBNull.Value);
                        AddKeysUnchecked(transaction, transaction.Connection, list);

                        break;

                    // Expired and unrecognised statuses both fall to the generic error, so only OK
                    // replaces the keys.
                    case LicenseStatus.CountExceeded:
                        throw new ServiceException(
                            "The number of currently monitored servers is greater than the number allowed by the specified key(s).");

                    case LicenseStatus.Expired:
                    default:
                        throw new ServiceException("Internal error in license check.");
                }
            }
        }

        // Used - from UI, delete licenses.
        private static void RemoveLicenseKeys(SqlTransaction transaction, IEnumerable<string> removeKeys)
        {
            using (LOG.DebugCall())
            {
                List<string> remainingKeys = new List<string>();
                // The empty list comes back filled with the stored keys, which lets the removal be
                // checked against the real key set.
                LicenseSummary summary = GetLicenseSummary(transaction, transaction.Connection, remainingKeys);

                // The removal is checked only when the current keys are valid. If they are already
                // in violation, the keys are deleted without this check.
                if (LicenseStatus.OK == summary.Status)
                {
                    LOG.Debug("No violation with current keys.");
                    // List.Remove drops only the first matching occurrence, and keys that are not
                    // stored are ignored.
                    foreach (string key in removeKeys)
                    {
                        remainingKeys.Remove(key);
                    }

                    summary = LicenseSummary.SummarizeKeys(summary.MonitoredServers, summary.Repository, remainingKeys);

                    switch (summary.Status)
                    {
                        case LicenseStatus.CountExceeded:
                            throw new ServiceException("Removing the specified key(s) would make the number of licensed servers less than the number of monitored servers.");
                        case LicenseStatus.Expired:
                            throw new ServiceException("Removing the specified key(s) would result in an expired license.");
                        case LicenseStatus.NoValidKeys:
                            throw new ServiceException("Removing the specified key(s) would leave no valid keys.");
                    }
                }

                // One command is reused for each key, with its parameter values reassigned before
                // every execution.
                using (SqlCommand cmd = SqlHelper.CreateCommand(transaction.Connection, "p_DeleteSPLicenseKey"))
                {
                    cmd.Transaction = transaction;
                    foreach (string key in removeKeys)
                    {

                        SqlHelper.AssignParameterValues(cmd.Parameters,
                                                        new object[]
                                                        {
                                                            key,
                                                        });

                        cmd.ExecuteNonQuery();

                    }

                }
            }
        }


        // Used - from UI, add license.
        private static void AddLicenseKeys(SqlTransaction transaction, IEnumerable<string> addList)
        {
            using (LOG.DebugCall())
            {
                List<string> newList = new List<string>();
                // The empty list is filled in place with the stored keys, so the new keys are
                // appended to them.
                LicenseSummary oldSummary = GetLicenseSummary(transaction, transaction.Connection, newList);

                newList.AddRange(addList);
                // The combined set is summarized with the counts from the current summary, without
                // another database read.
                LicenseSummary newSummary = LicenseSummary.SummarizeKeys(oldSummary.MonitoredServers, oldSummary.Repository, newList);

                // A bad key in the combined set aborts the add, unless the current summary already
                // reported a bad key and the reference comparison on the two key strings succeeds.
                if (newSummary.BadKey != null)
                {
                    if (oldSummary.BadKey == null || !ReferenceEquals(oldSummary.BadKey.KeyString, newSummary.BadKey.KeyString))
                    {
                        throw new ServiceException(string.Format("Can't add key '{0}'.  {1}",
                                                                newSummary.BadKey.KeyString, newSummary.BadKey.Comment));
                    }
                }

                // Only the new keys are inserted; the stored ones are already there.
                AddKeysUnchecked(transaction, transaction.Connection, addList);
            }
        }

        /// <param name="connection">Sql connection passed by the caller of this method so this method can be
        /// called in the context of a transaction.</param>
        /// <param name="keyList">Keys to add without checking.</param>
        private static void AddKeysUnchecked(SqlTransaction transaction, SqlConnection connection, IEnumerable<string> keyList)
        {
            using (SqlCommand cmd = SqlHelper.CreateCommand(connection, "p_AddSPLicenseKey"))

            {
                cmd.Transaction = transaction;

                foreach (string key in keyList)
                {
                    // Null entries are skipped, and the remaining keys are inserted in order, each
                    // with a null second parameter.
                    if (key != null)
                    {

                        SqlHelper.AssignParameterValues(cmd.Parameters,
                                                        new object[]
                                                        {
                                                            key,
                                                            DBNull.Value,
                                                        });

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }



        /// <summary>
        /// Returns the SHA-1 digest of the machine name joined to the current process id, encoded
        /// as UTF-16, so the result depends on the machine and the running process.
        /// </summary>
        private static byte[] LicensePW()
        {
            using (SHA1Managed sha1 = new SHA1Managed())
            {

                Process p = Process.GetCurrentProcess();

                string toHash = p.MachineName + p.Id;

                UnicodeEncoding encoding = new UnicodeEncoding();

                return sha1.ComputeHash(encoding.GetBytes(toHash));
            }
        }
    }
}
