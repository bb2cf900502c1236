using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    /// <summary>
    /// An <see cref="ItemDescriptor"/> whose item is known to be a <typeparamref name="TItem"/>.
    /// </summary>
    public class ItemDescriptor<TItem> : ItemDescriptor
        where TItem : class
    {
        public ItemDescriptor(TItem item, object data, string name, string description, BitmapImage icon)
            : base(item, data, name, description, icon)
        {
        }

        /// <summary>
        /// Name, description and icon are read from the item's properties of the given names and
        /// follow the item's changes.
        /// </summary>
        public ItemDescriptor(INotifyPropertyChanged item, object data, string namePropertyName, string descriptionPropertyName, string iconPropertyName)
            : base(item, data, namePropertyName, descriptionPropertyName, iconPropertyName)
        {
        }

        public new TItem Item => (TItem)base.Item;
    }
}
