/*
 * Holds one snapshot of monitoring data for a site on a server: computer counters and memory
 * figures, IIS request figures and site connection counts. Each group has its own failure flag, up
 * flag and error text. A new object starts in the failed, no-values state until a gatherer fills
 * it in. Reset returns every gathered group to that starting state but keeps the site and server
 * names. Clone builds a second object whose counters are separate instances filled through
 * DynamicCounter.copy.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint
{
    public class DetailsData
    {
        public string serverName = "";
        public string siteName = "";
        public int siteId = 0;

        /// <summary>
        /// The gatherFailed flags start true and the hasValues flags start false, so an object
        /// nobody has filled reads as a failed gather rather than as a machine reporting zeros.
        /// </summary>
        public bool computer_gatherFailed = true;
        public bool computer_up = false;
        public bool computer_hasValues = false;
        public string computer_errorMessage = "";
        /// <summary>
        /// Each counter is built with a counter-type code, and Reset builds its replacement with
        /// the same code; change both places together or a reset counter would differ from a fresh
        /// one.
        /// </summary>
        public DynamicCounter computer_percentProcessorTime = new DynamicCounter(0x21510500); // WMI CounterType pct
        /// <summary>
        /// Built with the parameterless constructor, unlike the other counters; Reset does the
        /// same.
        /// </summary>
        public DynamicCounter computer_memoryPagesPerSecond = new DynamicCounter();
        public ulong computer_availablePhysicalMemory = 0;
        public ulong computer_totalPhysicalMemory = 0;
        public Int32 computer_memoryInUsePercentage = 0;
        public ulong computer_availableVirtualMemory = 0;
        public ulong computer_totalVirtualMemory = 0;
        public DynamicCounter computer_diskReadPerSecond = new DynamicCounter(0x10410400);
        public DynamicCounter computer_diskWritePerSecond = new DynamicCounter(0x10410400);
        public uint computer_processorQueueLength = 0;
        public DynamicCounter computer_averageDiskQueueLength = new DynamicCounter(0x00550500);
        public DynamicCounter computer_percentDiskTime = new DynamicCounter(0x20570500); // WMI CounterType pct
        public DynamicCounter computer_percentPrivilegedTime = new DynamicCounter(0x20510500); // WMI CounterType pct
        public DynamicCounter computer_percentUserTime = new DynamicCounter(0x20510500); // WMI CounterType pct

        public bool IIS_gatherFailed = true;
        public bool IIS_up = false;
        public bool IIS_hasValues = false;
        public string IIS_errorMessage = "";
        public uint IIS_requestsPerSecond = 0;
        public uint IIS_requestsQueued = 0;
        public uint IIS_requestsRejected = 0;
        public uint IIS_requestsTotal = 0;
        public uint IIS_requestsPerSecondAverage = 0;

        public bool site_gatherFailed = true;
        public bool site_up = false;
        public string site_errorMessage = "";
        public uint site_currentConnections = 0;
        public uint site_maximumConnections = 0;

        /// <summary>
        /// DateTime.MinValue marks a snapshot that has not been collected; Reset puts it back to
        /// this value.
        /// </summary>
        public DateTime collectionTime = DateTime.MinValue;


        public long ticksConnectDefault = 0;
        public long ticksConnectCimv2 = 0;
        public long ticksGetComputer = 0;
        public long ticksGetIIS = 0;

        /// <summary>
        /// Parameters are site first, then server; Clone passes them in that same order.
        /// </summary>
        public DetailsData(string site, string server)
        {
            siteName = site;
            serverName = server;
        }
        /// <summary>
        /// Reassigns fields in place, so any other code holding a reference to this object sees the
        /// cleared values; serverName, siteName and siteId are not touched.
        /// </summary>
        public void Reset()
        {
            computer_gatherFailed = true;
            computer_hasValues = false;
            computer_errorMessage = "";
            // Counters are replaced with new instances rather than cleared, so a counter reference
            // taken before Reset keeps its old readings.
            computer_percentProcessorTime = new DynamicCounter(0x21510500); // WMI CounterType pct
            computer_memoryPagesPerSecond = new DynamicCounter();
            computer_availablePhysicalMemory = 0;
            computer_totalPhysicalMemory = 0;
            computer_memoryInUsePercentage = 0;
            computer_availableVirtualMemory = 0;
            computer_totalVirtualMemory = 0;
            computer_diskReadPerSecond = new DynamicCounter(0x10410400);
            computer_diskWritePerSecond = new DynamicCounter(0x10410400);
            computer_processorQueueLength = 0;
            computer_averageDiskQueueLength = new DynamicCounter(0x00550500);
            computer_percentDiskTime = new DynamicCounter(0x20570500); // WMI CounterType pct
            computer_percentPrivilegedTime = new DynamicCounter(0x20510500); // WMI CounterType pct
            computer_percentUserTime = new DynamicCounter(0x20510500); // WMI CounterType pct

            IIS_gatherFailed = true;
            IIS_up = false;
            IIS_hasValues = false;
            IIS_errorMessage = "";
            IIS_requestsPerSecond = 0;
            IIS_requestsQueued = 0;
            IIS_requestsRejected = 0;
            IIS_requestsTotal = 0;
            IIS_requestsPerSecondAverage = 0;

            site_gatherFailed = true;
            site_up = false;
            site_errorMessage = "";
            site_currentConnections = 0;
            site_maximumConnections = 0;
            collectionTime = DateTime.MinValue;
        }
        /// <summary>
        /// Returns a new object built through the constructor, so its counters start as that
        /// constructor's fresh instances and then receive this object's readings through copy;
        /// value fields and strings are assigned directly.
        /// </summary>
        public DetailsData Clone()
        {
            DetailsData newCopy = new DetailsData(this.siteName, this.serverName);
            newCopy.computer_gatherFailed = this.computer_gatherFailed;
            newCopy.computer_hasValues = this.computer_hasValues;
            newCopy.computer_errorMessage = this.computer_errorMessage;
            // copy is called on the clone's own counter, so the clone and this object never share
            // a DynamicCounter instance.
            newCopy.computer_percentProcessorTime.copy(this.computer_percentProcessorTime);
            newCopy.computer_memoryPagesPerSecond.copy(this.computer_memoryPagesPerSecond);
            newCopy.computer_availablePhysicalMemory = this.computer_availablePhysicalMemory;
            newCopy.computer_totalPhysicalMemory = this.computer_totalPhysicalMemory;
            newCopy.computer_memoryInUsePercentage = this.computer_memoryInUsePercentage;
            newCopy.computer_availableVirtualMemory = this.computer_availableVirtualMemory;
            newCopy.computer_totalVirtualMemory = this.computer_totalVirtualMemory;
            newCopy.computer_diskReadPerSecond.copy(this.computer_diskReadPerSecond);
            newCopy.computer_diskWritePerSecond.copy(this.computer_diskWritePerSecond);
            newCopy.computer_processorQueueLength = this.computer_processorQueueLength;
            newCopy.computer_averageDiskQueueLength.copy(this.computer_averageDiskQueueLength);
            newCopy.computer_percentDiskTime.copy(this.computer_percentDiskTime); // WMI CounterType pct
            newCopy.computer_percentPrivilegedTime.copy(this.computer_percentPrivilegedTime); // WMI CounterType pct
            newCopy.computer_percentUserTime.copy(this.computer_percentUserTime); // WMI CounterType pct

            newCopy.IIS_gatherFailed = this.IIS_gatherFailed;
            newCopy.IIS_up = this.IIS_up;
            newCopy.IIS_hasValues = this.IIS_hasValues;
            newCopy.IIS_errorMessage = this.IIS_errorMessage;
            newCopy.IIS_requestsPerSecond = this.IIS_requestsPerSecond;
            newCopy.IIS_requestsQueued = this.IIS_requestsQueued;
            newCopy.IIS_requestsRejected = this.IIS_requestsRejected;
            newCopy.IIS_requestsTotal = this.IIS_requestsTotal;
            newCopy.IIS_requestsPerSecondAverage = this.IIS_requestsPerSecondAverage;

            newCopy.site_gatherFailed = this.site_gatherFailed;
            newCopy.site_up = this.site_up;
            newCopy.site_errorMessage = this.site_errorMessage;
            newCopy.site_currentConnections = this.site_currentConnections;
            newCopy.site_maximumConnections = this.site_maximumConnections;
            // The collection time is carried over, so the clone reports the same collection moment
            // as its source.
            newCopy.collectionTime = this.collectionTime;
            
            return newCopy;
        }
    }
}
