using System;
using System.Security.Principal;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers
{
    /// <summary>
    /// Runs the code inside a using block as the given Windows identity (the service's own, for
    /// remote calls) and returns to the caller's identity on Dispose.
    /// </summary>
    public sealed class Impersonate : IDisposable
    {
        private WindowsImpersonationContext context;

        public Impersonate(WindowsIdentity identity)
        {
            if (identity != null)
                context = identity.Impersonate();
        }

        public void Dispose()
        {
            if (context != null)
            {
                context.Undo();
                context = null;
            }
        }
    }
}
