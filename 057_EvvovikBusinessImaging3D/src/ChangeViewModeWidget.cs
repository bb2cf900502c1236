/*
 * Switches a 3D imaging workspace to a fixed layout mode chosen by the subclass. The mode is
 * stored at construction. The command is offered only for an IImaging3DWorkspace context and is
 * enabled only when that workspace has a layout in a different mode. Executing calls ChangeModus
 * with the stored mode, and ChangeViewToMprWidget fixes that mode to multiplanar reconstruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.Imaging3D.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Imaging3D
{
	public abstract class ChangeViewModeWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
	{
		private readonly Imaging3DLayoutModus _imaging3DLayoutModus;

		protected ChangeViewModeWidget(WidgetCategoryModel category, Imaging3DLayoutModus imaging3DLayoutModus)
			: base(SidexisWidgetIds.ChangeViewMode, category)
		{
			_imaging3DLayoutModus = imaging3DLayoutModus;
		}

		public override IEnumerable<Type> AcceptableContextTypes
		{
			get { return new[] { typeof(IImaging3DWorkspace) }; }
		}

		public override bool IsReadyForContext(IMediaWorkspaceModel context)
		{
			// Both the base check and the type test must pass, so any other media workspace is
			// refused.
			return base.IsReadyForContext(context) && AcceptableContextTypes.Any(type => type.IsInstanceOfType(context));
		}

		protected override bool CanExecuteCommand()
		{
			var imaging3DWorkspaceModel = Context as IImaging3DWorkspace;
			// A null layout or one already in the target mode disables the command.
			return imaging3DWorkspaceModel != null && (imaging3DWorkspaceModel.Layout != null && imaging3DWorkspaceModel.Layout.Modus != _imaging3DLayoutModus);
		}

		protected override void ExecuteCommand()
		{
			((IImaging3DWorkspace)Context).ChangeModus(_imaging3DLayoutModus);
		}
	}

	public class ChangeViewToMprWidget : ChangeViewModeWidget
	{
		public ChangeViewToMprWidget(WidgetCategoryModel category)
			: base(category, Imaging3DLayoutModus.MultiplanarReconstruction)
		{
		}
	}
}
