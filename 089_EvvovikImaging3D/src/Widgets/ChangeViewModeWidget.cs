/*
 * Base for command widgets that each switch an IImaging3DWorkspace to one fixed layout modus,
 * which every subclass passes to the base constructor. The widget is ready only for workspace
 * contexts. It is enabled while the current layout's modus differs from its target, and it
 * executes by calling ChangeModus with that target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;


namespace Evvovik.Imaging3D.Widgets
{
    public abstract partial class ChangeViewModeWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
    {
        private readonly Imaging3DLayoutModus _imaging3DLayoutModus;

        public override IEnumerable<Type> AcceptableContextTypes => new [] { typeof(IImaging3DWorkspace) };

        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            return base.IsReadyForContext(context) && AcceptableContextTypes.Any(type => type.IsInstanceOfType(context));
        }

        protected override bool CanExecuteCommand()
        {
            var imaging3DWorkspace = Context as IImaging3DWorkspace;
            // A context that is not a 3D workspace, or a workspace with no layout yet, disables
            // the command.
            if (imaging3DWorkspace?.Layout == null)
                return false;

            // For example, the lateral widget is disabled while the layout already shows
            // CephLateralLayout.
            return imaging3DWorkspace.Layout.Modus != _imaging3DLayoutModus;
        }

        protected override void ExecuteCommand()
        {
            ((IImaging3DWorkspace)Context).ChangeModus(_imaging3DLayoutModus);
        }
    }
}
