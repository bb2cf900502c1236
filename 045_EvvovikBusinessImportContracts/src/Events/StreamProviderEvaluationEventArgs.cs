using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// EventArgs transporting the transformation function of the <see cref="IStreamProvider"/> instances present 
    /// in <see cref="RequestStreamProviderEvaluationEvent"/> to <see cref="IMediaImportItem"/>
    /// </summary>
    public class StreamProviderEvaluationEventArgs : EventArgs
    {
        /// <summary>
        /// Pairs the conversion function with the providers it is meant to run on. The receiver
        /// calls EvaluationMethod(StreamProviders) itself, so nothing is evaluated when the event
        /// is raised.
        /// </summary>
        public StreamProviderEvaluationEventArgs(Func<IEnumerable<IStreamProvider>, IEnumerable<IMediaImportItem>> evaluateStreamProviders, 
            IEnumerable<IStreamProvider> streamProviders)

        {
            // Stored as given without a null check; invoking a null function would throw at the
            // receiver.
            EvaluationMethod = evaluateStreamProviders;
            // Kept as a lazy IEnumerable. Enumerating it more than once may repeat whatever work
            // the source performs.
            StreamProviders = streamProviders;
        }

        /// <summary>
        /// Function that converts the <see cref="IStreamProvider"/>s to <see cref="IMediaImportItem"/>s
        /// </summary>
        public Func<IEnumerable<IStreamProvider>, IEnumerable<IMediaImportItem>> EvaluationMethod { get; private set; }

        /// <summary>
        /// The stream providers to evaluate
        /// </summary>
        public IEnumerable<IStreamProvider> StreamProviders { get; private set; } 
    }
}
