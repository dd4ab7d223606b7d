/*
 * Wraps a pair of physical memory readings and reports them in megabytes; the total is taken in
 * bytes and the available figure in kilobytes.
 */
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.SharePoint
{
    public class MemoryUsage
    {
        private ulong computer_availablePhysicalMemory;
        private ulong computer_totalPhysicalMemory;

        public MemoryUsage(ulong available, ulong total)
        {
            this.computer_availablePhysicalMemory = available;
            this.computer_totalPhysicalMemory = total;
        }

        public ulong Total_Physical_Memory
        {
            get
            {
                // returns megabytes
                ulong computer_totalPhysicalMemoryMB = (computer_totalPhysicalMemory / 1048576);
                return computer_totalPhysicalMemoryMB;
            }
        }

        public ulong Physical_Memory_Used
        {
            get
            {

                // Example: a total of 8589934592 bytes is 8388608 KB; minus 2097152 KB available
                // leaves 6291456 KB, which is 6144 MB. The ulong subtraction wraps if available
                // exceeds the total in kilobytes.
                ulong computer_physicalMemoryUsed = ((computer_totalPhysicalMemory / 1024) - computer_availablePhysicalMemory) / 1024;  // convert total bytes to kilobytes, subtract the available kilobytes, then convert to megabytes.
                return computer_physicalMemoryUsed;
            }
        }
    }
}
