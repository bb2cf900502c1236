using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// Keeps the workspace types of the open-media control in registration order; their category
    /// and <see cref="OpenMediaUiDescriptionSet"/> go to the UI resource registrar under the
    /// logical type name.
    /// </summary>
    public class OpenMediaRegistrar : IOpenMediaRegistrar
    {
        private readonly IUiResourceRegistrar _uiResourceRegistrar;
        private readonly List<string> _workspaceTypes = new List<string>();
        private readonly object _lock = new object();

        public OpenMediaRegistrar(IUiResourceRegistrar uiResourceRegistrar)
        {
            _uiResourceRegistrar = uiResourceRegistrar ?? throw new ArgumentNullException(nameof(uiResourceRegistrar));
        }

        public IReadOnlyList<string> RegisteredWorkspaceTypes
        {
            get
            {
                lock (_lock)
                {
                    return _workspaceTypes.ToArray();
                }
            }
        }

        public void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName,
            string iconResourceKey, string iconBrushResourceKey, string toolTipEnabled, string toolTipDisabled, string displayNameWithHyphen)
        {
            if (string.IsNullOrEmpty(logicalTypeName))
            {
                throw new ArgumentException("A workspace type needs a logical type name.", nameof(logicalTypeName));
            }

            if (categoryInfo != null)
            {
                _uiResourceRegistrar.Register(logicalTypeName, categoryInfo);
            }

            _uiResourceRegistrar.Register(logicalTypeName,
                new OpenMediaUiDescriptionSet(displayName, iconResourceKey, iconBrushResourceKey, toolTipEnabled, toolTipDisabled, displayNameWithHyphen));

            lock (_lock)
            {
                if (!_workspaceTypes.Contains(logicalTypeName))
                {
                    _workspaceTypes.Add(logicalTypeName);
                }
            }
        }
    }
}
