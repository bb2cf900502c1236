/*
 * Handles a UToken by handing it to Patient.UpdateExistingPatientByUToken on the
 * TokenProcessingContext supplied at construction.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    using System;

    using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
    using Evvovik.Sidexis.SlidaCore.Tokens;

    public class UTokenProcessor : TokenProcessorBase<UToken>
    {
        private readonly TokenProcessingContext _processingContext;

        public UTokenProcessor(TokenProcessingContext processingContext)
        {
            // Checking here makes a missing context fail when the processor is built, not when the
            // first token arrives.
            if (processingContext == null)
            {
                throw new ArgumentNullException(nameof(processingContext));
            }

            _processingContext = processingContext;
        }

        protected override void Process(UToken token)
        {
            // A null token throws before it can reach the patient update.
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            _processingContext.Patient.UpdateExistingPatientByUToken(token);
        }
    }
}
