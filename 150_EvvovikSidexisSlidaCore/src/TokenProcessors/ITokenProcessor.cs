/*
 * Handles a token in one of two ways, chosen by whether it carries diagnosis text. Without a
 * diagnosis, its image number is resolved to media identifiers, which are handed to the workflow
 * for display. If none are found, an error is logged. With a diagnosis, the findings are stored
 * against that image.
 */
using System;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class ITokenProcessor : TokenProcessorBase<IToken>
    {
        private readonly TokenProcessingContext _processingContext;


   
        public ITokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
          throw new ArgumentNullException("processingContext");

            _processingContext = processingContext;
        }

    
        protected override void Process(IToken token)
        {
            if (token == null)
           throw new ArgumentNullException("token");

            // An empty or null diagnosis means "show the image" rather than "record findings".
            if (string.IsNullOrEmpty(token.Diagnosis))
            {
                var mediaGuids = _processingContext.Media.GetMediaGuidList(new System.Collections.Generic.List<string> { token.ImageNumber });

                if (mediaGuids.Any())
                    _processingContext.Workflow.PerformWorkflowStepDisplayMediaList(mediaGuids);
                else
                    _processingContext.Logger.LogError("Medium " + token.ImageNumber + " does not exist.");
                return;
            }

            // Findings are separated by "|", and empty entries are kept. For example, "a||b"
            // yields three findings: "a", an empty one, and "b".
            var findings = token.Diagnosis.Split(new[] { "|" }, StringSplitOptions.None);
            _processingContext.Media.FindOrCreateDoctorAndPersistFindingForMedia(token.PersonInCharge, findings, token.ImageNumber);
        }
    }
}
