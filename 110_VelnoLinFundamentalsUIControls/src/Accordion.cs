/*
 * Hosts a list of collapsible items, each wrapped in an AccordionItemContainer that the control
 * creates and owns. A click reported through ContainerMouseDown toggles a container's selection.
 * With IsMultiselect off there is one SelectedItem; with it on, each item keeps its own state,
 * recorded by item id in the static ItemsStates dictionary that every Accordion shares. When
 * FillAvailableSpace is on, CalculateExpanderSizes divides the control's height among the items,
 * and it reruns on height and collection changes. Containers exist only after generation, so work
 * that needs them waits for the generator's StatusChanged event and then reapplies the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Fundamentals.UI.Controls.Extensions;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Respresents an element composed of a number of collapsable items, with the key
    /// feature being the fact that they are userful in having the most possible information
    /// on the least possible amount of space. Generally you would have many expanders on a page
    ///	for a settings screen and this helps with reducting the space taken by the expanders.
    /// </summary>
    public partial class Accordion : ItemsControl
    {
        #region Public Dependancy Properties

        /// <summary>
        /// Backs FillAvailableSpace; turning it on switches IsMultiselect off and sizes the
        /// expanders to the control's height.
        /// </summary>
        public static readonly DependencyProperty FillAvailableSpaceProperty;

        public static readonly DependencyProperty ItemHeaderTemplateProperty;

        /// <summary>
        /// Holds the selected item itself, not its container; containers are matched to it by
        /// reference.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty;

        /// <summary>
        /// Turning this on switches FillAvailableSpace off, so the two modes exclude each other.
        /// </summary>
        public static readonly DependencyProperty IsMultiselectProperty;

        #endregion

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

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

        #region Public Routed Events

        public static readonly RoutedEvent SelectionChangedEvent;

        #endregion

        #region Fields

        /// <summary>
        /// Last height seen by HandleSizeChanged; it starts at 0, so the first non-zero height
        /// passes the comparison.
        /// </summary>
        private double _oldHeight;

        #endregion
        

        /// <summary>
        /// Selection state per item id, with true meaning selected. Being static, it is shared by
        /// every Accordion and outlives them, so two accordions whose items report the same id read
        /// and write the same entry.
        /// </summary>
        public static readonly Dictionary<string, bool> ItemsStates = new Dictionary<string, bool>();

        #region PublicMethods

        /// <summary>
        /// Each visible expander gets the height that is left after the headers of all the other
        /// visible expanders. When its content needs more space than that, or no space is left,
        /// the expander gets no fixed height.
        /// </summary>
        public void CalculateExpanderSizes()
        {
            // Before layout the height is zero and every expander would get nothing, so sizing
            // waits until a real height exists.
            if (FloatingPointExtensions.AlmostEqual(ActualHeight, 0.0))
            {
                return;
            }

            var visibleContainers = new List<AccordionItemContainer>();

            foreach (var item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer container && container.Visibility != Visibility.Collapsed)
                {
                    // Clearing the fixed height first lets the content's DesiredSize show what it
                    // wants without the old limit; the comparison below relies on that.
                    container.ExpandedHeight = double.NaN;

                    container.UpdateLayout(); // To ensure the ExpandedHeight has the updated values

                    visibleContainers.Add(container);
                }
            }

            //// Start with empty height
            var emptyHeight = 0.0;

            var calculatedContainers = new List<AccordionItemContainer>();

            foreach (var container in visibleContainers)
            {
                // Headers of containers placed earlier are counted in emptyHeight instead, so each
                // pass subtracts every visible header once. With height 300 and three 30-pixel
                // headers, the first gets 300 - 0 - 30 - 60 = 210, the second 300 - 30 - 30 - 30 =
                // 210 and the third 300 - 60 - 30 - 0 = 210.
                var remainingHeadersHeight = (from element in visibleContainers
                                              where element != container && !calculatedContainers.Contains(element)
                                              select element.HeaderSize).Sum();

                var remainingHeight = Math.Max(0.0, this.ActualHeight - emptyHeight - container.HeaderSize - remainingHeadersHeight);

                remainingHeight = Math.Min(this.ActualHeight, remainingHeight);

                // NaN lets the expander size to its content, used when the content would not fit
                // in its share or no space is left; in the example, content wanting 250 pixels
                // gets NaN rather than 210.
                if (container.ContentUIElement.DesiredSize.Height > remainingHeight || FloatingPointExtensions.AlmostEqual(remainingHeight, 0.0))
                {
                    container.ExpandedHeight = double.NaN;
                }
                else
                {
                    container.ExpandedHeight = remainingHeight;
                }

                emptyHeight += container.HeaderSize;

                calculatedContainers.Add(container);
            }
        }

        /// <summary>
        /// Toggles the clicked container, passed as sender; any other sender is ignored.
        /// SelectionChanged carries the SelectedItem from before and after the click, either of
        /// which can be null.
        /// </summary>
        public virtual void ContainerMouseDown(object sender, MouseButtonEventArgs args)
        {
            var container = sender as AccordionItemContainer;

            if (container == null)
            {
                return;
            }

            var oldValue = SelectedItem;

            if (!IsMultiselect)
            {
                // Clicking the open item in single mode closes it and clears SelectedItem,
                // returning before SelectionChanged is raised.
                if (container.IsSelected)
                {
                    container.IsSelected = false;
                    SelectedItem = null;
                    return;
                }

                // The previous container is closed first; clearing SelectedItem then deselects
                // every container through OnSelectedItemChanged before the clicked one is toggled.
                if (SelectedItem != null)
                {
                    var oldContainer = ItemContainerGenerator.ContainerFromItem(SelectedItem) as AccordionItemContainer;

                    if (oldContainer != null)
                    {
                        oldContainer.IsSelected = false;
                    }

                    SelectedItem = null;
                }
            }
            else
            {
                // The value stored is the state the toggle below is about to give the container;
                // items without an id are not recorded. The id is cast to string, so a non-string
                // id throws InvalidCastException.
                if (ItemContainerGenerator.ItemFromContainer(container) is IAccordionItemId idItem)
                {
                    var idValue = (string)idItem.GetItemId();
                    ItemsStates[idValue] = !container.IsSelected;
                }
            }

            container.IsSelected = !container.IsSelected;

            // In multiselect mode, closing an item leaves SelectedItem pointing to the last item
            // opened.
            if (container.IsSelected)
            {
                SelectedItem = ItemContainerGenerator.ItemFromContainer(container);
            }

            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent,
                new List<object> { oldValue },
                new List<object> { SelectedItem }));
        }

        /// <summary>
        /// Applies ItemsStates to the containers. Items with no id are selected in multiselect mode
        /// and left as they are otherwise. An id seen for the first time is stored as selected only
        /// in multiselect mode.
        /// </summary>
        public void UpdateSelectedVisualStates()
        {
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                // Removing before adding keeps a single subscription however often this is called;
                // HandleContainerGeneratorStatusChanged calls back here once generation finishes.
                WeakEventManager<ItemContainerGenerator, EventArgs>.RemoveHandler(ItemContainerGenerator, "StatusChanged", HandleContainerGeneratorStatusChanged);
                WeakEventManager<ItemContainerGenerator, EventArgs>.AddHandler(ItemContainerGenerator, "StatusChanged", HandleContainerGeneratorStatusChanged);
                return;
            }

            foreach (var item in Items)
            {
                var container = ItemContainerGenerator.ContainerFromItem(item) as AccordionItemContainer;

                if (container == null)
                {
                    continue;
                }

                var idItem = item as IAccordionItemId;

                if (idItem == null)
                {
                    if (IsMultiselect)
                    {
                        container.IsSelected = true;
                    }

                    continue;
                }

                var idValue = (string)idItem.GetItemId();

                if (!ItemsStates.ContainsKey(idValue))
                {
                    ItemsStates.Add(idValue, IsMultiselect);
                }

                if (IsMultiselect)
                {
                    container.IsSelected = ItemsStates[idValue];
                    continue;
                }

                // Only the first id stored as true becomes SelectedItem; the loop stops there and
                // later containers are left unchanged.
                if (ItemsStates[idValue])
                {
                    SelectedItem = item;
                    container.IsSelected = true;
                    return;
                }
            }
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// Items that already are AccordionItemContainer instances are shown as they are instead of
        /// being wrapped.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItemContainer;
        }

        /// <summary>
        /// Owner is cleared when the container is released, so a discarded or reused container no
        /// longer refers to this control.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is AccordionItemContainer container)
            {
                container.Owner = null;
            }

            base.ClearContainerForItemOverride(element, item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            var container = new AccordionItemContainer
            {
                Owner = this
            };

            // A null template leaves the container's own default header template in place.
            if (ItemHeaderTemplate != null)
            {
                container.HeaderTemplate = ItemHeaderTemplate;
            }

            return container;
        }

        /// <summary>
        /// Only a change to true acts; turning multiselect off leaves FillAvailableSpace as it is.
        /// </summary>
        protected virtual void OnIsMultiSelectChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue is bool)
            {
                if ((bool)args.NewValue)
                {
                    FillAvailableSpace = false;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ignores intermediate generator states and unsubscribes before reapplying, so it runs
        /// once per request made by UpdateSelectedVisualStates.
        /// </summary>
        private void HandleContainerGeneratorStatusChanged(object sender, EventArgs args)
        {
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            WeakEventManager<ItemContainerGenerator, EventArgs>.RemoveHandler(ItemContainerGenerator, "StatusChanged", HandleContainerGeneratorStatusChanged);

            UpdateSelectedVisualStates();
        }

        /// <summary>
        /// Static, so the accordion comes in as object. Null deselects every container in both
        /// modes. In multiselect mode the new item is only added and the others keep their state;
        /// in single mode just the matching container stays selected. Items are compared with ==,
        /// which on object compares references.
        /// </summary>
        private static void OnSelectedItemChanged(object accordion, object oldValue, object newValue)
        {
            foreach (var item in ((Accordion)accordion).Items)
            {
                if (!(((Accordion)accordion).ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer container))
                {
                    // A container that does not exist yet gets its selection from a one-off
                    // generator subscription after generation; removing first avoids stacking
                    // duplicates.
                    WeakEventManager<ItemContainerGenerator, EventArgs>.RemoveHandler(((Accordion)accordion).ItemContainerGenerator, "StatusChanged", HandleItemContainerGeneratorStatusChanged);
                    WeakEventManager<ItemContainerGenerator, EventArgs>.AddHandler(((Accordion)accordion).ItemContainerGenerator, "StatusChanged", HandleItemContainerGeneratorStatusChanged);
                    continue;
                }

                if (newValue == null)
                {
                    container.IsSelected = false;
                    continue;
                }

                if (((Accordion)accordion).IsMultiselect)
                {
                    if (item == newValue)
                    {
                        container.IsSelected = true;
                    }

                    continue;
                }

                container.IsSelected = item == newValue;
            }
        }

        /// <summary>
        /// Being static, it has no accordion instance, so it finds the owner by walking up the
        /// visual tree from each container. It sets IsSelected from SelectedItem alone, whatever
        /// IsMultiselect is.
        /// </summary>
        private static void HandleItemContainerGeneratorStatusChanged(object sender, object args)
        {
            var generator = sender as ItemContainerGenerator;

            if (generator == null)
            {
                return;
            }

            if (generator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            WeakEventManager<ItemContainerGenerator, EventArgs>.RemoveHandler(generator, "StatusChanged", HandleItemContainerGeneratorStatusChanged);

            using (var itemEnumerator = generator.Items.GetEnumerator())
            {
                AccordionItemContainer container = null;

                while (itemEnumerator.MoveNext())
                {
                    var value = itemEnumerator.Current;
                    container = generator.ContainerFromItem(value) as AccordionItemContainer;

                    if (container == null)
                        continue;

                    // A container not yet in a visual tree yields null and is skipped.
                    var accordion = FindAncestor<Accordion>(container);

                    if (accordion == null)
                    {
                        continue;
                    }
                    
                    container.IsSelected = accordion.SelectedItem == value;

                }
            }
        }

        /// <summary>
        /// Returns the argument itself when it already is a T, otherwise recurses through visual
        /// parents until one matches or the root's null parent ends the walk.
        /// </summary>
        private static T FindAncestor<T>(object from) where T : class
        {
            if (from == null)
            {
                return null;
            }

            var found = from as T;

            if (found != null)
            {
                return found;
            }

            return FindAncestor<T>(VisualTreeHelper.GetParent((DependencyObject)from));
        }

        private static void HandleFillAvailableSpaceChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var accordion = dependencyObject as Accordion;

            if (accordion == null)
            {
                return;
            }

            // On true, multiselect is turned off before sizing; on false, visible containers lose
            // their fixed height and size to content again, while collapsed ones keep theirs.
            if (args.NewValue is bool && (bool)args.NewValue)
            {
                accordion.IsMultiselect = false;

                accordion.CalculateExpanderSizes();

                return;
            }

            foreach (var item in accordion.Items)
            {
                if (accordion.ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer container && container.Visibility != Visibility.Collapsed)
                {
                    container.ExpandedHeight = double.NaN;
                }
            }
        }

        private static void HandleIsMultiSelectChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var accordion = dependencyObject as Accordion;

            if (accordion == null)
            {
                return;
            }

            accordion.OnIsMultiSelectChanged(args);
        }

        private static void HandleItemHeaderTemplateChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var accordion = dependencyObject as Accordion;

            if (accordion == null)
            {
                return;
            }

            // Pushes the new template, null included, into containers that already exist;
            // containers created later get it from GetContainerForItemOverride.
            foreach (var item in accordion.Items)
            {
                if (!(accordion.ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer container))
                {
                    continue;
                }

                container.HeaderTemplate = accordion.ItemHeaderTemplate;
            }

        }

        private static void HandleSizeChanged(object sender, object args)
        {
            var accordion = sender as Accordion;

            if (accordion == null)
            {
                return;
            }

            // Width-only changes end here. The stored height is updated even when
            // FillAvailableSpace is off; turning it on later sizes the expanders through its own
            // callback.
            if (accordion.ActualHeight == accordion._oldHeight)
            {
                return;
            }

            accordion._oldHeight = accordion.ActualHeight;

            if (!accordion.FillAvailableSpace)
            {
                return;
            }

            accordion.CalculateExpanderSizes();
        }

        /// <summary>
        /// Adding or removing items changes how many headers share the height, so the sizes are
        /// recalculated while filling.
        /// </summary>
        private void HandleItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (!FillAvailableSpace)
            {
                return;
            }

            CalculateExpanderSizes();
        }

        /// <summary>
        /// Unlike HandleContainerGeneratorStatusChanged, this subscription stays, so the stored
        /// states are reapplied every time the generator finishes, such as after the items change.
        /// </summary>
        private void HandleStatusChanged(object sender, EventArgs args)
        {
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            UpdateSelectedVisualStates();
        }

        #endregion

        #region Constructor

        public Accordion()
        {
            // In the designer no handlers are attached, so neither selection restore nor resizing
            // runs there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            ItemContainerGenerator.StatusChanged += HandleStatusChanged;

            var source = Items as System.Collections.Specialized.INotifyCollectionChanged;

            if (source == null)
            {
                return;
            }

            source.CollectionChanged += HandleItemsChanged;
        }
        #endregion


    }
}
