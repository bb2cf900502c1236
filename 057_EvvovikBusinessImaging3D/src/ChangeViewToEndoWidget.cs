/*
 * Widget bound to the Endo layout mode: it passes its category and Imaging3DLayoutModus.Endo to
 * ChangeViewModeWidget.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class ChangeViewToEndoWidget : ChangeViewModeWidget
    {
        public ChangeViewToEndoWidget(WidgetCategoryModel category)
            : base(category, Imaging3DLayoutModus.Endo)
        {
        }
    }
}
