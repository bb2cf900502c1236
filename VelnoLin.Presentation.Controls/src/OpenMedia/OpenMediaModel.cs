using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// Offers the registered workspace types that exist in the workspace catalog. A workspace is
    /// suitable when media are selected and its prototype can add them; the first suitable one
    /// (in registration order) is the preferred one. Opening hands the workspace to the adapter,
    /// which opens its selected media there.
    /// </summary>
    public class OpenMediaModel : IOpenMediaModel
    {
        private readonly IOpenMediaModelAdapter _adapter;
        private readonly IMediaWorkspaceManager _workspaceManager;
        private readonly IOpenMediaRegistrar _registrar;

        public OpenMediaModel(IOpenMediaModelAdapter adapter, IMediaWorkspaceManager workspaceManager, IOpenMediaRegistrar registrar)
        {
            _adapter = adapter ?? throw new ArgumentNullException(nameof(adapter));
            _workspaceManager = workspaceManager ?? throw new ArgumentNullException(nameof(workspaceManager));
            _registrar = registrar ?? throw new ArgumentNullException(nameof(registrar));
        }

        public event EventHandler WorkspacesChanged;

        /// <remarks>Evaluated on each read, so it always reflects the adapter's current selection.</remarks>
        public IReadOnlyList<OpenMediaWorkspaceInfo> Workspaces => Evaluate();

        public IReadOnlyList<OpenMediaWorkspaceInfo> SuitableNewWorkspaces => Workspaces.Where(workspace => workspace.IsSuitable).ToList();

        public void Open(IWorkspaceInfo workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            _adapter.OpenSelectedMediaInWorkspace(workspace);
        }

        public void Refresh()
        {
            WorkspacesChanged?.Invoke(this, EventArgs.Empty);
        }

        private IReadOnlyList<OpenMediaWorkspaceInfo> Evaluate()
        {
            var media = (_adapter.SelectedMediaModels ?? Enumerable.Empty<ISelectedMediaModel>())
                .Where(selected => selected?.MediaSummary != null)
                .Select(selected => selected.MediaSummary)
                .ToList();
            var catalog = (_workspaceManager.MediaWorkspaceCatalog ?? Enumerable.Empty<IMediaWorkspacePrototype>()).ToList();

            var result = new List<OpenMediaWorkspaceInfo>();
            var preferredFound = false;
            foreach (var workspaceType in _registrar.RegisteredWorkspaceTypes)
            {
                var prototype = catalog.FirstOrDefault(candidate => candidate.LogicalTypeName == workspaceType);
                if (prototype == null)
                {
                    continue;
                }

                var isSuitable = media.Count > 0 && prototype.CanAdd(media);
                var isPrefered = isSuitable && !preferredFound;
                preferredFound |= isPrefered;
                result.Add(new OpenMediaWorkspaceInfo(prototype, isSuitable, isPrefered));
            }

            return result;
        }
    }
}
