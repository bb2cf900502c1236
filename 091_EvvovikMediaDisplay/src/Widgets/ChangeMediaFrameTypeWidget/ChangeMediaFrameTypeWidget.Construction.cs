using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
  public partial class ChangeMediaFrameTypeWidget
  {
    /// <summary>
    /// The widget id comes from the shared id constants, so renaming the class keeps the id.
    /// </summary>
    public ChangeMediaFrameTypeWidget(WidgetCategoryModel category)
      : base(SidexisWidgetIds.ChangeMediaFrameType, category)
    {
    }
  }
}
