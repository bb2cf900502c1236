// Stands in for the TraceSource extensions that ASP.NET SignalR 2 (Microsoft.AspNet.SignalR.Core)
// puts in System.Diagnostics: one call per event type.
namespace System.Diagnostics
{
    public static class TraceSourceExtensions
    {
        public static void TraceVerbose(this TraceSource traceSource, string message) => Trace(traceSource, TraceEventType.Verbose, message);

        public static void TraceWarning(this TraceSource traceSource, string message) => Trace(traceSource, TraceEventType.Warning, message);

        public static void TraceError(this TraceSource traceSource, string message) => Trace(traceSource, TraceEventType.Error, message);

        private static void Trace(TraceSource traceSource, TraceEventType eventType, string message)
        {
            traceSource?.TraceEvent(eventType, 0, message);
        }
    }
}
