/*
 * Handles an XToken against the shared TokenProcessingContext in a fixed order. It parses the
 * order number and calls ShowOrderInHomeScreenIfAlreadyProcessed, then resolves the patient, then
 * finds or creates the order and processes it. Any exception is logged with its message and
 * rethrown.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    using System;

    using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
    using Evvovik.Sidexis.SlidaCore.Extensions;
    using Evvovik.Sidexis.SlidaCore.Tokens;

    public class XTokenProcessor : TokenProcessorBase<XToken>
    {
        private readonly TokenProcessingContext _processingContext;

        public XTokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
            {
                throw new ArgumentNullException(nameof(processingContext));
            }

            _processingContext = processingContext;
        }

        protected override void Process(XToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            try
            {
                // The TryParse result is ignored. A missing or non-numeric order number, such as
                // "A12", leaves orderNumberAsNumeric at 0, and that 0 is still passed on.
                long.TryParse(token.OrderNumber, out var orderNumberAsNumeric);
                _processingContext.Order.ShowOrderInHomeScreenIfAlreadyProcessed(orderNumberAsNumeric);

                var patientId = _processingContext.Patient.UpdateExistingPatientByXtoken(token);
                // Guid.Empty from the patient step ends processing without an error, and no order
                // is looked up or created.
                if (patientId == Guid.Empty)
                {
                    return;
                }

                // The order is tied to the resolved patient id, and ProcessXRayOrder receives the
                // order id returned here.
                var orderId = _processingContext.Order.FindOrCreateOrderByXtoken(patientId, token);
                _processingContext.Order.ProcessXRayOrder(orderId, token);
            }
            catch (Exception ex)
            {
                _processingContext.Logger.LogError($"Slida XToken Parsing error: {ex.Message}");
                // Rethrowing with throw; keeps the original stack trace, so callers still see the
                // failure after it is logged.
                throw;
            }
        }
    }
}
