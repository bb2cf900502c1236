/*
 * Wraps an item with a display name, description and icon, either as fixed values captured at
 * construction or as values read by reflection from named properties of an item that raises
 * PropertyChanged. In the reflective mode the descriptor listens to the item and re-raises each
 * relevant change under its own Name, Description or Icon, so bindings to the descriptor refresh.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using JetBrains.Annotations;

using VelnoLin.Infrastructure.Core.Assertions;

using NotifyPropertyChangedInvocatorAttribute = Evvovik.Sidexis.Business.Common.Contracts.Annotations.NotifyPropertyChangedInvocatorAttribute;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class ItemDescriptor : INotifyPropertyChanged
    {
        private readonly string _name;
        private readonly string _description;
        private readonly BitmapImage _icon;
        private readonly PropertyInfo _nameProperty;
        private readonly PropertyInfo _descriptionProperty;
        private readonly PropertyInfo _iconProperty;

        /// <summary>
        /// In fixed-value mode SupportsNotification stays false, so the getters return these stored
        /// values and no change events are ever raised.
        /// </summary>
        public ItemDescriptor([NotNull] object item, object data, string name, string description, BitmapImage icon)
        {
            Assertion.NotNull(item, () => item);

            Item = item;
            Data = data;
            this._name = name;
            this._description = description;
            this._icon = icon;
        }

        public ItemDescriptor(INotifyPropertyChanged item, object data, string namePropertyName, string descriptionPropertyName, string iconPropertyName)
        {
            Assertion.NotNull(item, () => item);

            Item = item;
            Data = data;
            // GetProperty with typeof(string) matches only a string-typed property, so a blank
            // name or a non-matching property leaves the field null and Name then returns
            // string.Empty.
            this._nameProperty = string.IsNullOrWhiteSpace(namePropertyName) ? null : item.GetType().GetProperty(namePropertyName, typeof(string));
            this._descriptionProperty = string.IsNullOrWhiteSpace(descriptionPropertyName) ? null : item.GetType().GetProperty(descriptionPropertyName, typeof(string));
            // The icon property is looked up without a type filter, so a value that is not a
            // BitmapImage comes back from Icon as null.
            this._iconProperty = string.IsNullOrWhiteSpace(iconPropertyName) ? null : item.GetType().GetProperty(iconPropertyName);
            SupportsNotification = true;

            // Changes on the item reach HandlePropertyChanged, which maps them onto this
            // descriptor's properties.
            item.PropertyChanged += HandlePropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Item { get; }
        public object Data { get; }

        public bool SupportsNotification { get; }

        /// <summary>
        /// Example: with namePropertyName "Title" resolved, Name reads item.Title on every access;
        /// if the name was blank, Name is string.Empty rather than null.
        /// </summary>
        public string Name => SupportsNotification ? this._nameProperty != null ? (string)this._nameProperty?.GetValue(Item) : string.Empty : this._name;
        public string Description => SupportsNotification ? this._descriptionProperty != null ? (string)this._descriptionProperty?.GetValue(Item) : string.Empty : this._description;

        public BitmapImage Icon => SupportsNotification ? this._iconProperty?.GetValue(Item) as BitmapImage : this._icon;

        [NotifyPropertyChangedInvocator]
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events with null args, or from any sender other than Item (compared by reference),
            // are ignored.
            if (e == null || Item != sender) return;

            // Only the reflected property's own name triggers a notification: a change of "Title"
            // raises "Name", while a null or empty PropertyName raises nothing.
            if (this._nameProperty != null && this._nameProperty.Name == e.PropertyName) RaisePropertyChanged(nameof(Name));
            if (this._descriptionProperty != null && this._descriptionProperty.Name == e.PropertyName) RaisePropertyChanged(nameof(Description));
            if (this._iconProperty != null && this._iconProperty.Name == e.PropertyName) RaisePropertyChanged(nameof(Icon));
        }
    }
}
