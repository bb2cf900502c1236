using System;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// The services and settings token processing works with.
    /// </summary>
    public class TokenProcessingContext
    {
        public ISlidaPatientService Patient { get; set; }

        public ISlidaMediaService Media { get; set; }

        public ISlidaWorkflowService Workflow { get; set; }

        public ISlidaOrderService Order { get; set; }

        public ISlidaConfiguration Configuration { get; set; }

        public ISlidaLogger Logger { get; set; }

        /// <summary>
        /// The text encoding of the exchange file.
        /// </summary>
        public Encoding SlidaEncoding { get; set; }

        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> naming the first service or setting that
        /// is missing.
        /// </summary>
        public void Assert()
        {
            if (Patient == null) throw new ArgumentNullException(nameof(Patient));
            if (Media == null) throw new ArgumentNullException(nameof(Media));
            if (Workflow == null) throw new ArgumentNullException(nameof(Workflow));
            if (Order == null) throw new ArgumentNullException(nameof(Order));
            if (Configuration == null) throw new ArgumentNullException(nameof(Configuration));
            if (Logger == null) throw new ArgumentNullException(nameof(Logger));
            if (SlidaEncoding == null) throw new ArgumentNullException(nameof(SlidaEncoding));
        }
    }
}
