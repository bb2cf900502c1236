/*
 * Contract for the import workflow that publishes batches of media import items to subscribers and
 * handles the user's answers to patient selection and to the choice between opening files as a
 * volume or as multiple files.
 */
using System;
using System.Collections.Generic;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.ImportModule.InternalWorkflow;

public interface IInternalWorkflowHandler : IObservable<IEnumerable<IMediaImportItem>>
{
    void CancelPatientSelection();

    void ProceedWithSelectedPatient(IPatientModel selectedPatient);

    /// <summary>
    /// The open and abort methods all receive the workflow step and screen that were active before
    /// the selection dialog; the open methods also get the chosen paths and any STL files for a
    /// CAD/CAM case.
    /// </summary>
    void OpenFolderAsMultipleFiles(IEnumerable<string> selectedItems, IEnumerable<string> stlFilesForCadCamCase, IWorkflowStep _workspaceBeforeCall,
        LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog);

    void OpenFolderAsVolume(IEnumerable<string> selectedItems, IEnumerable<string> stlFilesForCadCamCase, IWorkflowStep _workspaceBeforeCall,
        LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog);

    /// <summary>
    /// Returns a single import item for the given STL files.
    /// </summary>
    IMediaImportItem LoadCadCamCaseForSTlFiles(string[] stlFiles);

    void AbortFileSelectionProcess(IWorkflowStep _workspaceBeforeCall, LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog);
}
