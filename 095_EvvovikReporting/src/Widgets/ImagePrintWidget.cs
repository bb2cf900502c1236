/*
 * Command widget for a single media frame model, built from an id and a widget category that go
 * straight to the base class. CanExecuteCommand always returns true, so the command never reports
 * itself as disabled.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting.Profiles;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Reporting.Widgets
{
    public class ImagePrintWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
		public ImagePrintWidget(string id, WidgetCategoryModel category) : base(id, category)
        {
        }

		protected override bool CanExecuteCommand() => true;

        protected override void ExecuteCommand()
        {
        }
	}
}
