using System;
using System.Management;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint
{
	/// <summary>
	/// Details about a particular computer in a SharePoint farm, including:
    ///   SQL, Web, Application, and Index server flags
	///   Computer name
	///   Computer data gathering time
    ///   Computer type
	///   Operating system
	///   Operating system version
	///   Operating system build number
	///   CPU utilization information
	///   Physical memory information
	///   Free and total disk space
	/// </summary>
	public class ComputerData
	{
		#region Variable Declarations
		#region Public Variables
		/// <summary>
		/// The name of this computer.
		/// </summary>
		public string name;
		/// <summary>
		/// When the collection service was able to connect to this computer.
		/// </summary>
		public long connectTicks;
		/// <summary>
		/// Whether or not the collection service encountered one or more errors while trying to collect performance
		/// data about this computer.
		/// </summary>
		public bool gatherFailed;
		/// <summary>
		/// If <b>gatherFailed</b> is <b>true</b>, an error message describing the error.
		/// </summary>
		public string errorMessage;
		/// <summary>
		/// Whether it is believed this computer is up and running right now.
		/// </summary>
		public bool computer_up;
		/// <summary>
		/// True if this object is being used to hold just the computer_up status, and does not
		/// otherwise represent the object that should be getting stored to the repository.
		/// </summary>
		public bool statusOnly;
        
		/// <summary>
		/// Currently free disk space.
		/// </summary>
		public int freeHardDriveSpace;
		/// <summary>
		/// Number of hard drives.
		/// </summary>
		public int numberOfHardDrives;
		/// <summary>
		/// Platform type.
		/// </summary>
		public string platform;
		/// <summary>
		/// Number of physical processors.
		/// </summary>
		public int numberOfPhysicalProcessors;
		/// <summary>
		/// Number of logical processors.
		/// </summary>
		public int numberOfLogicalProcessors;
		/// <summary>
		/// The amount of virtual memory currently available on this computer.
		/// </summary>
		public ulong availableVirtualMemory;
		/// <summary>
		/// The amount of total virtual memory on this computer.
		/// </summary>
		public ulong totalVirtualMemory;
		/// <summary>
		/// The amount of physical memory currently available on this computer.
		/// </summary>
		public ulong availablePhysicalMemory;
		/// <summary>
		/// The amount of total physical memory on this computer.
		/// </summary>
		public ulong totalPhysicalMemory;
		/// <summary>
		/// The OS VersionString.
		/// version 5.2.3790 => Windows Server 2003
		/// </summary>
		public string version;
		/// <summary>
		/// The number of the latest service pack that is installed for the OS
		/// </summary>
		public string servicePackMajorVersion;
        /// <summary>
        /// The number of the latest service pack that is installed for the OS
        /// </summary>
        public string servicePackMinorVersion;
        /// <summary>
        /// The current build number of the OS.
        /// </summary>
        public string buildNumber;
        /// <summary>
        /// OS Version
        /// </summary>
        public string osVersion;
        /// <summary>
        /// The operating system.
        /// </summary>
        public string operatingSystem;
        /// <summary>
        /// The original equipment manufacturer and model number of the computer.
        /// </summary>
        public string manufacturer;
        /// <summary>
		/// The data/time Collection Service gathered this info
		/// </summary>
		public DateTime collectionTime = DateTime.MinValue;
				
		/// <summary>
		/// The server is a SQL server.
		/// </summary>
		public bool hostsSQLServer;
		/// <summary>
		/// The server is a IIS server.
		/// </summary>
		public bool hostsIISServer;
		/// <summary>
		/// The server is a EMail server.
		/// </summary>
		public bool hostsEMailServer;
		/// <summary>
		/// The server is a MOSS server.
		/// </summary>
		public bool hostsSPServer;
		#endregion
		#endregion

		/// <summary>
		/// Construct a <see cref="ComputerData"/> instance that can represent a particular computer.
		/// </summary>
		/// <param name="_name">Identify the computer in the member variable <b>name</b> as this value.</param>
		public ComputerData(string _name)
		{
			name = _name;
		}

		/// <summary>
		/// Copy all data in this <see cref="ComputerData"/> instance into a seperate, unique instance.
		/// </summary>
		/// <returns>A new <see cref="ComputerData"/> instance that is equal to this instance.</returns>
		public ComputerData Clone()
		{
			// The statusOnly flag is not copied and stays false in the clone.
			return new ComputerData(name)
			{
				connectTicks = connectTicks,
				gatherFailed = gatherFailed,
				errorMessage = errorMessage,
				computer_up = computer_up,
				freeHardDriveSpace = freeHardDriveSpace,
				numberOfHardDrives = numberOfHardDrives,
				platform = platform,
				numberOfPhysicalProcessors = numberOfPhysicalProcessors,
				numberOfLogicalProcessors = numberOfLogicalProcessors,				
				availableVirtualMemory = availableVirtualMemory,
				totalVirtualMemory = totalVirtualMemory,
				availablePhysicalMemory = availablePhysicalMemory,
				totalPhysicalMemory = totalPhysicalMemory,
				version = version,
				servicePackMajorVersion = servicePackMajorVersion,
                servicePackMinorVersion = servicePackMinorVersion,
                buildNumber = buildNumber,
                osVersion = osVersion,
				operatingSystem = operatingSystem,
				manufacturer = manufacturer,
				collectionTime = collectionTime,
				hostsSQLServer = hostsSQLServer,
				hostsIISServer=hostsIISServer,
				hostsEMailServer=hostsEMailServer,
				hostsSPServer=hostsSPServer,
			};
		}


        /// <summary>
        /// Builds a display string from the stored version and service pack fields.
        /// </summary>
        public string GetVersionString()
        {
            //  Version 6.1.0.7600 => Version = 6.1.0.7600 => Windows 7 
            //  Version 5.2.3790 Service Pack 2.1 => Version = 5.2.3790 Service Pack = 2  Service Pack Minor Version = 1  => Windows Server 2003
            //  Version 5.2.3790 Service Pack 2   => Version = 5.2.3790 Service Pack = 2  => Windows Server 2003
            string strVersion = "";
            strVersion = "Version " + this.version;
            // The minor number is appended only when there is a major service pack, so a minor
            // number on its own is dropped.
            if( string.IsNullOrEmpty(this.servicePackMajorVersion)==false)
            { 
                strVersion = strVersion + " Service Pack " + this.servicePackMajorVersion;
                // A minor number of "0" is left out: major 2 with minor 0 gives "Version 5.2.3790
                // Service Pack 2", and minor 1 gives "... Service Pack 2.1".
                if (string.IsNullOrEmpty(this.servicePackMinorVersion) == false && servicePackMinorVersion != "0")
                {
                    strVersion = strVersion + "." + this.servicePackMinorVersion;
                }
            }
            return strVersion;
        }
	}
}
