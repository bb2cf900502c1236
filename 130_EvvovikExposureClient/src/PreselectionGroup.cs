/*
 * A named, read-only group of item descriptors with a preferred entry. Selection is supported only
 * when a selection callback is supplied, and in that case the preferred descriptor starts out
 * selected. Changing the selection calls the callback first, then stores the new value and raises
 * a change notification.
 */
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts;
using System;
using System.Collections.Generic;

namespace Evvovik.Exposure.Client
{
    public sealed class PreselectionGroup : NotifyPropertyChangedBase
    {
        private readonly Action<ItemDescriptor> _doSelect;
        private ItemDescriptor _selectedDescriptor;

        public PreselectionGroup(string name, IReadOnlyCollection<ItemDescriptor> descriptors, ItemDescriptor preferredDescriptor, Action<ItemDescriptor> doSelect)
        {
            Name = name;
            Descriptors = descriptors;
            PreferredDescriptor = preferredDescriptor;
            _doSelect = doSelect;
            // Without a callback, SelectedDescriptor stays null and every set is ignored.
            if (SupportsSelection)
            {
                _selectedDescriptor = PreferredDescriptor;
            }
        }

        public string Name { get; }

        public IReadOnlyCollection<ItemDescriptor> Descriptors { get; }

        public ItemDescriptor PreferredDescriptor { get; }

        public bool SupportsSelection => _doSelect != null;

        public ItemDescriptor SelectedDescriptor
        {
            get => _selectedDescriptor;

            set
            {
                // The object casts force a reference comparison, so any overloaded == on
                // ItemDescriptor is skipped. Re-selecting the same instance does nothing.
                if (!SupportsSelection || (object)value == (object)_selectedDescriptor)
                {
                    return;
                }

                // The callback runs before the value is stored, so if it throws, the previous
                // selection is kept.
                _doSelect(value);
                _selectedDescriptor = value;
                RaisePropertyChanged(nameof(SelectedDescriptor));
            }
        }

        public override string ToString()
        {
            // For example, a group named "Bitewing" holding three descriptors gives "Name:
            // Bitewing, 3 entries".
            return $"Name: {Name}, {Descriptors.Count} entries";
        }
    }
}
