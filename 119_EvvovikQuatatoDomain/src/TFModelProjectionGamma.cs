/*
 * Builds a one-element grayscale transfer function. Update discards any earlier element, creates
 * one gamma element spanning LowerValue to UpperValue with the gamma given at construction, and
 * then notifies subscribers. The constructor only stores the range and gamma, so Elements stays
 * empty until Update is first called. Changing LowerValue or UpperValue has no effect on Elements
 * until Update runs again.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Grayscale2Gray implementation of a transfer function.
    /// </summary>
    public class TFModelProjectionGamma : ITransferFuncModelGray
    {
        public event EventHandler TransferFunctionModelUpdated;
        private readonly IList<TransferFuncElementGray> tfElements;
        private readonly double _gamma;

        public TFModelProjectionGamma(double lowerValue, double upperValue, double gamma)
        {
            // The list starts empty, so readers of Elements see nothing before the first Update.
            tfElements = new List<TransferFuncElementGray>();
            LowerValue = lowerValue;
            UpperValue = upperValue;
            _gamma = gamma;
        }

        public double LowerValue { get; set; }
        public double UpperValue { get; set; }

        /// <summary>
        /// (!) For access, use the interface's <see cref="Elements"/> property.
        /// </summary>
        public IEnumerable<ITransferFuncElement<double, double>> Elements => tfElements;

        public void Update()
        {
            // Clearing first keeps the list at exactly one element, however many times Update is
            // called.
            tfElements.Clear();

            var gammaElement = new TransferFuncElementGrayGamma(LowerValue, UpperValue, _gamma, 1d);
            tfElements.Add(gammaElement);

            // The event is raised only after the list is rebuilt, so handlers reading Elements see
            // the new element.
            RaiseTransferFunctionModelUpdated();
        }

        /// <summary>
        /// Actually raises the <see cref="TransferFunctionModelUpdated"/> event.
        /// </summary>
        protected void RaiseTransferFunctionModelUpdated() => TransferFunctionModelUpdated?.Invoke(this, EventArgs.Empty);
    }
}
