/*
 * Keeps the non-cancel buttons of an option list disabled while any mandatory checkbox item is
 * unchecked. Three triggers recompute the state: a new ItemsSource, a new CheckBoxList, and an
 * IsChecked change on any listed item. SetEnabledState needs generated item containers, so when
 * they do not exist yet it defers itself to the generator's StatusChanged event. Handlers on the
 * old CheckBoxList items are removed before handlers on the new items are added.
 */
namespace VelnoLin.Fundamentals.UI.Controls.OptionsControl
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using VelnoLin.Fundamentals.UI.Controls.Dialog;

    public class CheckedOptionControl : OptionsControl
    {
        /// <summary>
        /// The callback fires only when the whole collection is replaced, so items added to an
        /// existing collection get no IsChecked listener.
        /// </summary>
        public static readonly DependencyProperty CheckedListProperty = DependencyProperty.Register("CheckBoxList", typeof(IReadOnlyCollection<CheckedOptionItem>), typeof(CheckedOptionControl), new PropertyMetadata(null, new PropertyChangedCallback(CheckedOptionControl.HandleCheckedListChanged)));

        static CheckedOptionControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckedOptionControl), new FrameworkPropertyMetadata(typeof(CheckedOptionControl)));
        }

        public IReadOnlyCollection<CheckedOptionItem> CheckBoxList
        {
            get { return (IReadOnlyCollection<CheckedOptionItem>)GetValue(CheckedListProperty); }
            set { SetValue(CheckedListProperty, value); }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Containers for the new items may not exist yet, in which case the call defers itself
            // until generation completes.
            SetEnabledState(this.ItemsSource?.OfType<Option>().ToList(), this.CheckBoxList);
        }

        private void SetEnabledState(IEnumerable<Option> options, IEnumerable<CheckedOptionItem> checkedOptionItems)
        {
            // Detaching first keeps repeated calls from stacking more than one StatusChanged
            // handler.
            this.ItemContainerGenerator.StatusChanged -= this.ItemContainerGeneratorStatusChanged;

            if (this.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                this.ItemContainerGenerator.StatusChanged += this.ItemContainerGeneratorStatusChanged;
                return;
            }

            if (options == null)
            {
                return;
            }

            if (checkedOptionItems == null)
            {
                return;
            }

            // A null IsChecked counts as unchecked: items {mandatory, null} and {optional, false}
            // give false, and the non-cancel buttons are disabled.
            var isEnabled = !checkedOptionItems.Any(optionItem => optionItem.IsMandatory && !(optionItem.IsChecked ?? false));

            // Cancel options are never touched, so the user can still back out.
            foreach (var option in options.Where(x => x.IsCancel == false))
            {
                // Options without a realized container are skipped.
                if (this.ItemContainerGenerator.ContainerFromItem(option) is UIElement ele) 
                {
                    ele.IsEnabled = isEnabled;
                }
            }
        }

        private static void HandleCheckedListChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as CheckedOptionControl)?.OnCheckedListChanged(args);
        }

        private void OnCheckedListChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue is IReadOnlyCollection<CheckedOptionItem> oldValue)
            {
                foreach (var optionItem in oldValue)
                {
                    // Weak-event handlers are used, so an item left subscribed does not keep the
                    // control alive, but it would still trigger recomputes.
                    PropertyChangedEventManager.RemoveHandler(optionItem, this.HandlePropertyChanged, "IsChecked");
                }
            }

            if (this.CheckBoxList != null)
            {
                foreach (var optionItem in this.CheckBoxList)
                {
                    PropertyChangedEventManager.AddHandler(optionItem, this.HandlePropertyChanged, "IsChecked");
                }
            }

            SetEnabledState(this.ItemsSource?.OfType<Option>().ToList(), this.CheckBoxList);
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.PropertyName != "IsChecked")
            {
                return;
            }

            SetEnabledState(this.ItemsSource?.OfType<Option>().ToList(), this.CheckBoxList);
        }

        private void ItemContainerGeneratorStatusChanged(object sender, EventArgs eventArgs)
        {
            // StatusChanged fires on every status change, not only on completion, so
            // SetEnabledState reattaches the handler if containers are still missing.
            this.ItemContainerGenerator.StatusChanged -= this.ItemContainerGeneratorStatusChanged;
            SetEnabledState(this.ItemsSource?.OfType<Option>().ToList(), this.CheckBoxList);
        }
    }
}
