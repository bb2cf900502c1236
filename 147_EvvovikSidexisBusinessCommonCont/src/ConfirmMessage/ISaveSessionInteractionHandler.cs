/*
 * Contract for a save prompt about a patient's session in a given dialog mode.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    using System;

    public interface ISaveSessionInteractionHandler
    {
        SaveSessionDialogResult AskForSave(SaveSessionDialogMode dialogMode, Guid patientGuid);
        /// <summary>
        /// This overload also passes the session's current title and a save-as flag.
        /// </summary>
        SaveSessionDialogResult AskForSave(SaveSessionDialogMode dialogMode, Guid patientGuid, string originalTitle, bool isSaveAs);
    }
}
