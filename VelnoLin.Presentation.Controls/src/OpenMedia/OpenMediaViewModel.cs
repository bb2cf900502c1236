using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// The open-media control's view model: the workspaces of the model, grouped into phases by
    /// the category they were registered under (phases and workspaces keep registration order),
    /// with names, icons and tooltips from the UI resource registrar. Rebuilt when the model
    /// reports changed workspaces.
    /// </summary>
    public class OpenMediaViewModel : ViewModelBase
    {
        private readonly IOpenMediaModel _model;
        private readonly IUiResourceRegistrar _uiResourceRegistrar;
        private IReadOnlyList<PhaseViewModel> _phases;

        public OpenMediaViewModel(IOpenMediaModel model, IUiResourceRegistrar uiResourceRegistrar)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _uiResourceRegistrar = uiResourceRegistrar ?? throw new ArgumentNullException(nameof(uiResourceRegistrar));
            _model.WorkspacesChanged += OnWorkspacesChanged;
            _phases = BuildPhases();
        }

        public IReadOnlyList<PhaseViewModel> Phases => _phases;

        /// <summary>The workspaces of all phases.</summary>
        public IEnumerable<WorkspaceViewModel> Workspaces => _phases.SelectMany(phase => phase.NewWorkspaces);

        protected override void Dispose(bool isDisposing)
        {
            _model.WorkspacesChanged -= OnWorkspacesChanged;
            base.Dispose(isDisposing);
        }

        private void OnWorkspacesChanged(object sender, EventArgs args)
        {
            _phases = BuildPhases();
            RaisePropertyChanged(nameof(Phases));
            RaisePropertyChanged(nameof(Workspaces));
        }

        private IReadOnlyList<PhaseViewModel> BuildPhases()
        {
            var phases = new List<KeyValuePair<WorkspaceCategoryInfo, List<WorkspaceViewModel>>>();
            foreach (var workspace in _model.Workspaces)
            {
                var category = _uiResourceRegistrar.Get<WorkspaceCategoryInfo>(workspace.LogicalTypeName);
                var description = _uiResourceRegistrar.GetUiDescriptionSet<OpenMediaUiDescriptionSet>(workspace.LogicalTypeName);
                var index = phases.FindIndex(phase => Equals(phase.Key, category));
                if (index < 0)
                {
                    phases.Add(new KeyValuePair<WorkspaceCategoryInfo, List<WorkspaceViewModel>>(category, new List<WorkspaceViewModel>()));
                    index = phases.Count - 1;
                }

                phases[index].Value.Add(new WorkspaceViewModel(_model, workspace, description));
            }

            return phases.Select(phase => new PhaseViewModel(phase.Key, phase.Value)).ToList();
        }
    }
}
