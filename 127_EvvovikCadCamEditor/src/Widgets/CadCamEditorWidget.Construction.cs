using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.CadCamEditor.Widgets
{
    public sealed partial class CadCamEditorWidget
    {
        /// <summary>The toolbar command that opens the CAD/CAM (STL) editor on the selected 3D frame.</summary>
        public CadCamEditorWidget(WidgetCategoryModel category, ICadCamEditorCapability cadCamEditorCapability)
            : base(SidexisWidgetIds.OpenSTLEditor, category)
        {
            _cadCamEditorCapability = cadCamEditorCapability;
        }
    }
}
