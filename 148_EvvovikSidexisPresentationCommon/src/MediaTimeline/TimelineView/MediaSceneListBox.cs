/*
 * A list box whose items select on mouse release rather than on press.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
    public class MediaSceneListBox : ListBox
    {
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is the custom item type, so all items get the
            // release-driven handling.
            return new MediaSceneListBoxItem();
        }
    }

    public class MediaSceneListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Empty on purpose: a press alone does not select.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        { }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Runs the base press logic on release, which is where selection happens.
            base.OnMouseLeftButtonDown(e);
        }
    }
}
