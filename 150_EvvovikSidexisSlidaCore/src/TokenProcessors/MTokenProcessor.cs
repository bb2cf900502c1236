/*
 * Imports an image for the token's patient, finding or creating that patient. The image location
 * passed along is the folder part of the configured mailbox file name.
 */
using System;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    public class MTokenProcessor : TokenProcessorBase<MToken>
    {
        private readonly TokenProcessingContext _processingContext;

     
        public MTokenProcessor(TokenProcessingContext processingContext)
        {
            if (processingContext == null)
           throw new ArgumentNullException("processingContext");

            _processingContext = processingContext;
        }

      
        protected override void Process(MToken token)
        {
            if (token == null)
       throw new ArgumentNullException("token");

            _processingContext.Patient.FindOrCreatePatientAndImportImage(token, GetPathToImage());
        }

        private string GetPathToImage()
        {
            var pathToImage = _processingContext.Configuration.GetMailboxFileName();

            if (!String.IsNullOrWhiteSpace(pathToImage))
            {
                // Keeps everything up to and including the last backslash. For example,
                // "C:\box\mail.txt" gives "C:\box\".
                int index = pathToImage.LastIndexOf("\\", StringComparison.InvariantCulture);

                if (index >= 0)
                {
                    return pathToImage.Substring(0, index + 1);
                }
            }

            // A blank name, or one without a backslash, yields an empty path.
            return String.Empty;
        }
    }
}
