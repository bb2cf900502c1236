/*
 * Hover tracking for the rows of a DataListEditor: mouse enter and leave on each container are
 * reported to the editor that generated it. The base handler runs first, so normal ListBoxItem
 * hover behavior is kept.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class DataListEditorItem : ListBoxItem
    {
        static DataListEditorItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataListEditorItem), new FrameworkPropertyMetadata(typeof(DataListEditorItem)));
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // The lookup yields null when the item has no owning items control or the owner is not
            // a DataListEditor; the notification is then skipped.
            var editor = ItemsControl.ItemsControlFromItemContainer(this) as DataListEditor;
            if (editor != null)
            {
                editor.OnItemEnter(this);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            var editor = ItemsControl.ItemsControlFromItemContainer(this) as DataListEditor;
            if (editor != null)
            {
                editor.OnItemLeave(this);
            }
        }
    }
}
