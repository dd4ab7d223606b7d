/*
 * Exception type that carries only a message, passed unchanged to System.Exception.
 */
using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Jobs
{
    public class AlternateAccessMappingException : System.Exception
    {
        public AlternateAccessMappingException(string message)
            : base(message)
        {}
    }
}
