/*
 * ListBox subclass that writes a debug log line at points in its lifecycle without changing
 * behavior. BeginInit, EndInit, AddChild and OnItemsSourceChanged each log their input and then
 * defer to the base class, while OnItemsChanged sends the change arguments through DebugOutput.
 * Logging always happens before the base call, so each line records the change before the list box
 * acts on it. The layout and template/style overrides only forward to the base class. All
 * instances share one static logger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.MediaDisplay
{
    public class DebuggingListBox : ListBox
    {
        /// <summary>
        /// Created once when the type is first used and shared by every instance, so log lines from
        /// different list boxes are not told apart.
        /// </summary>
        private static readonly ILogger StaticLogger = LoggerService.GetInstance().GetLogger(typeof(DebuggingListBox));

        public override void BeginInit()
        {
            StaticLogger.DebugFormat("BeginInit");
            base.BeginInit();
        }

        public override void EndInit()
        {
            StaticLogger.DebugFormat("EndInit");
            base.EndInit();
        }

        /// <summary>
        /// Logs the value through its ToString, so a null child shows as an empty placeholder.
        /// </summary>
        protected override void AddChild(object value)
        {
            StaticLogger.DebugFormat("AddChild New {0}", value);
            base.AddChild(value);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.ItemsControl.ItemsChanged" />  event, which is signaled when the <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource" /> property changes or the underlying condition of <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource" /> changes.
        /// </summary>
        /// <param name="e">Information about the changes to the collection.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Logged before the base handles the change, so the log shows the change the control
            // is about to process.
            DebugOutput("OnItemsChanged::", e);
            base.OnItemsChanged(e);
        }

        /// <summary>
        /// Either value may be null, for example when a source is first set or cleared.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            StaticLogger.DebugFormat("OnItemsSourceChanged Old: {0}, New {1}", oldValue, newValue);
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        /// <summary>
        /// The layout and template/style overrides below add nothing and pass their arguments
        /// straight to the base class.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }

        protected override void OnItemTemplateChanged(DataTemplate oldItemTemplate, DataTemplate newItemTemplate)
        {
            base.OnItemTemplateChanged(oldItemTemplate, newItemTemplate);
        }

        protected override void OnItemTemplateSelectorChanged(DataTemplateSelector oldItemTemplateSelector, DataTemplateSelector newItemTemplateSelector)
        {
            base.OnItemTemplateSelectorChanged(oldItemTemplateSelector, newItemTemplateSelector);
        }

        protected override void OnItemContainerStyleChanged(Style oldItemContainerStyle, Style newItemContainerStyle)
        {
            base.OnItemContainerStyleChanged(oldItemContainerStyle, newItemContainerStyle);
        }

        protected override void OnItemContainerStyleSelectorChanged(StyleSelector oldItemContainerStyleSelector, StyleSelector newItemContainerStyleSelector)
        {
            base.OnItemContainerStyleSelectorChanged(oldItemContainerStyleSelector, newItemContainerStyleSelector);
        }

        protected override void OnGroupStyleSelectorChanged(GroupStyleSelector oldGroupStyleSelector, GroupStyleSelector newGroupStyleSelector)
        {
            base.OnGroupStyleSelectorChanged(oldGroupStyleSelector, newGroupStyleSelector);
        }

        /// <summary>
        /// Writes one line for the action, then up to two lines for the new and old item lists.
        /// Adding one item "A" logs "OnItemsChanged::Add" and " New: 1 (A) ".
        /// </summary>
        private static void DebugOutput(object prefix, object e)
        {
            // The cast throws if e is not NotifyCollectionChangedEventArgs. The only caller passes
            // that type.
            var args = (NotifyCollectionChangedEventArgs)e;
            StaticLogger.Debug((string)prefix + args.Action.ToString());

            // NewItems is null for Remove and Reset, and OldItems is null for Add and Reset, so a
            // Reset logs only the action line.
            if (args.NewItems != null)
            {
                // Only the first item is shown, whatever the count. An empty list prints an empty
                // pair of parentheses.
                StaticLogger.Debug(" New: " + args.NewItems.Count + " (" + (args.NewItems.Count > 0 ? args.NewItems[0] : string.Empty) + ") ");
            }

            if (args.OldItems != null)
            {
                StaticLogger.Debug(" Old: " + args.OldItems.Count + " (" + (args.OldItems.Count > 0 ? args.OldItems[0] : string.Empty) + ") ");
            }
        }
    }
}
