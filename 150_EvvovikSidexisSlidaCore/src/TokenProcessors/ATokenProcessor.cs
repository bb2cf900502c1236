/*
 * Handles a token carrying an image number and patient identification data. It resolves the image
 * number to a media id and stops early if that media is already open in a workspace, or if a
 * patient is logged in while no workspace is active. Otherwise it loads the patient, restores it
 * if deleted, persists it, and moves the workflow through patient registration to either media
 * display or media selection.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    using System;
    using Contracts.TokenProcessingContracts;
    using Tokens;
    using VelnoLin.Business.PatientManagement.Contracts;


    /// <summary>
    /// Processes tokens of type <see cref="AToken"/>.
    /// </summary>
    public class ATokenProcessor
        : TokenProcessorBase<AToken>
    {
        private readonly TokenProcessingContext _context;

        /// <summary>
        /// Constructor of the token processor.
        /// </summary>
        /// <param name="context">
        /// All information needed to process the token.
        /// </param>
        public ATokenProcessor(TokenProcessingContext context)
        {
            context.Assert();

            _context = context;
        }

        /// <inheritdoc />
        protected override void Process(AToken token)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));

            // Guid.Empty means no media; it stays so when ImageNumber is null, empty or
            // whitespace.
            var mediaId = Guid.Empty;

            if (!string.IsNullOrWhiteSpace(token.ImageNumber))
                mediaId = _context.Media.TryGetMediaGuid(token.ImageNumber);

            if (mediaId != Guid.Empty && _context.Workflow.IsMediaAlreadyOpenedInAnyMediaWorkspace(mediaId))
                return;

            if (_context.Patient.IsAPatientLoggedIn() && !_context.Media.IsAnyWorkspaceActive())
                return;

            var iPatientModel = _context.Patient.GetPatientModel(token.IdData);

            // A deleted patient is undeleted before being persisted and registered.
            if (iPatientModel.IsDeleted)
                _context.Patient.UndeletePatientModel(iPatientModel);

            _context.Patient.PersistPatientIfChanged(iPatientModel, token.IdData);

            // If registration returns false, no media step runs.
            if (!_context.Workflow.PerformWorkflowStepPatientRegistration(iPatientModel.Guid))
                return;

            // Without a media id, selection is started with Guid.Empty instead of displaying
            // media.
            if (mediaId == Guid.Empty)
                _context.Workflow.PerformWorkflowStepMediaSelection(mediaId);
            else
                _context.Workflow.PerformWorkflowStepDisplayMedia(mediaId);
        }
    }
}
