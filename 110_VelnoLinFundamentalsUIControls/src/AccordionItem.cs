using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Fundamentals.UI.Controls.Common;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// An item configuration object for a UIElement that can be added into an Accordion.
    /// </summary>
    public class AccordionItemConfiguration
    {
        public AccordionItemConfiguration()
        {
        }

        /// <param name="id">The id of the item.</param>
        /// <param name="state">Whether the item is expanded.</param>
        public AccordionItemConfiguration(string id, bool state)
        {
            Id = id;
            State = state;
        }

        /// <summary>
        /// An id used to differentiate this item from other AccordionItemConfiguration's in the owning Accordion
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Whether or not this item will render in an expanded state or not
        /// </summary>
        public bool State { get; set; }
    }

    /// <summary>
    /// A ContentControl decorator for a UIElement that will be added into an Accordion. 
    /// </summary>
    [TemplatePart(Name = "PART_HeaderContainer", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_Container", Type = typeof(Border))]
    [TemplatePart(Name = "PART_ContentUIElement", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_HeaderBorder", Type = typeof(Border))]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    public class AccordionItemContainer : HeaderedContentControl
    {
        private UIElement _contentUIElement;
        private UIElement _headerUIElement;
        private UIElement _headerBorder;

        /// <summary>
        /// <see cref="DependencyProperty"/> for <see cref="ExpandedHeight"/>.
        /// </summary>
        public static readonly DependencyProperty ExpandedHeightProperty =
            DependencyProperty.Register("ExpandedHeight", typeof(double), typeof(AccordionItemContainer), new PropertyMetadata(0d, HandleExpandedHeightChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for <see cref="HeaderSize"/>.
        /// </summary>
        public static readonly DependencyProperty HeaderSizeProperty =
            DependencyProperty.Register("HeaderSize", typeof(double), typeof(AccordionItemContainer), new PropertyMetadata((double)35));

        /// <summary>
        /// <see cref="DependencyProperty"/> for <see cref="IsSelected"/>.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(AccordionItemContainer), new PropertyMetadata(false, HandleIsSelectedChanged));


        private ItemsControl _owner;

        /// <summary>
        /// The height expanded to when <see cref="IsSelected"/> is true.
        /// </summary>
        public double ExpandedHeight
        {
            get { return (double)GetValue(ExpandedHeightProperty); }
            set { SetValue(ExpandedHeightProperty, value); }
        }
        
        /// <summary>
        /// A double value representing the height of this item's header.
        /// </summary>
        public double HeaderSize
        {
            get { return (double)GetValue(HeaderSizeProperty); }
            set { SetValue(HeaderSizeProperty, value); }
        }

        /// <summary>
        /// A bool value representing the value of weather or not this item is in an 
        /// expanded state to reveal this <see cref="UIElement"/>
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// <see cref="UIElement"/> for the content of this item's expandable area.
        /// </summary>
        public UIElement ContentUIElement
        {
            get { return _contentUIElement; }
        }

        /// <summary>
        /// The owning <see cref="ItemsControl"/> parent.
        /// </summary>
        internal ItemsControl Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Registers the default style key of <see cref="AccordionItemContainer"/>.
        /// </summary>
        static AccordionItemContainer()
        {
            // Without this override the control would use the HeaderedContentControl style instead
            // of its own default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AccordionItemContainer), new FrameworkPropertyMetadata(typeof(AccordionItemContainer)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="OnApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();


            // A missing part is replaced with a detached UIElement, so these fields are never null
            // after the template is applied and the reference comparisons in the input handlers
            // simply never match it.
            _contentUIElement = GetTemplateChild("PART_ContentUIElement") as UIElement ?? new UIElement();
            _headerUIElement = GetTemplateChild("PART_HeaderContainer") as UIElement ?? new UIElement();
            _headerBorder = GetTemplateChild("PART_HeaderBorder") as UIElement ?? new UIElement();

            // Template parts exist only from this point on, and the current state is applied
            // without animation so the item first appears already open or closed.
            UpdateState(false);
        }

        /// <summary>
        /// An override function to handle the logic for the <see cref="MouseDown"/>
        /// event for the <see cref="UIElement"/>. Also handles the <see cref="AccordionItemContainer"/> 
        /// logic.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs args)
        {
            base.OnMouseDown(args);

            // A child or the base class already consumed this click, so it must not also toggle
            // the section.
            if (args.Handled)
                return;

            // The owner is resolved on the first click and cached, because the container may not
            // be attached to an ItemsControl when it is created.
            if (Owner == null)
                Owner = ItemsControl.ItemsControlFromItemContainer(this);

            object parent = args.OriginalSource;

            // access the parent of a content element inside the header
            FrameworkContentElement contentElement = args.OriginalSource as FrameworkContentElement;
            // A content element such as a text run is not a FrameworkElement, so the lookup starts
            // from its parent instead.
            if (contentElement != null)
                parent = contentElement.Parent;

            // A click counts as a header click only if the ContentControl found above its source
            // is the header container, or if the source is the header border itself; clicks in the
            // content area return without being handled.
            if (VisualTreeTools.TryFindParent<ContentControl>(parent as FrameworkElement, this) != _headerUIElement)
            {
                if (args.OriginalSource != _headerBorder)
                    return;
            }

            // Only an Accordion owner receives the click; under any other ItemsControl the event
            // stays unhandled and keeps routing.
            Accordion accordion = Owner as Accordion;
            if (accordion == null)
                return;

            // pass the click on to the accordion
            args.Handled = true;
            accordion.ContainerMouseDown(this, args);
        }

        /// <summary>
        /// An override function to handle the logic for the <see cref="KeyDown"/>
        /// event for the <see cref="UIElement"/>. Also handles the <see cref="AccordionItemContainer"/> 
        /// logic.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs args)
        {
            base.OnKeyDown(args);

            if (args.Key != Key.Space)
                return;

            Window parent = Window.GetWindow(this);
            if (parent == null)
                return;

            // Space acts only when the header border itself holds logical focus in the window, so
            // Space pressed on a focused control inside the content is left alone.
            if (FocusManager.GetFocusedElement(parent) != (object)GetTemplateChild("PART_HeaderBorder"))
                return;

            // The owner is looked up on every key press, and the cached Owner is not used here.
            ItemsControl accordion = ItemsControl.ItemsControlFromItemContainer(this);

            if (!(accordion is Accordion))
                return;

            // No mouse event exists for a key press, so the accordion receives null arguments here
            // and has to accept them.
            args.Handled = true;
            ((Accordion)accordion).ContainerMouseDown(this, null);
        }

        /// <summary>
        /// An override function to get notifications if this control gets focused.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs args)
        {
            base.OnGotFocus(args);

            Window parent = Window.GetWindow(this);
            if (parent == null)
                return;

            Console.WriteLine(FocusManager.GetFocusedElement(parent));
        }

        /// <summary>
        /// An override function to get notifications if this control loses keyboard focus.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs args)
        {
            base.OnLostKeyboardFocus(args);

            Window parent = Window.GetWindow(this);
            if (parent == null)
                return;

            Console.WriteLine(FocusManager.GetFocusedElement(parent));
        }

        /// <summary>
        /// An override function to get notifications if this control loses focus.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs args)
        {
            base.OnLostFocus(args);

            Window window = Window.GetWindow(this);
            if (window == null)
                return;

            Console.WriteLine(FocusManager.GetFocusedElement(window));
        }

        /// <summary>
        /// A static dependency property change override to route the change.
        /// </summary>
        private static void HandleExpandedHeightChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            AccordionItemContainer element = dependencyObject as AccordionItemContainer;
            if (element == null)
                return;

            element.OnExpandedHeightChanged(args);
        }

        /// <summary>
        /// A on <see cref="ExpandedHeight"/> change event. Updates the expanded height and switches to the correct state.
        /// </summary>
        protected virtual void OnExpandedHeightChanged(DependencyPropertyChangedEventArgs args)
        {
            // Before the template is applied this part is absent, and only the visual state is
            // updated.
            Border border = GetTemplateChild("PART_Container") as Border;
            if (border != null)
                border.Height = ExpandedHeight;

            // A height change snaps to its new state, while a selection change animates.
            UpdateState(false);
        }

        /// <summary>
        /// A static dependency property change override to route the change.
        /// </summary>
        private static void HandleIsSelectedChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            AccordionItemContainer element = dependencyObject as AccordionItemContainer;
            if (element == null)
                return;

            element.OnIsSelectedChanged(args);
        }

        /// <summary>
        /// A on <see cref="IsSelected"/> change event. Switches to the correct state 
        /// and updates the item's content visibility.
        /// </summary>
        protected virtual void OnIsSelectedChanged(DependencyPropertyChangedEventArgs args)
        {
            UpdateState(true);
        }

        // Update the content visibility.
        private void UpdateContentVisibility(FrameworkElement element, bool isSelected)
        {
            Visibility visibility = Visibility.Collapsed;

            if (isSelected)
                visibility = Visibility.Visible;

            element.Visibility = visibility;
            // Disabling the element as well as hiding it keeps its content from taking focus or
            // input.
            element.IsEnabled = isSelected;
        }


        // Switches to the correct state.
        private void UpdateState(bool isAnimated)
        {
            // These names must match the TemplateVisualState attributes and the SelectionStates
            // group in the control template, or GoToState finds no state.
            string stateName = "Unselected";

            if (IsSelected)
                stateName = "Selected";

            VisualStateManager.GoToState(this, stateName, isAnimated);

            // This part is not declared among the template parts, so templates without it skip the
            // visibility update.
            FrameworkElement contentHostChrome = GetTemplateChild("PART_ContentHostChrome") as FrameworkElement;
            if (contentHostChrome == null)
                return;

            UpdateContentVisibility(contentHostChrome, IsSelected);
        }
    }
}
