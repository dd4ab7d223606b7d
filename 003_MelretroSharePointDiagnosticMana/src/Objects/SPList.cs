/*
 * Holds one SharePoint list's stored row together with size, age and version statistics gathered
 * from its items, and moves it between SQL Server and memory. ReadDataReader builds an instance
 * from a result row, and LogLoadInsertParms fills stored-procedure parameters by name from the
 * same fields, so column names, parameter names and fields must stay in step. RecordListItem is
 * called once per list-item XML element and adds to the folder, document, size-bucket, age-bucket,
 * version and per-extension totals held on the instance. Static helpers read the item's ows_
 * attributes, and CreateAlert and DeleteThisList link the list to the alert and repository layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs;
using Melretro.SharePoint.DiagnosticManager.CoreServices.SPWebServices_Versions;
using System.Data.SqlClient;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using System.Globalization;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    [Serializable]
    public class SPList : SPDataObject
    {
        #region database fields
        /// <summary>
        /// Key of the stored row; copied onto every alert and document profile this list creates.
        /// </summary>
        public int SPListID;
        public int SPSiteID;
        public string SharePointListID = "";
        public string Title = "";
        public DateTime LastModified = MinDateTime();
        public string DefaultViewURL = "";
        public int ItemCount;
        public int BaseType;
        public int ListTemplate;
        public string ListTemplateName = "";
        public string ListTemplateDisplayName = "";
        public int FolderCount;
        public int DocumentCount;
        public long SumDocumentSize;
        public int VersionCount;
        public long SumVersionSize;
        /// <summary>
        /// Size buckets are exclusive: RecordListItem increments exactly one of these seven per
        /// counted document, so their sum tracks DocumentCount.
        /// </summary>
        public int DocCountBySize5M;
        public int DocCountBySize1M;
        public int DocCountBySize500K;
        public int DocCountBySize250K;
        public int DocCountBySize100K;
        public int DocCountBySize50K;
        public int DocCountBySize0K;
        /// <summary>
        /// Age buckets are exclusive in the same way: one increment per counted document, chosen by
        /// whole days since creation.
        /// </summary>
        public int DocCountByAge730;
        public int DocCountByAge365;
        public int DocCountByAge180;
        public int DocCountByAge90;
        public int DocCountByAge60;
        public int DocCountByAge30;
        public int DocCountByAge0;
        public bool IsDeleted;
        public DateTime DeletedWhen = MinDateTime();
        #endregion database fields

        #region extended attributes
        /// <summary>
        /// Per-extension totals keyed by the ows_DocIcon value; null until the first RecordListItem
        /// call creates it.
        /// </summary>
        public Dictionary<string, SPListDocumentProfile> documentProfiles;
        public string SiteURL = "";
        public string WebAppID = "";
        /// <summary>
        /// Used as the alert Instance and format argument when useDocProcessing is set, and in
        /// GetVersions failure log lines.
        /// </summary>
        public string fullListURL = "";
        public int SCID;
        /// <summary>
        /// Chooses whether alerts identify the list by fullListURL (true) or by Title (false).
        /// </summary>
        public bool useDocProcessing;
        /// <summary>
        /// Together with the global version-collection setting, decides whether RecordListItem
        /// calls the version service for each document.
        /// </summary>
        public bool EnableVersioning;
        public int GatherSiteDataErrorCount;
        #endregion extended attributes

        #region custom methods

        /// <summary>
        /// Maps one result row onto a new instance; the result set must contain every named column.
        /// </summary>
        public static SPList ReadDataReader(SqlDataReader dataReader)
        {
            // Columns read by direct cast (SPListID, SPSiteID, LastModified, BaseType,
            // ListTemplate, IsDeleted) must be non-null, because casting DBNull throws
            // InvalidCastException; the others go through helpers that take a fallback value.
            SPList sp = new SPList
            {
                SPListID = (int)dataReader["SPListID"],
                SPSiteID = (int)dataReader["SPSiteID"],
                SharePointListID = getNullableString(dataReader, "SharePointListID", ""),
                Title = getNullableString(dataReader, "Title", ""),
                LastModified = (DateTime)dataReader["LastModified"],
                DefaultViewURL = getNullableString(dataReader, "DefaultViewURL", ""),
                ItemCount = getNullableInt(dataReader, "ItemCount", 0),
                BaseType = (int)dataReader["BaseType"],
                ListTemplate = (int)dataReader["ListTemplate"],
                ListTemplateName = getNullableString(dataReader, "ListTemplateName", ""),
                ListTemplateDisplayName = getNullableString(dataReader, "ListTemplateDisplayName", ""),
                FolderCount = getNullableInt(dataReader, "FolderCount", 0),
                DocumentCount = getNullableInt(dataReader, "DocumentCount", 0),
                SumDocumentSize = getNullableInt64(dataReader, "SumDocumentSize", 0),
                VersionCount = getNullableInt(dataReader, "VersionCount", 0),
                SumVersionSize = getNullableInt64(dataReader, "SumVersionSize", 0),
                DocCountBySize5M = getNullableInt(dataReader, "DocCountBySize5M", 0),
                DocCountBySize1M = getNullableInt(dataReader, "DocCountBySize1M", 0),
                DocCountBySize500K = getNullableInt(dataReader, "DocCountBySize500K", 0),
                DocCountBySize250K = getNullableInt(dataReader, "DocCountBySize250K", 0),
                DocCountBySize100K = getNullableInt(dataReader, "DocCountBySize100K", 0),
                DocCountBySize50K = getNullableInt(dataReader, "DocCountBySize50K", 0),
                DocCountBySize0K = getNullableInt(dataReader, "DocCountBySize0K", 0),
                DocCountByAge730 = getNullableInt(dataReader, "DocCountByAge730", 0),
                DocCountByAge365 = getNullableInt(dataReader, "DocCountByAge365", 0),
                DocCountByAge180 = getNullableInt(dataReader, "DocCountByAge180", 0),
                DocCountByAge90 = getNullableInt(dataReader, "DocCountByAge90", 0),
                DocCountByAge60 = getNullableInt(dataReader, "DocCountByAge60", 0),
                DocCountByAge30 = getNullableInt(dataReader, "DocCountByAge30", 0),
                DocCountByAge0 = getNullableInt(dataReader, "DocCountByAge0", 0),
                IsDeleted = (bool)dataReader["IsDeleted"],
                DeletedWhen = getNullableDateTime(dataReader, "DeletedWhen", MinDateTime()),
                GatherSiteDataErrorCount = getNullableInt(dataReader, "GatherSiteDataErrorCount", 0)
            };
            return sp;
        }

        /// <summary>
        /// For queries that also return the parent site's URL; SiteURL must be present and non-null
        /// since it is cast directly.
        /// </summary>
        public static SPList ReadDataReader2(SqlDataReader dataReader)
        {
            SPList theSPList = ReadDataReader(dataReader);
            theSPList.SiteURL = (string)dataReader["SiteURL"];
            return theSPList;
        }

        /// <summary>
        /// Sets each parameter's Value from the field with the matching name, so one parameter
        /// array serves any procedure whose parameters are a subset of these fields.
        /// </summary>
        public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
        {
            foreach (SqlParameter sqlParm in parameters)
            {
                switch (sqlParm.ParameterName)
                {
                    #region standard objects
                    case "@SPListID": sqlParm.Value = SPListID; break;
                    case "@SPSiteID": sqlParm.Value = SPSiteID; break;
                    case "@SharePointListID": sqlParm.Value = SharePointListID; break;
                    case "@Title": sqlParm.Value = Title; break;
                    case "@LastModified": sqlParm.Value = LastModified; break;
                    case "@DefaultViewURL": sqlParm.Value = DefaultViewURL; break;
                    case "@ItemCount": sqlParm.Value = ItemCount; break;
                    case "@BaseType": sqlParm.Value = BaseType; break;
                    case "@ListTemplate": sqlParm.Value = ListTemplate; break;
                    case "@ListTemplateName": sqlParm.Value = ListTemplateName; break;
                    case "@ListTemplateDisplayName": sqlParm.Value = ListTemplateDisplayName; break;
                    case "@FolderCount": sqlParm.Value = FolderCount; break;
                    case "@DocumentCount": sqlParm.Value = DocumentCount; break;
                    case "@SumDocumentSize": sqlParm.Value = SumDocumentSize; break;
                    case "@VersionCount": sqlParm.Value = VersionCount; break;
                    case "@SumVersionSize": sqlParm.Value = SumVersionSize; break;
                    case "@DocCountBySize5M": sqlParm.Value = DocCountBySize5M; break;
                    case "@DocCountBySize1M": sqlParm.Value = DocCountBySize1M; break;
                    case "@DocCountBySize500K": sqlParm.Value = DocCountBySize500K; break;
                    case "@DocCountBySize250K": sqlParm.Value = DocCountBySize250K; break;
                    case "@DocCountBySize100K": sqlParm.Value = DocCountBySize100K; break;
                    case "@DocCountBySize50K": sqlParm.Value = DocCountBySize50K; break;
                    case "@DocCountBySize0K": sqlParm.Value = DocCountBySize0K; break;
                    case "@DocCountByAge730": sqlParm.Value = DocCountByAge730; break;
                    case "@DocCountByAge365": sqlParm.Value = DocCountByAge365; break;
                    case "@DocCountByAge180": sqlParm.Value = DocCountByAge180; break;
                    case "@DocCountByAge90": sqlParm.Value = DocCountByAge90; break;
                    case "@DocCountByAge60": sqlParm.Value = DocCountByAge60; break;
                    case "@DocCountByAge30": sqlParm.Value = DocCountByAge30; break;
                    case "@DocCountByAge0": sqlParm.Value = DocCountByAge0; break;
                    case "@IsDeleted": sqlParm.Value = IsDeleted; break;
                    case "@DeletedWhen": sqlParm.Value = DeletedWhen; break;
                    case "@GatherSiteDataErrorCount": sqlParm.Value = GatherSiteDataErrorCount; break;
                    #endregion standard objects

                    // The return-value parameter is output-only and is left untouched.
                    case "@RETURN_VALUE": break;

                    // An unmatched name is logged and given null or an empty string depending on
                    // IsNullable, so the call still proceeds instead of failing on an unset
                    // parameter.
                    default:
                        {
                            logX.Info("Unknown SQLInput Parameter Name: " + sqlParm.ParameterName);
                            if (sqlParm.IsNullable == true)
                            {
                                sqlParm.Value = null;
                            }
                            else
                            {
                                sqlParm.Value = "";
                            }
                            break;
                        }
                }
                // Every parameter, matched or not, is logged with its final value at debug level.
                logX.DebugFormat("{0} = {1}", sqlParm.ParameterName, sqlParm.Value);
            }
        }

        /// <summary>
        /// Adds one list item's contribution to the running totals; totals are never reset here, so
        /// the caller must start from a fresh or zeroed instance to avoid double counting.
        /// </summary>
        public void RecordListItem(Versions versionSvc, XmlElement listItem)
        {

            if (documentProfiles == null)
            {
                documentProfiles = new Dictionary<string, SPListDocumentProfile>();
            }

            string thisName = listItem.GetAttribute("ows_BaseName");
            string thisExt = listItem.GetAttribute("ows_DocIcon");
            int thisSize = XmlHelpers.getIntAttr(listItem, "ows_FileSizeDisplay");
            // A folder is detected by ows_FSObjType ending in "#1"; it only raises FolderCount and
            // returns before any size or age work.
            bool isFolder = isListItemFolder(listItem);
            // Parsed before the folder check, so a bad Created value is logged even for folders; a
            // parse failure yields the current time.
            DateTime created = ListItemCreated(listItem);

            if (isFolder)
            {
                FolderCount++;
                return;
            }

            // Don't count empty folders as documents...
            if (!String.IsNullOrEmpty(thisExt) || thisSize != 0)
            {

                // Both stay zero unless the version service is consulted and reports versioning
                // enabled; any failure below resets them to zero.
                int versionCount = 0;
                int versionTotalSizeForDoc = 0;
                if (CoreGlobals.CollectionService_CollectVersionInformation && EnableVersioning)
                {
                    string fileRef = listItem.GetAttribute("ows_FileRef");
                    // Keeps only the text after the first '#'; with no '#', IndexOf gives -1 so
                    // the whole string is kept. For example "5;#sites/x/Docs/a.docx" becomes
                    // "sites/x/Docs/a.docx".
                    fileRef = fileRef.Substring(fileRef.IndexOf("#") + 1);
                    // Removing empty entries and rejoining drops leading, trailing and doubled
                    // slashes.
                    string[] fileRefParts = fileRef.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    // GetVersions is given the whole path of the file relative to the web that the
                    // version service is bound to, including any folders.
                    string relativeDocPath = String.Join("/", fileRefParts);

                    try
                    {
                        // Derives the web's own path from the service URL so it can be cut off the
                        // document path. For a URL ending "/sites/x/_vti_bin/Versions.asmx" the
                        // path becomes "sites/x", and "sites/x/Docs/a.docx" is reduced to
                        // "Docs/a.docx".
                        string webPath = Uri.UnescapeDataString(new Uri(versionSvc.Url).AbsolutePath);
                        int vtiIndex = webPath.IndexOf("/_vti_bin", StringComparison.OrdinalIgnoreCase);
                        // When the service URL has no _vti_bin segment the web path is empty and
                        // the document path is sent unchanged.
                        webPath = (vtiIndex >= 0 ? webPath.Substring(0, vtiIndex) : "").Trim('/');
                        if (webPath.Length > 0 && relativeDocPath.StartsWith(webPath + "/", StringComparison.OrdinalIgnoreCase))
                        {
                            relativeDocPath = relativeDocPath.Substring(webPath.Length + 1);
                        }
                        XmlElement versions = (XmlElement)versionSvc.GetVersions(relativeDocPath);

                        XmlElement element = XmlHelpers.FindChild(versions, "versioning");
                        // Version figures are taken only when the returned versioning element
                        // reports enabled as "1"; otherwise the document counts with zero
                        // versions.
                        if (String.Compare(element.GetAttribute("enabled"), "1") == 0)
                        {
                            List<XmlElement> allVersions = XmlHelpers.FindChildrenWithName(versions, "result");
                            // The first result is excluded from both count and size. With three
                            // results of sizes 100, 200 and 300, versionCount is 2 and the added
                            // size is 200 + 300 = 500.
                            versionCount = allVersions.Count - 1;

                            // count total space for versioned docs,  
                            for (int i = 1; i < allVersions.Count; i++)
                            {
                                string versionSizeStr = allVersions[i].GetAttribute("size");
                                // A non-numeric size throws here and lands in the catch, which
                                // zeroes both figures for this document.
                                versionTotalSizeForDoc += Convert.ToInt32(versionSizeStr);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed lookup never stops the item from being counted; it only loses
                        // its version figures.
                        versionCount = 0;
                        versionTotalSizeForDoc = 0;
                        WebException webex = e as WebException;
                        if (webex != null && webex.Status == WebExceptionStatus.ProtocolError)
                        {
                            // For protocol errors the HTTP status code and description are taken
                            // from the response and logged with the paths.
                            logX.DebugFormat("GetVersions() call failed for URL:{0}, FileRef:{1}, RelPath:{2}\nError:{3}\nStatus Code:{4}\nStatus Description:{5}",
                                             fullListURL, fileRef, relativeDocPath, e.Message, ((HttpWebResponse)webex.Response).StatusCode, ((HttpWebResponse)webex.Response).StatusDescription);
                        }
                        else
                        {
                            logX.DebugFormat("GetVersions() call failed for URL:{0}, FileRef:{1}, RelPath:{2}\nError:{3}", fullListURL, fileRef, relativeDocPath, e.Message);
                        }
                    }
                }

                DocumentCount++;
                SumDocumentSize += thisSize;
                VersionCount += versionCount;
                SumVersionSize += versionTotalSizeForDoc;

                // Thresholds are checked largest first with strict greater-than: 5×1024×1024,
                // 1024×1024, 500×1024, 250×1024, 100×1024 and 50×1024. A size of 600000 lands in
                // DocCountBySize500K; exactly 51200 falls to DocCountBySize0K.
                if (thisSize > 5242880)
                {
                    DocCountBySize5M++;
                }
                else if (thisSize > 1048576)
                {
                    DocCountBySize1M++;
                }
                else if (thisSize > 512000)
                {
                    DocCountBySize500K++;
                }
                else if (thisSize > 256000)
                {
                    DocCountBySize250K++;
                }
                else if (thisSize > 102400)
                {
                    DocCountBySize100K++;
                }
                else if (thisSize > 51200)
                {
                    DocCountBySize50K++;
                }
                else
                {
                    DocCountBySize0K++;
                }

                DateTime now = DateTime.UtcNow;
                // Whole days between now and creation. A creation time that failed to parse is the
                // current time, giving 0 days and the DocCountByAge0 bucket; 200 days lands in
                // DocCountByAge180.
                int days = (now - created).Days;
                if (days > 730)
                {
                    DocCountByAge730++;
                }
                else if (days > 365)
                {
                    DocCountByAge365++;
                }
                else if (days > 180)
                {
                    DocCountByAge180++;
                }
                else if (days > 90)
                {
                    DocCountByAge90++;
                }
                else if (days > 60)
                {
                    DocCountByAge60++;
                }
                else if (days > 30)
                {
                    DocCountByAge30++;
                }
                else
                {
                    DocCountByAge0++;
                }

                SPListDocumentProfile profile = null;
                // The first document with a given extension creates its profile; later ones add to
                // it.
                if (!documentProfiles.ContainsKey(thisExt))
                {
                    profile = new SPListDocumentProfile();
                    profile.SPListID = SPListID;
                    profile.DocExtension = thisExt;

                    documentProfiles.Add(thisExt, profile);
                }
                else
                {
                    profile = documentProfiles[thisExt];
                }

                profile.Count++;
                profile.TotalSize += thisSize;
                profile.VersionCount += versionCount;
                profile.VersionTotalSize += versionTotalSizeForDoc;
            }
        }

        /// <summary>
        /// Returns the part after '#' of ows_UniqueId; throws if it is not exactly two
        /// '#'-separated parts.
        /// </summary>
        public static string ListItemUniqueId(XmlElement listItem)
        {
            return ListItemAttr(listItem, "UniqueId");
        }

        public static string ListItemID(XmlElement listItem)
        {
            // Returned as-is, without the '#' stripping the other helpers apply.
            return listItem.GetAttribute("ows_ID");
        }

        public static string ListItemFileRef(XmlElement listItem)
        {
            return ListItemAttr(listItem, "FileRef");
        }

        /// <summary>
        /// Splits the ows_ value on '#' and returns the second part. "1;#abc" gives "abc"; a value
        /// with no '#' or with more than one throws.
        /// </summary>
        public static string ListItemAttr(XmlElement listItem, string attrName)
        {
            string result = listItem.GetAttribute("ows_" + attrName);
            if (result == null)
            {
                throw new Exception("ows_" + attrName + " missing from listItem");
            }
            // strip out the id
            string[] fields = result.Split('#');
            if (fields.Length != 2)
            {
                throw new Exception("ows_" + attrName + " not formatted correctly");
            }
            return fields[1];
        }

        public static bool isListItemFolder(XmlElement listItem)
        {
            string folderType = listItem.GetAttribute("ows_FSObjType");

            if (folderType != null && folderType.EndsWith("#1"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static DateTime ListItemCreated(XmlElement listItem)
        {
            return ParseListItemDateTime(listItem.GetAttribute("ows_Created"));
        }

        public static DateTime ListItemModified(XmlElement listItem)
        {
            return ParseListItemDateTime(listItem.GetAttribute("ows_Modified"));
        }

        public static int ListItemSize(XmlElement listItem)
        {
            return XmlHelpers.getIntAttr(listItem, "ows_FileSizeDisplay");
        }

        /// <summary>
        /// Accepts only the exact invariant pattern "yyyy-MM-dd HH:mm:ss"; any other text,
        /// including an empty attribute, is logged as an error and the current UTC time is returned
        /// instead of throwing.
        /// </summary>
        public static DateTime ParseListItemDateTime(string listDateTime)
        {
            try
            {
                return DateTime.ParseExact(listDateTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                logX.ErrorFormat("String --{0}-- Did not parse as a valid date time.  Expected format is YYYY-MM-dd HH:mm:ss.\nException is: {1}",
                                 listDateTime, e.Message);
            }

            return DateTime.UtcNow;
        }

        /// <summary>
        /// Clears the list's alerts first, then sets the deleted flag and time before writing the
        /// record back through AddSPList, so the saved row carries both.
        /// </summary>
        public void DeleteThisList()
        {
            RepositoryHelper.ClearSPListAlerts(SPListID);
            // Rather than physically delete the list, mark it as deleted, and update it
            IsDeleted = true;
            DeletedWhen = DateTime.UtcNow;
            RepositoryHelper.AddSPList(this);
        }

        #endregion custom methods

        #region alert methods

        // Create a new alert for this instance.  Caller provides additional info if needed
        public override SPAlert CreateAlert(int SPFarmID, SPMetricThreshold mt, CoreGlobals.MonitoredStateFlags Severity,
                                            float value)
        {
            // The base alert is filled in with the list's location keys so it can be traced to its
            // web application, site collection, site and list.
            SPAlert alert = base.CreateAlert(SPFarmID, mt, Severity, value);
            if (useDocProcessing) { alert.Instance = fullListURL; } else { alert.Instance = Title; }
            alert.WebAppID = WebAppID;
            alert.SCID = SCID;
            alert.SPSiteID = SPSiteID;
            alert.SPListID = SPListID;

            SPMetricMetaDataMessage mmd = MetricCache.Instance.FindMetricMessage(mt.Metric, 0);
            SPMetricInfo mInfo = MetricCache.Instance.FindMetricInfo(mt.Metric);
            alert.MetricName = mInfo.Name;
            string heading, msg;
            // The chosen message template receives three format arguments: {0} is the identifying
            // name (URL or title, per useDocProcessing), {1} the value formatted to the metric's
            // decimal places, {2} the other identifier.
            mmd.UpdateMessageTemplate(Severity, mInfo.Type, out heading, out msg);

            if (useDocProcessing)
            {
                alert.Heading = String.Format(heading, fullListURL,
                                              SPMetricInfo.GetFormattedValue(alert.Value, mInfo.DisplayDecimalPlaces),
                                              Title);
                alert.Message = String.Format(msg, fullListURL,
                                              SPMetricInfo.GetFormattedValue(alert.Value, mInfo.DisplayDecimalPlaces),
                                              Title);
            }
            else
            {
                alert.Heading = String.Format(heading, Title,
                                              SPMetricInfo.GetFormattedValue(alert.Value, mInfo.DisplayDecimalPlaces),
                                              fullListURL);
                alert.Message = String.Format(msg, Title,
                                              SPMetricInfo.GetFormattedValue(alert.Value, mInfo.DisplayDecimalPlaces),
                                              fullListURL);
            }

            // Metric comments, when present, are appended after a blank line.
            if (!String.IsNullOrEmpty(mInfo.Comments))
            {
                alert.Message += "\n\n" + mInfo.Comments;
            }
            return alert;
        }

        /// <summary>
        /// Lists never report outliers.
        /// </summary>
        public override Boolean FindAlertOutliers(SPMetricThreshold mt, float threshold)
        {
            return false;
        }

        #endregion alert methods
    }
}
