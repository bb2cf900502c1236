using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.MediaDisplay.Widgets.OpenMediaWidget
{
    public partial class OpenMediaWidget
    {
        /// <summary>
        /// The class name is the widget id, so renaming the class changes the id.
        /// </summary>
        public OpenMediaWidget(WidgetCategoryModel category)
            : base(nameof(OpenMediaWidget), category)
        {
        }
    }
}
