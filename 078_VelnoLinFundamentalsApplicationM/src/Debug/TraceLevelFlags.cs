using System;

namespace VelnoLin.Fundamentals.ApplicationManagement.Debug
{
    /// <summary>
    /// Describes the types of debug sequence levels that data should be recorded at.
    /// </summary>
    [Flags]
    public enum TraceLevelFlags
    {
        /// <summary>
        /// Trace levels that STOP Application operations (Critical errors that were "Handled" but not resolved), 
        /// are more minor than a CriticalError, but are in and of themselves still a terminating issue. For less significant,
        /// they are frequently also about input variables being out of bounds, or malicious data being submitted.
        /// </summary>
        OnError = 1,

        /// <summary>
        /// Trace levels that do not necessarily cause a Trace Sequence but which NEEDS attention. This includes mostly minor errors 
        /// and issues, things that don't quite prevent Application operation, or which would not STOP Application
        /// operation but which, nevertheless, SHOULD be attended to in development more quickly than a simple warning.
        /// </summary>
        OnIssue = 2,

        /// <summary>
        /// Trace levels which do not necessarily cause a Trace Sequence but which likely indicate scenarios that
        /// need to be AT LEAST acknowledged in manners in which Application operation would not be STOPPED or 
        /// prevented from processing valid data by this sequence. These warnings might be as minor as checking
        /// the server.
        /// </summary>
        OnWarning = 4,

        /// <summary>
        /// Trace levels which log general operation information.
        /// </summary>
        OnInformation = 8,

        /// <summary>
        /// Trace levels which log general messages.
        /// </summary>
        OnMessage = 16,

        /// <summary>
        /// Record a trace sequence for ALL trace levels -> error, issue, warning, information and message.
        /// </summary>
        Always = 31,

        /// <summary>
        /// Do not record a trace sequence for anything.
        /// </summary>
        Never = 0
    }
}
