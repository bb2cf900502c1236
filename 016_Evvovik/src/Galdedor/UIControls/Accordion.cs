/*
 * Shows a list of items as sections, wrapping each one in an AccordionItemContainer and tracking
 * which sections are selected. In single-select mode, selecting a section clears the previous one.
 * In multiselect mode, selection per item is kept in a static dictionary keyed by item ID and
 * reapplied each time the container generator finishes generating containers. When
 * FillAvailableSpace is on, CalculateExpanderSizes shares the control's height among the visible
 * sections and runs again on height and item changes. FillAvailableSpace and IsMultiselect exclude
 * each other: setting either to true sets the other to false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Evvovik.Galdedor.UIControls.Common;
using Evvovik.Galdedor.UIControls.Extensions;

namespace Evvovik.Galdedor.UIControls
{
    public class Accordion : ItemsControl
    {
        #region Public Dependency Properties

        /// <summary>
        /// Turning this on forces IsMultiselect off and sizes the containers at once. Turning it
        /// off resets each visible container's ExpandedHeight to NaN.
        /// </summary>
        public static readonly DependencyProperty FillAvailableSpaceProperty = DependencyProperty.Register(
            "FillAvailableSpace", typeof(bool), typeof(Accordion), new PropertyMetadata(false, HandleFillAvailableSpaceChanged));

        /// <summary>
        /// Copied onto every container, both when it is created and when this value changes.
        /// </summary>
        public static readonly DependencyProperty ItemHeaderTemplateProperty = DependencyProperty.Register(
            "ItemHeaderTemplate", typeof(DataTemplate), typeof(Accordion),
            new PropertyMetadata(null, HandleItemHeaderTemplateChanged));

        /// <summary>
        /// Changes are handled by OnSelectedItemChanged, which pushes the new value onto the
        /// containers' IsSelected.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyPropertyUtil.Register(
            (Accordion accordion) => accordion.SelectedItem, OnSelectedItemChanged);

        /// <summary>
        /// Turning this on forces FillAvailableSpace off.
        /// </summary>
        public static readonly DependencyProperty IsMultiselectProperty = DependencyProperty.Register(
            "IsMultiselect", typeof(bool), typeof(Accordion),
                new UIPropertyMetadata(false, HandleIsMultiSelectChanged));

        #endregion

        #region Public Routed Events

        /// <summary>
        /// Bubbling event raised by ContainerMouseDown after a click changes selection.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(Accordion));

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        #endregion


        #region Protected Fields

        /// <summary>
        /// Static, so all Accordion instances share it. It maps an item ID to its selected state
        /// and is read and written only in multiselect paths.
        /// </summary>
        protected static readonly Dictionary<string, bool> ItemsStates = new Dictionary<string, bool>();

        #endregion

        #region Private Fields

        /// <summary>
        /// Last ActualHeight seen by HandleSizeChanged, so changes that leave the height the same
        /// skip recalculation.
        /// </summary>
        private double _oldHeight;

        #endregion

        #region Ctor and Dtor

        static Accordion()
        {
            // A class handler covers every Accordion instance, so the constructor needs no
            // per-instance SizeChanged subscription.
            EventManager.RegisterClassHandler(typeof(Accordion), SizeChangedEvent,
                new SizeChangedEventHandler(HandleSizeChanged));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Accordion),
                new FrameworkPropertyMetadata(typeof(Accordion)));
        }

        public Accordion()
        {
            // In the designer, no generator or collection handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Selection is applied once containers exist, because ContainerFromItem returns null
            // before generation completes.
            ItemContainerGenerator.StatusChanged += HandleStatusChanged;
            var notifyingItems = Items as INotifyCollectionChanged;
            if (notifyingItems != null)
            {
                notifyingItems.CollectionChanged += HandleItemsChanged;
            }
        }

        /// <summary>
        /// Detaches only the StatusChanged handler; the CollectionChanged subscription is left as
        /// is.
        /// </summary>
        ~Accordion()
        {
            if (ItemContainerGenerator != null)
            {
                ItemContainerGenerator.StatusChanged -= HandleStatusChanged;
            }
        }

        #endregion

        #region Public Properties

        public bool FillAvailableSpace
        {
            get { return (bool)GetValue(FillAvailableSpaceProperty); }
            set { SetValue(FillAvailableSpaceProperty, value); }
        }

        public DataTemplate ItemHeaderTemplate
        {
            get { return (DataTemplate)GetValue(ItemHeaderTemplateProperty); }
            set { SetValue(ItemHeaderTemplateProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool IsMultiselect
        {
            get { return (bool)GetValue(IsMultiselectProperty); }
            set { SetValue(IsMultiselectProperty, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Splits ActualHeight among visible containers so that every header below stays on screen.
        /// Example: height 300 and three headers of 30. The first gets 300 - 0 - 30 - 60 = 210, and
        /// the offset becomes 30. The second gets 300 - 30 - 30 - 30 = 210, and the third gets 300
        /// - 60 - 30 - 0 = 210. A container whose content wants more than its share gets NaN
        /// instead.
        /// </summary>
        public void CalculateExpanderSizes()
        {
            // With zero height there is nothing to share out, for example before the first layout.
            if (ActualHeight.AlmostEqual(0))
            {
                return;
            }

            var validContainers = new List<AccordionItemContainer>();

            foreach (var item in Items)
            {
                var container = ItemContainerGenerator.ContainerFromItem(item) as AccordionItemContainer;
                if (container == null || container.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // Clears any earlier height and forces layout, so that HeaderSize and DesiredSize
                // read below are current.
                container.ExpandedHeight = double.NaN;
                container.UpdateLayout();
                validContainers.Add(container);
            }

            var currentOffset = 0d;
            var calculatedContainers = new List<AccordionItemContainer>();
            foreach (var container in validContainers)
            {
                // Header heights of the containers not yet laid out, excluding this one, that must
                // still fit below it.
                var notYetCalculatedHeaderSize =
                    validContainers.Where(c => c != container && !calculatedContainers.Contains(c))
                        .Sum(c => c.HeaderSize);

                // Summing any NaN HeaderSize gives NaN, which would poison every later height, so
                // it counts as 0.
                if (double.IsNaN(notYetCalculatedHeaderSize))
                {
                    notYetCalculatedHeaderSize = 0;
                }

                var calculatedMaxAvailableHeight =
                    Math.Max(0, ActualHeight - currentOffset - container.HeaderSize - notYetCalculatedHeaderSize);

                // Limit to max
                calculatedMaxAvailableHeight = Math.Min(ActualHeight, calculatedMaxAvailableHeight);

                // If maxHeight is larger than desired or zero use this as height
                if ((container.ContentUIElement.DesiredSize.Height > calculatedMaxAvailableHeight)
                    || (calculatedMaxAvailableHeight.AlmostEqual(0)))
                {
                    container.ExpandedHeight = double.NaN;
                }
                else
                {
                    container.ExpandedHeight = calculatedMaxAvailableHeight;
                }

                // Update offset for next item
                currentOffset += container.HeaderSize;
                calculatedContainers.Add(container);
            }
        }

        // ReSharper disable once TooManyArguments
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1",
            Justification = "")]
        public virtual void ContainerMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks coming from an AccordionItemContainer change selection.
            var container = sender as AccordionItemContainer;
            if (container == null)
            {
                return;
            }

            var oldItem = SelectedItem;

            if (!IsMultiselect)
            {
                // Clicking the section already selected clears it and returns without raising
                // SelectionChanged.
                if (container.IsSelected)
                {
                    container.IsSelected = !container.IsSelected;
                    SelectedItem = null;
                    return;
                }

                // Clears the previously selected container before the toggle below selects this
                // one.
                if (SelectedItem != null)
                {
                    var selectedContainer = ItemContainerGenerator.ContainerFromItem(SelectedItem) as AccordionItemContainer;
                    if (selectedContainer != null)
                    {
                        selectedContainer.IsSelected = false;
                    }

                    SelectedItem = null;
                }
            }
            else
            {
                // Stores the state the container will have after the toggle below. Items without
                // IAccordionItemId are not recorded.
                var itemId = ItemContainerGenerator.ItemFromContainer(container) as IAccordionItemId;
                if (itemId != null)
                {
                    var id = itemId.GetItemId();
                    ItemsStates[id] = !container.IsSelected;
                }
            }

            // In single-select mode the container is never selected when it gets here, so this
            // always selects it.
            container.IsSelected = !container.IsSelected;
            if (container.IsSelected)
            {
                // In multiselect mode, deselecting leaves SelectedItem at its earlier value.
                SelectedItem = ItemContainerGenerator.ItemFromContainer(container);
            }

            // The event carries one-element lists, which may hold null for the old or new item.
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent,
                new List<object> { oldItem },
                new List<object> { SelectedItem }));
        }

        // ReSharper disable once TooManyArguments
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0",
            Justification = "")]
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already AccordionItemContainer instances are shown directly, with no
            // wrapper generated.
            return (item is AccordionItemContainer);
        }

        // ReSharper disable once TooManyArguments
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0",
            Justification = "")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1",
            Justification = "")]
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Releases the Owner link set in GetContainerForItemOverride when the generator gives
            // up the container.
            var contentControl = element as AccordionItemContainer;
            if (contentControl != null)
            {
                // ReSharper disable once RedundantNameQualifier
                contentControl.Owner = null;
            }

            base.ClearContainerForItemOverride(element, item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated container gets this accordion as Owner and the current header
            // template, if one is set.
            var item = new AccordionItemContainer { Owner = this };
            if (ItemHeaderTemplate != null)
            {
                item.HeaderTemplate = ItemHeaderTemplate;
            }

            return item;
        }

        /// <summary>
        /// Reapplies selection to all generated containers and returns the multiselect states of
        /// items that have an ID. The list is empty in single-select mode.
        /// </summary>
        protected void UpdateSelectedVisualStates(out List<AccordionItemConfiguration> accordionState)
        {
            var firstItem = Items.Count != 0 ? Items[0] : null;
            // Falls back to the first item when SelectedItem is null or no longer in Items, and to
            // null when Items is empty.
            var newItem = SelectedItem != null && Items.Contains(SelectedItem) ? SelectedItem : firstItem;

            accordionState = new List<AccordionItemConfiguration>();

            foreach (var item in Items)
            {
                var accordionItemContainer = ItemContainerGenerator.ContainerFromItem(item) as AccordionItemContainer;
                if (accordionItemContainer != null)
                {
                    if (IsMultiselect)
                    {
                        var itemId = item as IAccordionItemId;
                        if (itemId != null)
                        {
                            var id = itemId.GetItemId();
                            // Items seen for the first time in multiselect mode start out
                            // selected.
                            if (!ItemsStates.ContainsKey(id))
                            {
                                ItemsStates.Add(id, true);
                            }

                            accordionState.Add(new AccordionItemConfiguration(id, ItemsStates[id]));
                            accordionItemContainer.IsSelected = ItemsStates[id];
                        }
                        else
                        {
                            // Multiselect items without an ID cannot be tracked, so they are
                            // always shown selected.
                            accordionItemContainer.IsSelected = true;
                        }
                    }
                    else
                    {
                        accordionItemContainer.IsSelected = (item == newItem);
                    }
                }
            }

            // Setting SelectedItem here also runs OnSelectedItemChanged. In multiselect mode this
            // marks the new item's container selected as well.
            SelectedItem = newItem;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// With a null value every container is deselected. In multiselect mode only the matching
        /// container is selected and others keep their state; in single-select mode only the match
        /// stays selected.
        /// </summary>
        private static void OnSelectedItemChanged(Accordion accordion, object oldValue, object newValue)
        {
            foreach (var item in accordion.Items)
            {
                var accordionItemContainer = accordion.ItemContainerGenerator.ContainerFromItem(item) as AccordionItemContainer;
                {
                    if (accordionItemContainer != null)
                    {
                        if (newValue == null)
                        {
                            accordionItemContainer.IsSelected = false;
                        }
                        else if (accordion.IsMultiselect && item == newValue)
                        {
                            accordionItemContainer.IsSelected = true;
                        }
                        else if (!accordion.IsMultiselect)
                        {
                            accordionItemContainer.IsSelected = (item == newValue);
                        }
                    }
                }
            }
        }

        private static void HandleFillAvailableSpaceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var accordion = dependencyObject as Accordion;
            if (accordion == null)
            {
                return;
            }

            if ((args.NewValue is bool) && (bool)args.NewValue)
            {
                accordion.IsMultiselect = false;
                accordion.CalculateExpanderSizes();
            }
            else
            {
                foreach (var item in accordion.Items)
                {
                    var accordionItemContainer = accordion.ItemContainerGenerator.ContainerFromItem(item) as AccordionItemContainer;
                    if ((accordionItemContainer != null) && (accordionItemContainer.Visibility != Visibility.Collapsed))
                    {
                        accordionItemContainer.ExpandedHeight = double.NaN;
                    }
                }
            }
        }

        private static void HandleIsMultiSelectChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var accordion = dependencyObject as Accordion;
            if (accordion == null)
            {
                return;
            }

            if ((args.NewValue is bool) && (bool)args.NewValue)
            {
                accordion.FillAvailableSpace = false;
            }
        }

        private static void HandleItemHeaderTemplateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var accordion = dependencyObject as Accordion;
            if (accordion == null)
            {
                return;
            }

            foreach (var item in accordion.Items)
            {
                var accordionItemContainer = accordion.ItemContainerGenerator.ContainerFromItem(item) as AccordionItemContainer;
                if (accordionItemContainer != null)
                {
                    accordionItemContainer.HeaderTemplate = accordion.ItemHeaderTemplate;
                }
            }
        }

        // ReSharper disable once TooManyArguments
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1",
            Justification = "")]
        private static void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var accordion = sender as Accordion;
            // SizeChanged also fires for width-only changes. Comparing with the stored height
            // skips recalculation in that case.
            if ((accordion == null) || (accordion.ActualHeight == accordion._oldHeight))
            {
                return;
            }

            accordion._oldHeight = accordion.ActualHeight;
            if (accordion.FillAvailableSpace)
            {
                accordion.CalculateExpanderSizes();
            }
        }

        // ReSharper disable once TooManyArguments
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0",
            Justification = "")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1",
            Justification = "")]
        private void HandleItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added or removed items change the header total, so the heights are recomputed.
            if (FillAvailableSpace)
            {
                CalculateExpanderSizes();
            }
        }

        // ReSharper disable once TooManyArguments
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0",
            Justification = "")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "1",
            Justification = "")]
        private void HandleStatusChanged(object sender, EventArgs e)
        {
            // Ignores the other generator states, since containers are not yet available to
            // ContainerFromItem.
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            List<AccordionItemConfiguration> accordionState;
            // The returned state list is not needed here; only the side effects on containers and
            // SelectedItem matter.
            UpdateSelectedVisualStates(out accordionState);
        }

        #endregion
    }
}
