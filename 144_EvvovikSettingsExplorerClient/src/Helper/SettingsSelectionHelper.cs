/*
 * Attached properties that copy a ListBox's or Accordion's current selection into their own
 * SelectedCategory property, so that property can be bound instead of the control's selection.
 * Setting IsEnabled on a control runs HandleIsEnabledChanged, which attaches or detaches a weak
 * SelectionChanged subscription. Each selection change then writes the control's SelectedItem into
 * SelectedCategory on that same control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.SettingsExplorer.Client.Helper
{
    public class SettingsSelectionHelper
    {
        /// <summary>
        /// Registered without metadata, so it starts as null and only changes when a selection
        /// handler writes it.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryProperty =
            DependencyProperty.RegisterAttached(
                "SelectedCategory",
                typeof(object),
                typeof(SettingsSelectionHelper));
        /// <summary>
        /// The change callback fires only when the value actually changes, so setting true twice
        /// does not add a second subscription.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof(bool),
                typeof(SettingsSelectionHelper),
                new PropertyMetadata(default(bool), HandleIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        public static object GetSelectedCategory(DependencyObject obj)
        {
            return obj.GetValue(SelectedCategoryProperty);
        }

        public static void SetSelectedCategory(DependencyObject obj, object value)
        {
            obj.SetValue(SelectedCategoryProperty, value);
        }

        /// <summary>
        /// Controls other than ListBox or Accordion are ignored, so IsEnabled has no effect on
        /// them.
        /// </summary>
        private static void HandleIsEnabledChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox listbox)
            {
                if (GetIsEnabled(listbox))
                {
                    // The weak subscription keeps the static handler from holding the ListBox
                    // alive after it leaves the visual tree.
                    WeakEventManager<ListBox, SelectionChangedEventArgs>.AddHandler(
                        listbox,
                        nameof(ListBox.SelectionChanged),
                        HandleListBoxSelectionChanged);
                }
                else
                {
                    WeakEventManager<ListBox, SelectionChangedEventArgs>.RemoveHandler(
                        listbox,
                        nameof(ListBox.SelectionChanged),
                        HandleListBoxSelectionChanged);
                }
            }
            else if (d is VelnoLin.Fundamentals.UI.Controls.Accordion accordion)
            {
                if (GetIsEnabled(accordion))
                {
                    // nameof yields the string "SelectionChanged", which the manager looks up by
                    // name on the Accordion type, so the Accordion needs an event with that exact
                    // name.
                    WeakEventManager<VelnoLin.Fundamentals.UI.Controls.Accordion, SelectionChangedEventArgs>.AddHandler(
                        accordion,
                        nameof(ListBox.SelectionChanged),
                        HandleAccordionSelectionChanged);
                }
                else
                {
                    WeakEventManager<VelnoLin.Fundamentals.UI.Controls.Accordion, SelectionChangedEventArgs>.RemoveHandler(
                        accordion,
                        nameof(ListBox.SelectionChanged),
                        HandleAccordionSelectionChanged);
                }
            }
        }

        private static void HandleListBoxSelectionChanged(object sender, object e)
        {
            if (sender is ListBox elementListBox)
            {
                // The value is set on the sender itself, so each control keeps its own
                // SelectedCategory; clearing the selection writes null.
                SetSelectedCategory(elementListBox, elementListBox.SelectedItem);
            }
        }

        private static void HandleAccordionSelectionChanged(object sender, object e)
        {
            if (sender is VelnoLin.Fundamentals.UI.Controls.Accordion elementAccordion)
            {
                SetSelectedCategory(elementAccordion, elementAccordion.SelectedItem);
            }
        }
    }
}
