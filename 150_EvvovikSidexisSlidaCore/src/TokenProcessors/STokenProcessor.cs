using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Tokens;
using System;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
	/// <summary>
	/// Handles the processing of STokens.
	/// </summary>
	public class STokenProcessor : TokenProcessorBase<SToken>
	{
		/// <summary>
		/// Context with the live defiition of the ongoing token processing.
		/// </summary>
		private readonly TokenProcessingContext _processingContext;

		/// <summary>
		/// Initializes a new instance of the <see cref="STokenProcessor"/> class.
		/// </summary>
		/// <param name="processingContext">The processing context.</param>
		/// <exception cref="System.ArgumentNullException">processingContext</exception>
		public STokenProcessor(TokenProcessingContext processingContext)
		{
			if (processingContext == null)
			{
                throw new ArgumentNullException(nameof(processingContext));
            }
            //Store the processing context for later access.
            _processingContext = processingContext;
		}

		/// <summary>
		/// Processes the specified token from Sidexis.
		/// </summary>
		/// <param name="adressedToken">The addressed token.</param>
		protected override void Process(SToken adressedToken)
		{
			// A null token is rejected before the patient is touched.
			if (adressedToken == null)
			{
                throw new ArgumentNullException(nameof(adressedToken));
            }
            // The patient is updated first because the selection step needs the identifier this
            // update returns.
            var newPatientId = _processingContext.Patient.UpdatePatient(adressedToken.IdData);
            _processingContext.Workflow.PerformWorkflowStepPatientSelection(newPatientId);
		}
	}
}
