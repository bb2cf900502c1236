using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement;

namespace Evvovik.Api.Planning.V5.Runtime.QueryService
{
    /// <summary>
    /// new information of open plan
    /// </summary>
    public sealed class OpenWorkspaceInfo
    {
        /// <summary>
        /// Held weakly so this info object does not keep a closed workspace model alive; the view
        /// lookup fails once the model is collected.
        /// </summary>
        private readonly WeakReference<IMediaWorkspaceModel> _workspaceModel;

        private readonly string _logicalTypeName;
        private readonly IEnumerable<Guid> _media;

        /// <summary>
        /// For internal use only
        /// </summary>
        internal OpenWorkspaceInfo(IMediaWorkspaceModel workspaceModel)
        {
            _workspaceModel = new WeakReference<IMediaWorkspaceModel>(workspaceModel);
            _logicalTypeName = workspaceModel.LogicalTypeName;
            // Media ids are copied into a list at construction, so later changes to the
            // workspace's media are not reflected here.
            _media = workspaceModel.Media.Select(m => m.Guid).ToList();
        }

        /// <summary>
        /// LogicalTypeName of MediaWorkspace
        /// </summary>
        public string LogicalTypeName => _logicalTypeName;

        /// <summary>
        /// Media of Workspace
        /// </summary>
        public IEnumerable<Guid> Media => _media;

        /// <summary>
        /// Get the WorkspaceView of current workspace if activated
        /// otherwise returns null
        /// </summary>
        public TWorkspaceView TryGetToWorkspaceView<TWorkspaceView>()
            where TWorkspaceView : UIElement
        {
            // Returns null once the workspace model has been garbage collected.
            if (!_workspaceModel.TryGetTarget(out var workspace)) return null;
            // Only wrapping models can supply a view; any other model type yields null.
            if (!(workspace is WrappingWorkspaceModel workspaceModel)) return null;
            // A view of a different type than requested also yields null rather than throwing.
            return workspaceModel.TryGetWorkspaceView() as TWorkspaceView;
        }
    }
}
