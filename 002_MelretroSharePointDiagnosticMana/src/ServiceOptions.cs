using System;
using System.ServiceProcess;
using System.Management;

namespace Melretro.SharePoint.DiagnosticManager.CollectionService
{
    /// <summary>
    /// Helpers that change Windows service settings through WMI.
    /// </summary>
    public class ServiceOptions
    {
        public ServiceOptions()
        {
        }

        /// <summary>
        /// This method has one parameter and does not start the service.
        /// </summary>
        /// <param name="serviceController"></param>
        /// <returns></returns>
		public static string InteractWithDesktop(ServiceController serviceController)
		{
			return InteractWithDesktop(serviceController, false);
		}

        /// <summary>
        /// This method has two parameters to determine whether to start the service.
        /// </summary>
        /// <param name="serviceController"></param>
        /// <param name="startService"></param>
        /// <returns></returns>
		public static string InteractWithDesktop(ServiceController serviceController, bool startService)
		{
            try
            {
                ConnectionOptions connectOptions = new System.Management.ConnectionOptions();
                // Impersonate makes WMI act with the caller's identity, which must be allowed to
                // change the service.
                connectOptions.Impersonation = System.Management.ImpersonationLevel.Impersonate;

                ManagementScope msScope = new ManagementScope(@"root\CIMV2", connectOptions);
                msScope.Connect();

                // Service scope and connect.
                ManagementObject wmiService;
                // Escapes the name for the single-quoted WMI object path, and a null name becomes
                // empty. For example, a'b\c becomes a\'b\\c.
                string serviceName = (serviceController.ServiceName ?? String.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                wmiService = new ManagementObject("Win32_Service.Name='" + serviceName + "'");
                ManagementBaseObject InParam = wmiService.GetMethodParameters("Change");
                // Add the input parameters.
                InParam["DesktopInteract"] = true;
                // Execute the method and obtain the return values.
                ManagementBaseObject OutParam = wmiService.InvokeMethod("Change", InParam, null);
                uint returnValue = Convert.ToUInt32(OutParam["ReturnValue"]);
                if (returnValue != 0)
                {
                    throw new Exception("Change returned " + returnValue);
                }

                if (startService == true)
                {
                    // Started only after the Change call, so the service starts with the new
                    // desktop setting.
                    serviceController.Start();
                }
			}
			catch (Exception e)
			{
				// Any failure, including one from Start, is wrapped with the cause kept as
				// InnerException.
				throw new Exception("Interaction with desktop request failed", e);
			}
			// Success always returns an empty string, and failures surface only as exceptions.
			return String.Empty;
		}
    }
}
