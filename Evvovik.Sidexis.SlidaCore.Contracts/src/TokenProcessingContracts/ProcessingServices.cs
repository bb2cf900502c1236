using System;
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// The patient operations tokens ask for.
    /// </summary>
    public interface ISlidaPatientService
    {
        bool IsAPatientLoggedIn();

        /// <summary>
        /// The patient the identification names, created when there is none.
        /// </summary>
        IPatientModel GetPatientModel(IPatientIdentification identification);

        /// <summary>
        /// The patient the identification names, or null.
        /// </summary>
        IPatientModel TryGetPatientModel(IPatientIdentification identification);

        /// <summary>
        /// The id of the patient the identification names, or Guid.Empty.
        /// </summary>
        Guid GetPatientGuid(IPatientIdentification identification);

        bool IsCurrentPatientForAx(IPatientIdentification identification);

        void UndeletePatientModel(IPatientModel patient);

        void PersistPatientIfChanged(IPatientModel patient, IPatientIdentification identification);

        /// <summary>
        /// Finds or creates the patient and stores the identification; returns its id.
        /// </summary>
        Guid UpdatePatient(IPatientIdentification identification);

        void UpdateExistingPatientByUToken(IUToken token);

        /// <summary>
        /// The id of the updated patient, or Guid.Empty when none was updated.
        /// </summary>
        Guid UpdateExistingPatientByXtoken(IXToken token);

        void FindOrCreatePatientAndImportImage(IMToken token, string pathToImage);
    }

    /// <summary>
    /// The media operations tokens ask for.
    /// </summary>
    public interface ISlidaMediaService
    {
        /// <summary>
        /// The id of the medium with the image number, or Guid.Empty.
        /// </summary>
        Guid TryGetMediaGuid(string imageNumber);

        /// <summary>
        /// The ids of the media with these image numbers (unknown numbers are left out).
        /// </summary>
        List<Guid> GetMediaGuidList(List<string> imageNumbers);

        bool IsAnyWorkspaceActive();

        void FindOrCreateDoctorAndPersistFindingForMedia(string doctorName, string[] findings, string imageNumber);
    }

    /// <summary>
    /// The steps of the user interface tokens trigger.
    /// </summary>
    public interface ISlidaWorkflowService
    {
        bool IsMediaAlreadyOpenedInAnyMediaWorkspace(Guid mediaId);

        /// <summary>
        /// False when the patient could not be registered.
        /// </summary>
        bool PerformWorkflowStepPatientRegistration(Guid patientId);

        void PerformWorkflowStepPatientSelection(Guid patientId);

        void PerformWorkflowStepMediaSelection(Guid mediaId);

        void PerformWorkflowStepDisplayMedia(Guid mediaId);

        void PerformWorkflowStepDisplayMediaList(List<Guid> mediaIds);
    }

    /// <summary>
    /// The order operations tokens ask for.
    /// </summary>
    public interface ISlidaOrderService
    {
        /// <summary>
        /// Those of the external order numbers that already have an order.
        /// </summary>
        IEnumerable<long> GetAlreadyExistingExternalOrders(IEnumerable<long> orderNumbers);

        void ShowOrderInHomeScreenIfAlreadyProcessed(long orderNumber);

        Guid FindOrCreateOrderByXtoken(Guid patientId, IXToken token);

        void ProcessXRayOrder(Guid orderId, IXToken token);
    }

    /// <summary>
    /// The settings of the SLIDA exchange.
    /// </summary>
    public interface ISlidaConfiguration
    {
        /// <summary>
        /// Full path of the exchange (mailbox) file.
        /// </summary>
        string GetMailboxFileName();

        bool GetIsAcceptOrdersAfterPatientLogin();

        bool GetOrdersCanBeAcceptedHere();

        bool GetIsSingleOrderAccept();
    }
}
