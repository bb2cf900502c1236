/*
 * Command widget that switches the 3D workspace to CephMPRLayout, enabled only while another modus
 * is active.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Imaging3D.Widgets
{
    public class ChangeViewToMprWidget : ChangeViewModeWidget
    {
        public ChangeViewToMprWidget(WidgetCategoryModel category) : base(category, Imaging3DLayoutModus.CephMPRLayout)
        {
        }
    }
}
