using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public partial class ObjectBrowserWidget
    {
        /// <summary>
        /// The class name is the widget id, so renaming the class changes the id.
        /// </summary>
        public ObjectBrowserWidget(WidgetCategoryModel category)
            : base(nameof(ObjectBrowserWidget), category)
        {
        }
    }
}
