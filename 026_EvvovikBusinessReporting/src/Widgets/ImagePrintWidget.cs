/*
 * A command widget bound to a single media frame, built from an id and a widget category, whose
 * command reports itself as executable regardless of the frame.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Reporting.Widgets
{
    public class ImagePrintWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        public ImagePrintWidget(string id, WidgetCategoryModel category): base(id, category)
        {
        }

        protected override bool CanExecuteCommand()
        {
            return true;
        }

        protected override void ExecuteCommand()
        {
        }
    }
}
