/*
 * Snapshot of an open workspace. Its logical type name and media guids are copied at construction,
 * while the model itself is held only weakly, so this object does not keep it alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement;

namespace Evvovik.Api.Planning.V4.Runtime.QueryService
{
    public sealed class OpenWorkspaceInfo
    {
        private readonly WeakReference<IMediaWorkspaceModel> _workspaceModel;

        internal OpenWorkspaceInfo(IMediaWorkspaceModel workspaceModel)
        {
            _workspaceModel = new WeakReference<IMediaWorkspaceModel>(workspaceModel);
            LogicalTypeName = workspaceModel.LogicalTypeName;
            // ToList fixes the guid list now, so it stays readable after the model is collected.
            Media = workspaceModel.Media.Select(mediaBaseModel => mediaBaseModel.Guid).ToList();
        }

        public String LogicalTypeName { get; private set; }

        public IEnumerable<Guid> Media { get; private set; }

        public TWorkspaceView TryGetToWorkspaceView<TWorkspaceView>() where TWorkspaceView : UIElement
        {
            if (!_workspaceModel.TryGetTarget(out IMediaWorkspaceModel realWorkspaceModel))
                return null;

            var wrappingWorkspaceModel = realWorkspaceModel as WrappingWorkspaceModel;
            if (wrappingWorkspaceModel == null)
                return null;

            // Also null when the view is not a TWorkspaceView, because as yields null on a type
            // mismatch.
            return wrappingWorkspaceModel.TryGetWorkspaceView() as TWorkspaceView;
        }
    }
}
