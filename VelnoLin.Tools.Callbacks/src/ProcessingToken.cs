using System;

namespace VelnoLin.Tools.Callbacks
{
    /// <summary>
    /// Carries the callbacks through which an asynchronous processing step (an editor, a report
    /// build) reports its outcome to the one who started it: the step calls exactly one of them,
    /// <see cref="OnSuccess"/> with the result, <see cref="OnCancellation"/> or <see cref="OnError"/>.
    /// </summary>
    public class ProcessingToken<TResult>
    {
        /// <summary>Called with the result when processing succeeded.</summary>
        public Action<TResult> OnSuccess { get; set; }

        /// <summary>Called when the processing was cancelled.</summary>
        public Action OnCancellation { get; set; }

        /// <summary>Called with the exception when processing failed.</summary>
        public Action<Exception> OnError { get; set; }
    }
}
