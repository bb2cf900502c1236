/*
 * Code-behind for a user control that moves keyboard focus to a button inside a nested item once
 * its devices items control has generated its containers. ItemsControl_OnLoaded either focuses
 * right away or waits for the generator's StatusChanged event. FocusElement picks the second item,
 * or the only item if there is one. It falls back to the first item when FocusChild finds no
 * enabled button under the chosen one. Dispose clears the DataContext.
 */
namespace Evvovik.Exposure.Client.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using VelnoLin.Fundamentals.UI.Controls.Common;
    using VelnoLin.Shell.Contracts.Settings;
    
    public partial class ExposureView : UserControl, IPreferredSettings, IDisposable {
        
        public string PreferredCategory() {
            return "UiWorkspaceSelect_Exposure";
        }
        
        public void Dispose() {
            DataContext = null;
        }
        
        private void ItemsControl_OnLoaded(object sender, RoutedEventArgs e) {
            if (PART_DevicesItemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                FocusElement();
            }
            else {
                // Removing the handler before adding it stops a repeated Loaded event from
                // attaching it twice, so focus is attempted once per generation.
                PART_DevicesItemsControl.ItemContainerGenerator.StatusChanged -= HandleItemContainerGeneratorStatusChanged;
                PART_DevicesItemsControl.ItemContainerGenerator.StatusChanged += HandleItemContainerGeneratorStatusChanged;
            }
        }
        
        private void HandleItemContainerGeneratorStatusChanged(object sender, System.EventArgs e) {
            if (PART_DevicesItemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                // Unsubscribes on the first completed generation so later regenerations do not
                // move focus again.
                PART_DevicesItemsControl.ItemContainerGenerator.StatusChanged -= HandleItemContainerGeneratorStatusChanged;
                FocusElement();
            }
        }
        
        private void FocusElement() {
            if (PART_DevicesItemsControl.Items.Count == 0) {
                return;
            }
            object firstItem = PART_DevicesItemsControl.Items[0];
            object firstDeviceItem;
            // With one item that item is used; with two or more, index 1 is tried first, so items
            // [A, B, C] try B and then fall back to A.
            if (PART_DevicesItemsControl.Items.Count <= 1) {
                firstDeviceItem = PART_DevicesItemsControl.Items[0];
            }
            else {
                firstDeviceItem = PART_DevicesItemsControl.Items[1];
            }
            // find corresponding ContentPresenter
            var container = PART_DevicesItemsControl.ItemContainerGenerator.ContainerFromItem(firstDeviceItem) as ContentPresenter;
            if (container != null) {
                // False means no enabled button was found under this container, so the first
                // item's container is tried instead.
                if (FocusChild(container) == false) {
                    // more workaround nonsense that should not be in this way
                    container = PART_DevicesItemsControl.ItemContainerGenerator.ContainerFromItem(firstItem) as ContentPresenter;
                    if (container != null) {
                        FocusChild(container);
                    }
                }
            }
        }
        
        private bool FocusChild(DependencyObject container) {
            // if we have an itemsPresenter
            ItemsControl mdsItemsControl = VisualTreeTools.FindChild<ItemsControl>(container);
            if (mdsItemsControl != null) {
                if (mdsItemsControl.HasItems == true) {
                    var item = mdsItemsControl.Items[0];
                    var p = mdsItemsControl
                    .ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                    if (p != null) {
                        var b = VisualTreeTools.FindChild<Button>(p);
                        if (b != null) {
                            if (b.IsEnabled) {
                                b.Focus();
                                Keyboard.Focus(b);
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
            return true;
        }
    }
}
