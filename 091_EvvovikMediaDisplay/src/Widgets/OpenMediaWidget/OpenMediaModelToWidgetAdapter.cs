/*
 * Turns a media workspace context into the selection and open action that the open-media widget
 * shows. The constructor captures the workspace's current frame, if there is one, as a single
 * selected model paired with its summary container, and that selection stays fixed afterwards.
 * When a target workspace is picked, the adapter builds an add-frames context, wraps it in a
 * display payload that targets that workspace, and hands it to the open-patient-and-show-media
 * workflow. This runs only if the multi-select handler allows the switch and the workflow reports
 * it can execute.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Common.Resources;
using Evvovik.Sidexis.Presentation.Common.Contracts;

#endregion

namespace Evvovik.MediaDisplay.Widgets.OpenMediaWidget
{

    public class OpenMediaModelToWidgetAdapter : IOpenMediaModelAdapter
    {
        #region Fields

        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
        private readonly IEnumerable<SelectedMediaModelWithFrame> _selectedMediaModels;
        private readonly IMediaWorkspaceModel _workspaceInContext;
        private IMultiSelectHandler _multiSelectHandler;

        #endregion

        #region Construction

        public OpenMediaModelToWidgetAdapter(
            OpenMediaWidget widget,
            IMediaBaseModelToSummaryHelper baseToSummaryHelper,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            IMultiSelectHandler multiSelectHandler)
        {
            _baseToSummaryHelper = baseToSummaryHelper;
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;

            _multiSelectHandler = multiSelectHandler;
            _workspaceInContext = widget.Context;

            // With no context, or no current frame, the selection becomes an empty sequence, so
            // SelectedMediaModels never returns null.
            if (_workspaceInContext?.CurrentMediaFrame is {} mediaFrame)
            {
                var summaryContainer = baseToSummaryHelper.GetMediaContainerForRepresentative(mediaFrame.MediaRoot);

                _selectedMediaModels = new[] { new SelectedMediaModelWithFrame(mediaFrame, summaryContainer) };
            }
            else
            {
                _selectedMediaModels=  Enumerable.Empty<SelectedMediaModelWithFrame>();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The empty default handler lets the event be invoked without a null check.
        /// </summary>
        public event Action SelectedMediaModelsChanged = delegate { };

        #endregion

        #region Public Methods and Operators
        #endregion

        #region Interface IOpenMediaModelAdapter
        public IEnumerable<ISelectedMediaModel> SelectedMediaModels => _selectedMediaModels;

        public void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace)
        {
            var addFramesContext = CreateAddFramesContext();
            var workspaceSelectionStrategy = workspace.TargetWorkspace.AsSelection();

            var convertedPayload = new DisplayFramePayload(_baseToSummaryHelper, addFramesContext, workspaceSelectionStrategy);

            // The handler rules on leaving the context workspace for the target. A false result
            // ends the call before the workflow is asked.
            if (!_multiSelectHandler.HandleTransition(_workspaceInContext, workspace.TargetWorkspace))
            {
                return;
            }

            if (!_openPatientAndShowMediaWorkflow.CanExecute(convertedPayload))
            {
                return;
            }

            _openPatientAndShowMediaWorkflow.Execute(convertedPayload);
        }

        private AddFramesContext CreateAddFramesContext()
        {
            // Non-light-desk workspaces use the frame captured at construction. Null frames are
            // filtered out, so an empty selection gives an empty list.
            if (_workspaceInContext is not ILightDeskWorkspaceModel lightDesk)
            {
                return new AddFramesContext(_selectedMediaModels.Select(x => x.MediaFrame).Where(x => x != null).ToList(), _workspaceInContext, false);
            }

            // In multi-select mode the frames come from MultiSelectedFramesGet instead of the
            // single current frame captured at construction.
            if (lightDesk.Interaction is MultiSelectInteraction)
            {
                return new AddFramesContext(lightDesk.MultiSelectedFramesGet(), _workspaceInContext, false);
            }

            return new AddFramesContext(_selectedMediaModels.Select(x => x.MediaFrame).Where(x => x != null).ToList(), _workspaceInContext, false);
        }

        #endregion
    }
}
