/*
 * Attached properties that cap how many items a ListBox keeps selected, with a null Limit meaning
 * no cap. Setting IsEnabled attaches or detaches a weak SelectionChanged handler. Changing Limit
 * while enabled applies the new cap to the current selection right away. When the selection grows
 * past the limit, every item after the first Limit entries of SelectedItems is deselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.Helper
{
    public class LimitSelectionHelper
    {
        public static readonly DependencyProperty IsEnabledProperty =
             DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(LimitSelectionHelper), new FrameworkPropertyMetadata(false, HandleIsEnabledChanged));

        public static readonly DependencyProperty LimitProperty =
             DependencyProperty.RegisterAttached("Limit", typeof(int?), typeof(LimitSelectionHelper), new FrameworkPropertyMetadata(null, HandleLimitChanged));

        public static void SetLimit(DependencyObject element, int? value) =>
            element.SetValue(LimitProperty, value);

        public static int? GetLimit(DependencyObject element) =>
            (int?)element.GetValue(LimitProperty);

        public static void SetIsEnabled(DependencyObject element, bool value) =>
            element.SetValue(IsEnabledProperty, value);

        public static bool GetIsEnabled(DependencyObject element) =>
            (bool)element.GetValue(IsEnabledProperty);

        private static void HandleIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is not ListBox listBox)
                return;

            // The handler is removed before it is re-added, so setting IsEnabled to true more than
            // once never subscribes twice, and setting it to false just leaves it removed.
            WeakEventManager<ListBox, SelectionChangedEventArgs>.RemoveHandler(listBox, nameof(ListBox.SelectionChanged), HandleListBoxSelectionChanged);

            if (GetIsEnabled(listBox))
                WeakEventManager<ListBox, SelectionChangedEventArgs>.AddHandler(listBox, nameof(ListBox.SelectionChanged), HandleListBoxSelectionChanged);
        }

        private static void HandleLimitChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is not ListBox listBox)
                return;

            if (!GetIsEnabled(listBox))
                return;

            // Runs the trim directly, with null arguments that the handler ignores, so lowering
            // Limit shrinks a selection that already exists.
            HandleListBoxSelectionChanged(listBox, null);
        }

        private static void HandleListBoxSelectionChanged(object sender, object args)
        {
            if (sender is not ListBox listBox)
                return;

            var limit = GetLimit(listBox);

            if (!limit.HasValue)
                return;

            if (listBox.SelectedItems.Count <= limit)
                return;

            // The list is copied before any removal so SelectedItems is not changed while it is
            // being read. For example, with Limit 2 and selection [a, b, c, d], c and d are
            // removed. A negative limit skips nothing, so every item is removed.
            var selectionToRemoveList = listBox.SelectedItems.Cast<object>().ToList().Skip(limit.Value).ToList();

            foreach (var selectedItem in selectionToRemoveList)
                listBox.SelectedItems.Remove(selectedItem);
        }
    }
}
