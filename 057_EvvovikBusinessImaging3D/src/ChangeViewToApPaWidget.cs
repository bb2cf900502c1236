/*
 * Widget bound to the ApPa layout mode: it passes its category and Imaging3DLayoutModus.ApPa to
 * ChangeViewModeWidget.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class ChangeViewToApPaWidget : ChangeViewModeWidget
    {
        public ChangeViewToApPaWidget(WidgetCategoryModel category)
            : base(category, Imaging3DLayoutModus.ApPa)
        {
        }
    }
}
