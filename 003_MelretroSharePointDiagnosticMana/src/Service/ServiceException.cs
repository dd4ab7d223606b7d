using System;
using System.Runtime.Serialization;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>An error the service reports to its remote callers; serializable so it crosses remoting.</summary>
    [Serializable]
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }

        public ServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
