/*
 * Serves remote requests about metric statistics, alert notification settings and metric threshold
 * templates, reading and writing them through the repository helpers. Each public method opens a
 * debug-call log scope, checks server state and user access, and then does its repository work
 * while impersonating the service identity; any exception is logged under a method-qualified name
 * and rethrown. Alert rules are eight boolean settings stored as named repository values.
 * Templates are created by name after a uniqueness check and then filled with threshold rows taken
 * from a caller's list, another template, or a server's, page's or farm's current thresholds. The
 * protected helper at the end works in reverse, writing template values onto existing thresholds
 * that share a metric.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Management;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;


namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {

        /// <summary>
        /// Returns the average, minimum, maximum and standard deviation statistics for one metric
        /// of one monitored page at the given UTC time, exactly as the repository helper returns
        /// them; this method adds no filtering or defaulting of its own.
        /// </summary>
        public SPMetricStats GetSPMetricStats_byPage_Metric(int SPMonitoredPageID, int Metric, DateTime UTCOccurrenceDateTime)
        {
            using (logX.DebugCall())
            {
                // Runs before the impersonation block opens, so the server-state and access check
                // sees the calling thread's identity rather than the service identity.
                CheckServerStateAndUserAccess();
                SPMetricStats retVal = null;
                // The using block ends the impersonation when the block exits, whether the
                // repository call returns normally or throws.
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        retVal = RepositoryHelper.GetSPPageStatistics_AvgMinMaxStdev_byPageID_Metric(SPMonitoredPageID, Metric, UTCOccurrenceDateTime);
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricStats_byPage_Metric", e);
                        // A bare throw rethrows the original exception with its stack trace
                        // intact, so the caller receives the repository failure rather than a
                        // wrapped one.
                        throw;
                    }
                }// using impersonate
                return retVal;

            }// using logX.DebugCall
        }

        /// <summary>
        /// Writes only the comment of each record back to the repository; no other fields of
        /// SPMetricInfo are passed on by this method.
        /// </summary>
        public void UpdateSPMetricInfo(List<SPMetricInfo> records)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // Records are updated one at a time in list order. If one update throws,
                        // the loop stops there and the records before it stay updated. A null list
                        // throws NullReferenceException, which is logged and rethrown like any
                        // other failure.
                        foreach (SPMetricInfo record in records)
                        {
                            RepositoryHelper.UpdateSPMetricInfoComment(record);
                        }
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateSPMetricInfo", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }



        /// <summary>
        /// Reads the eight alert flags, for e-mail and event-log notification across the server,
        /// page-load, page-details and content categories, into out parameters. A setting that the
        /// repository does not hold falls back to its default: e-mail off, event log on.
        /// </summary>
        public void GetAlertRules(
            out bool serverEmail,
            out bool serverEventLog,
            out bool pageLoadEmail,
            out bool pageLoadEventLog,
            out bool pageDetailsEmail,
            out bool pageDetailsEventLog,
            out bool contentEmail,
            out bool contentEventLog
        )
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // set defaults
                        serverEmail = false;
                        // C# requires every out parameter to be assigned before use; these
                        // assignments also supply the fallback value passed into each read below.
                        serverEventLog = true;
                        pageLoadEmail = false;
                        pageLoadEventLog = true;
                        pageDetailsEmail = false;
                        pageDetailsEventLog = true;
                        contentEmail = false;
                        contentEventLog = true;
                        // get from DB
                        serverEmail = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.ServerEMail", serverEmail);

                        serverEventLog = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.ServerEventLog", serverEventLog);

                        // The page-load flags are stored under the "Page" keys; the parameter
                        // names and the key names differ, so keep this mapping in step with
                        // UpdateAlertRules.
                        pageLoadEmail = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.PageEMail", pageLoadEmail);

                        pageLoadEventLog = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.PageEventLog", pageLoadEventLog);

                        // The page-details flags are stored under the "ComponentAnalysis" keys;
                        // UpdateAlertRules writes to the same two keys.
                        pageDetailsEmail = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.ComponentAnalysisEMail", pageDetailsEmail);

                        pageDetailsEventLog = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.ComponentAnalysisEventLog", pageDetailsEventLog);

                        contentEmail = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.ContentEMail", contentEmail);

                        contentEventLog = Jobs.GroomDatabase.GetSPRepositoryInfo_boolValWithDefault(
                            "ISPDM.Global.ContentEventLog", contentEventLog);
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetAlertRules", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }
        /// <summary>
        /// Stores the eight alert flags under the same keys that GetAlertRules reads, so a value
        /// written here comes back unchanged from the next GetAlertRules call.
        /// </summary>
        public void UpdateAlertRules(
            bool serverEmail,
            bool serverEventLog,
            bool pageLoadEmail,
            bool pageLoadEventLog,
            bool pageDetailsEmail,
            bool pageDetailsEventLog,
            bool contentEmail,
            bool contentEventLog
        )
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // The flags are written as eight separate calls in this order. If one call
                        // throws, the settings already written stay changed and the later ones
                        // keep their old values.
                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.ServerEMail", serverEmail);

                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.ServerEventLog", serverEventLog);

                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.PageEMail", pageLoadEmail);

                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.PageEventLog", pageLoadEventLog);

                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.ComponentAnalysisEMail", pageDetailsEmail);

                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.ComponentAnalysisEventLog", pageDetailsEventLog);

                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.ContentEMail", contentEmail);

                        Jobs.GroomDatabase.SetSPRepositoryInfo_boolVal(
                            "ISPDM.Global.ContentEventLog", contentEventLog);
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.UpdateAlertRules", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }

        /// <summary>
        /// Returns the template list as the repository helper returns it, without adding any
        /// thresholds of its own.
        /// </summary>
        public List<SPMetricTemplate> GetSPMetricTemplates()
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                List<SPMetricTemplate> retVal = null;
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        retVal = RepositoryHelper.GetSPMetricTemplates();
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricTemplates", e);
                        throw;
                    }
                }// using impersonate
                return retVal;

            }// using logX.DebugCall
        }
        /// <summary>
        /// Returns the threshold rows stored under the given template ID. CopySPMetricTemplate
        /// reads thresholds through the same repository call.
        /// </summary>
        public List<SPMetricTemplateThreshold> GetSPMetricTemplateThresholds(int TemplateID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                List<SPMetricTemplateThreshold> retVal = null;
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        retVal = RepositoryHelper.GetSPMetricTemplateThresholds(TemplateID);
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.GetSPMetricTemplateThresholds", e);
                        throw;
                    }
                }// using impersonate

                return retVal;
            }// using logX.DebugCall
        }

        /// <summary>
        /// Creates a template holding only a name and returns the object the repository helper
        /// gives back. The copy and create-from methods below use this template's TemplateID for
        /// every threshold they add, and they call this method first so that a duplicate name stops
        /// them before any threshold is written.
        /// </summary>
        public SPMetricTemplate AddSPMetricTemplate(string templateName)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                SPMetricTemplate retVal = null;
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        SPMetricTemplate template = RepositoryHelper.GetSPMetricTemplate_byName(templateName);
                        // A name that already matches a stored template raises a plain Exception,
                        // so no duplicate is added. The check and the insert are two separate
                        // repository calls.
                        if (template != null)
                            throw new Exception("A Metric Template with name " + templateName + " already exists.");
                        template = RepositoryHelper.AddSPMetricTemplate(new SPMetricTemplate() { Name = templateName });
                        retVal = template;
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddSPMetricTemplate", e);
                        throw;
                    }
                }// using impersonate
                return retVal;
            }// using logX.DebugCall
        }
        /// <summary>
        /// Attaches the given thresholds to a template and returns that template. A TemplateID of 0
        /// marks a template that is not yet stored, and such a template is first created by name.
        /// </summary>
        public SPMetricTemplate AddSPMetricTemplateThresholds(SPMetricTemplate template, List<SPMetricTemplateThreshold> thresholds)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // For example, a template with TemplateID 0 and the name "Web" is created
                        // as a new template, which then supplies the ID for every threshold. If
                        // "Web" already exists, AddSPMetricTemplate throws before any threshold is
                        // added.
                        if (template.TemplateID == 0)
                            template = AddSPMetricTemplate(template.Name);

                        foreach (SPMetricTemplateThreshold threshold in thresholds)
                        {
                            // Each threshold object in the list has its TemplateID overwritten
                            // with the target template's ID before it is inserted, whatever ID it
                            // carried before.
                            threshold.TemplateID = template.TemplateID;
                            RepositoryHelper.AddSPMetricTemplateThreshold(threshold);
                        }
                        // Returning from inside the try still disposes the impersonation, because
                        // the using block ends as the method exits.
                        return template;
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddSPMetricTemplateThresholds", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }
        /// <summary>
        /// Wraps the name in a new SPMetricTemplate and passes it to the overload above, which
        /// creates the template when its TemplateID is 0.
        /// </summary>
        public SPMetricTemplate AddSPMetricTemplateThresholds(string templateName, List<SPMetricTemplateThreshold> thresholds)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        SPMetricTemplate template = new SPMetricTemplate();
                        template.Name = templateName;
                        // The nested call repeats the access check and impersonation. An exception
                        // raised inside it is logged there and then again by this catch under the
                        // same method name before it reaches the caller.
                        return AddSPMetricTemplateThresholds(template, thresholds);
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.AddSPMetricTemplateThresholds", e);
                        throw;
                    }
                }// using impersonate
            }// using logX.DebugCall
        }

        /// <summary>
        /// Refuses a template whose TemplateID is 0 and otherwise passes the template object to the
        /// repository delete.
        /// </summary>
        public void DeleteSPMetricTemplate(SPMetricTemplate template)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // A TemplateID of 0 stands for a template that was never stored, so the
                        // method throws instead of calling the repository.
                        if (template.TemplateID == 0)
                            throw new Exception("Trying to delete an un-saved metric template.");

                        RepositoryHelper.DeleteSPMetricTemplate(template);
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.DeleteSPMetricTemplate", e);
                        throw;
                    }
                }// using impersonate
            }// using logX.DebugCall
        }
        /// <summary>
        /// Same rule as the overload above, for callers that hold only the ID.
        /// </summary>
        public void DeleteSPMetricTemplate(int TemplateID)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        if (TemplateID == 0)
                            throw new Exception("Trying to delete an un-saved metric template.");

                        // The repository delete takes a template object, so a temporary one is
                        // built that carries only the ID.
                        RepositoryHelper.DeleteSPMetricTemplate(new SPMetricTemplate() { TemplateID = TemplateID });
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.DeleteSPMetricTemplate", e);
                        throw;
                    }
                }// using impersonate
            }// using logX.DebugCall
        }
        /// <summary>
        /// Deletes each threshold in turn. Unlike template deletion, a threshold whose TemplateID
        /// is 0 does not stop the whole call: it is skipped with a warning and the rest of the list
        /// is still processed.
        /// </summary>
        public void DeleteSPMetricTemplateThresholds(List<SPMetricTemplateThreshold> thresholds)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        foreach (SPMetricTemplateThreshold threshold in thresholds)
                        {
                            // This check looks at the TemplateID the threshold belongs to, not at
                            // any ID of the threshold itself.
                            if (threshold.TemplateID == 0)
                            {
                                logX.Warn("Trying to delete an un-saved metric template threshold.");
                                continue;
                            }
                            RepositoryHelper.DeleteSPMetricTemplateThreshold(threshold);
                        }
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.DeleteSPMetricTemplateThresholds", e);
                        throw;
                    }
                }// using impersonate
            }// using logX.DebugCall
        }

        /// <summary>
        /// Creates a new template under the new name and gives it a copy of every threshold stored
        /// under the original template's ID. If the original has no thresholds, the new template
        /// still exists but is empty.
        /// </summary>
        public SPMetricTemplate CopySPMetricTemplate(SPMetricTemplate original, string newTemplateName)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // first create the new template (will throw if template name not unique)
                        SPMetricTemplate newTemplate = AddSPMetricTemplate(newTemplateName);

                        // The thresholds are read after the new template is stored. If an insert
                        // throws partway through, this method does not delete the new template or
                        // the thresholds already added.
                        List<SPMetricTemplateThreshold> originalThresholds = RepositoryHelper.GetSPMetricTemplateThresholds(original.TemplateID);
                        foreach (SPMetricTemplateThreshold threshold in originalThresholds)
                        {
                            // Changing the TemplateID on each loaded row and adding it again
                            // stores a copy under the new template; the original template's rows
                            // are not touched by this loop.
                            threshold.TemplateID = newTemplate.TemplateID;
                            RepositoryHelper.AddSPMetricTemplateThreshold(threshold);
                        }
                        return newTemplate;
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.CopySPMetricTemplate", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }
        /// <summary>
        /// Builds a template from the thresholds currently stored for one server. Each
        /// SPMetricThreshold is converted into a new SPMetricTemplateThreshold, since the two types
        /// differ.
        /// </summary>
        public SPMetricTemplate CreateSPMetricTemplateFromServer(SPMonitoredServer server, string newTemplateName)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // first create the new template (will throw if template name not unique)
                        SPMetricTemplate newTemplate = AddSPMetricTemplate(newTemplateName);

                        // A server with no thresholds gives an empty template, because the
                        // template was created before this read.
                        List<SPMetricThreshold> originalThresholds = RepositoryHelper.GetSPMetricThreshold_byServer(server.SPServerID);
                        foreach (SPMetricThreshold threshold in originalThresholds)
                        {
                            SPMetricTemplateThreshold templateThreshold = new SPMetricTemplateThreshold();
                            templateThreshold.TemplateID = newTemplate.TemplateID;
                            // The TemplateID is set before the threshold values are copied in.
                            // CopyFromThreshold is shown here only as a call.
                            templateThreshold.CopyFromThreshold(threshold);
                            RepositoryHelper.AddSPMetricTemplateThreshold(templateThreshold);
                        }
                        return newTemplate;
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.CreateSPMetricTemplateFromServer", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }
        /// <summary>
        /// Same steps as the server variant, taking the source thresholds from one monitored page
        /// by its SPMonitoredPageID.
        /// </summary>
        public SPMetricTemplate CreateSPMetricTemplateFromPage(SPMonitoredPage page, string newTemplateName)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // first create the new template (will throw if template name not unique)
                        SPMetricTemplate newTemplate = AddSPMetricTemplate(newTemplateName);

                        // Reads the page's thresholds only after the new template has been
                        // created, so a failure here leaves that template in place.
                        List<SPMetricThreshold> originalThresholds = RepositoryHelper.GetSPMetricThreshold_byPage(page.SPMonitoredPageID);
                        foreach (SPMetricThreshold threshold in originalThresholds)
                        {
                            SPMetricTemplateThreshold templateThreshold = new SPMetricTemplateThreshold();
                            templateThreshold.TemplateID = newTemplate.TemplateID;
                            templateThreshold.CopyFromThreshold(threshold);
                            RepositoryHelper.AddSPMetricTemplateThreshold(templateThreshold);
                        }
                        return newTemplate;
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.CreateSPMetricTemplateFromPage", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }
        /// <summary>
        /// Same steps as the server variant, taking the source thresholds from a whole farm by its
        /// SPFarmID.
        /// </summary>
        public SPMetricTemplate CreateSPMetricTemplateFromFarm(SPMonitoredFarm farm, string newTemplateName)
        {
            using (logX.DebugCall())
            {
                CheckServerStateAndUserAccess();
                using (Impersonate impersonate = new
                    Impersonate(ServiceEngine.Instance.serviceIdentity))
                {
                    try
                    {
                        // first create the new template (will throw if template name not unique)
                        SPMetricTemplate newTemplate = AddSPMetricTemplate(newTemplateName);

                        // As in the other create-from methods, a duplicate name throws in
                        // AddSPMetricTemplate before this read is made.
                        List<SPMetricThreshold> originalThresholds = RepositoryHelper.GetSPMetricThreshold_byFarm(farm.SPFarmID);
                        foreach (SPMetricThreshold threshold in originalThresholds)
                        {
                            SPMetricTemplateThreshold templateThreshold = new SPMetricTemplateThreshold();
                            templateThreshold.TemplateID = newTemplate.TemplateID;
                            templateThreshold.CopyFromThreshold(threshold);
                            RepositoryHelper.AddSPMetricTemplateThreshold(templateThreshold);
                        }
                        return newTemplate;
                    }
                    catch (Exception e)
                    {
                        logX.Error("Melretro.SharePoint.DiagnosticManager.CoreServices.ServiceEngineRemoteControl.CreateSPMetricTemplateFromFarm", e);
                        throw;
                    }
                }// using impersonate

            }// using logX.DebugCall
        }



        #region Protected Helpers

        /// <summary>
        /// Overwrites each current threshold with the template threshold for the same metric and
        /// stores it through the repository. It does no access check, impersonation or error
        /// logging of its own.
        /// </summary>
        protected void ApplySPMetricTemplateThresholds(List<SPMetricTemplateThreshold> templateThresholds, List<SPMetricThreshold> currentThresholds)
        {
            // for each metric
            foreach (SPMetricThreshold oldThreshold in currentThresholds)
            {
                // get the template value
                SPMetricTemplateThreshold templateThreshold = null;
                // Linear search, so every current threshold scans the template list once. If
                // several template entries share a metric, the first one in list order is used.
                foreach (SPMetricTemplateThreshold templateThresholdTemp in templateThresholds)
                {
                    if (templateThresholdTemp.Metric == oldThreshold.Metric)
                    {
                        templateThreshold = templateThresholdTemp;
                        break;
                    }
                }
                // A current threshold with no matching template metric is left unchanged and is
                // not written back.
                if (templateThreshold != null)
                {
                    // apply it
                    templateThreshold.ApplyToThreshold(oldThreshold);
                    // The changed current threshold object is passed to the repository's add call
                    // after the template values have been applied to it.
                    RepositoryHelper.AddSPMetricThreshold(oldThreshold);
                }

            }// for each metric
        }

        #endregion

    }// class

}// ns
