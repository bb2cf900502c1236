/*
 * Widget bound to the Galaxis layout mode: passes its category and Imaging3DLayoutModus.Galaxis to
 * ChangeViewModeWidget.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class ChangeViewToGalaxisWidget : ChangeViewModeWidget
    {
        public ChangeViewToGalaxisWidget(WidgetCategoryModel category) : base(category, Imaging3DLayoutModus.Galaxis)
        {
        }
    }
}
