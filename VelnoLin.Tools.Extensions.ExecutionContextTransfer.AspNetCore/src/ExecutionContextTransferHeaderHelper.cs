using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer.AspNetCore
{
    /// <summary>
    /// Carries the ambient state of the registered <see cref="IExecutionContextTransferHandler"/>s
    /// to a service in an HTTP request header.
    /// </summary>
    public static class ExecutionContextTransferHeaderHelper
    {
        /// <summary>
        /// The header that holds one "identifier=base64 data" value per handler that has state.
        /// </summary>
        public const string HeaderName = "X-Ows-Execution-Context";

        private static readonly object _syncRoot = new object();
        private static IExecutionContextTransferHandler[] _handlers = new IExecutionContextTransferHandler[0];

        /// <summary>
        /// Registers a handler whose state is to be sent with every request; a second handler with
        /// the same identifier replaces the first.
        /// </summary>
        public static void RegisterHandler(IExecutionContextTransferHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            lock (_syncRoot)
            {
                _handlers = _handlers.Where(h => h.Identifier != handler.Identifier).Concat(new[] { handler }).ToArray();
            }
        }

        /// <summary>
        /// Adds the transfer header to the request, holding the state each registered handler has
        /// at this moment; no header is added when no handler has state.
        /// </summary>
        public static void AddTransferHeader(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A header set earlier (e.g. on a resent request) is replaced by the current state.
            request.Headers.Remove(HeaderName);

            List<string> values = new List<string>();
            foreach (IExecutionContextTransferHandler handler in _handlers)
            {
                if (handler.TryGet(out byte[] data) && data != null)
                {
                    values.Add(handler.Identifier + "=" + Convert.ToBase64String(data));
                }
            }

            if (values.Count > 0)
            {
                request.Headers.TryAddWithoutValidation(HeaderName, values);
            }
        }
    }
}
