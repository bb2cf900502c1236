using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.MultiSelectComboBox
{
    /// <summary>
    /// A combo box whose items can be chosen several at a time (for example the classification filter of the
    /// media views); the chosen items are kept in <see cref="SelectedItems"/>.
    /// </summary>
    public class MultiComboBox : ComboBox
    {
        /// <summary>
        /// The items chosen so far.
        /// </summary>
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        /// <summary>
        /// Unchooses every item, which lifts the filter the box stands for.
        /// </summary>
        public void ClearSelectedItems()
        {
            SelectedItems.Clear();
            SelectedItem = null;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Picking an entry toggles it in the chosen set instead of replacing the choice.
            foreach (var item in e.AddedItems)
            {
                if (!SelectedItems.Remove(item))
                {
                    SelectedItems.Add(item);
                }
            }

            base.OnSelectionChanged(e);
        }
    }
}
