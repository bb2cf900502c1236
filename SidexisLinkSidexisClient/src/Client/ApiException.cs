using System;

namespace SidexisLinkSidexisClient.Client
{
    /// <summary>
    /// A call to the app services failed: ErrorCode is the HTTP status code, ErrorContent the
    /// response body.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(int errorCode, string message, object errorContent = null)
            : base(message)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent ?? string.Empty;
        }

        public int ErrorCode { get; }

        public object ErrorContent { get; }
    }
}
