/*
 * Widget bound to the Lateral layout mode: it passes its category and Imaging3DLayoutModus.Lateral
 * to ChangeViewModeWidget.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class ChangeViewToLateralWidget : ChangeViewModeWidget
    {
        public ChangeViewToLateralWidget(WidgetCategoryModel category)
            : base(category, Imaging3DLayoutModus.Lateral)
        {
        }
    }
}
