/*
 * Plain serializable record of one server's drive capacity and free space, alongside SharePoint
 * and system data and log file size totals.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
	[Serializable]
	public class SPDriveSummary
	{
		public int SPServerID;
		public string DriveFilter;
		public long DriveTotalSize;
		public long DriveFreeSpace;
		public long SPDataFilesSizeTotal;
		public long SPLogFilesSizeTotal;
		public long SystemDataFilesSizeTotal;
		public long SystemLogFilesSizeTotal;
	}
}
