using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Widget
{
    public partial class RotateAndMirrorWidgetModel
    {
        /// <summary>
        /// Made by the widget catalog, which hands in the category of the widget's registration.
        /// </summary>
        public RotateAndMirrorWidgetModel(WidgetCategoryModel category)
            : base("RotateAndMirror", category)
        {
        }
    }
}
