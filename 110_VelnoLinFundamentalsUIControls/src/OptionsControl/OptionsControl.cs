using System;

using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;
using VelnoLin.Fundamentals.UI.Controls.AutomationPeer;

namespace VelnoLin.Fundamentals.UI.Controls.OptionsControl
{
    /// <summary>
    ///     The OptionsControl holds a list of possible answers to a question. Only one answer can be selected.
    ///     It can have a timeout, after which an action is triggered.
    /// </summary>
    /// <example lang="xml" xml:space="preserve"><![CDATA[
    /// <optionsControl:OptionsControl Caption="Would you like us to call an ambulance?" >
    ///     <optionsControl:OptionsControl.ItemsSource>
    ///          <x:Array>
    ///               <optionsControl:Question>Yes</optionsControl:Question>
    ///               <optionsControl:Question>No</optionsControl:Question>
    ///               <optionsControl:Question>I do not know</optionsControl:Question>
    ///          </x:Array>
    ///     </optionsControl:OptionsControl.ItemsSource>
    /// </optionsControl:OptionsControl>]]>
    /// </example>
    public class OptionsControl : ItemsControl
    {
        /// <summary>
        ///     DependencyProperty for the ControlCaption.
        ///     Indicates the symptom description or the topic of the question.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption",
            typeof(string),
            typeof(OptionsControl));

        /// <summary>
        ///     DependencyProperty for the TimedCheckboxText.
        ///     Indicates the text displayed with the check box if the caption is enabled.
        /// </summary>
        public static readonly DependencyProperty TimedCheckBoxLabelProperty = DependencyProperty.Register(
            "TimedCheckBoxLabel",
            typeof(string),
            typeof(OptionsControl));

        /// <summary>
        ///     DependencyProperty for the ItemSelectedAction.
        ///     This action gets performed when an item is selected or the timeout occurs.
        /// </summary>
        public static readonly DependencyProperty ItemSelectedActionProperty = DependencyProperty.Register(
            "ItemSelectedAction",
            typeof(Action),
            typeof(OptionsControl));

        /// <summary>
        ///     DependencyProperty for the Question.
        /// </summary>
        public static readonly DependencyProperty QuestionProperty = DependencyProperty.Register(
            "Question",
            typeof(string),
            typeof(OptionsControl));

        /// <summary>
        ///     DependencyProperty for the HasTimer.
        /// </summary>
        public static readonly DependencyProperty HasTimerProperty = DependencyProperty.Register(
            "HasTimer",
            typeof(bool),
            typeof(OptionsControl),
            new UIPropertyMetadata(false, HandleHasTimerChanged));

        /// <summary>
        ///     DependencyProperty for the IsTimerEnabled.
        /// </summary>
        public static readonly DependencyProperty IsTimerEnabledProperty =
            DependencyProperty.Register("IsTimerEnabled",
                typeof(bool),
                typeof(OptionsControl),
                new UIPropertyMetadata(false, HandleIsTimerEnabledChanged));

        /// <summary>
        ///     DependencyProperty for the TimeoutSeconds.
        /// </summary>
        public static readonly DependencyProperty TimeOutProperty =
            DependencyProperty.Register("TimeOut",
                typeof(int),
                typeof(OptionsControl),
                new UIPropertyMetadata(5, HandleTimeoutChanged));

        /// <summary>
        ///     DependencyProperty for the LeftOverTime.
        /// </summary>
        public static readonly DependencyProperty LeftOverTimeProperty =
            DependencyProperty.Register("LeftOverTime",
                typeof(int),
                typeof(OptionsControl),
                new UIPropertyMetadata(0));

        /// <summary>
        ///     DependencyProperty for the CheckboxVisibility.
        /// </summary>
        /// <value>
        ///     The visibility of the check box.
        /// </value>
        public static readonly DependencyProperty CheckboxVisibilityProperty =
            DependencyProperty.Register("CheckboxVisibility",
                typeof(Visibility),
                typeof(OptionsControl));

        /// <summary>
        ///     Dependency Property for Selected Control item
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem",
            typeof(object),
            typeof(OptionsControl));

        /// <summary>
        /// DependencyProperty for the icon of the options control.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon",
          typeof(OptionsIcon),
          typeof(OptionsControl));

        /// <summary>
        /// DependencyProperty for the hint text of the options control.
        /// </summary>
        public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register("HintText",
          typeof(string),
          typeof(OptionsControl));

        /// <summary>
        /// DependencyProperty for custom (expander) header of the optionsControl.
        /// </summary>
        public static readonly DependencyProperty ExpanderHeaderProperty =
            DependencyProperty.Register("ExpanderHeader", 
                typeof(string), 
                typeof(OptionsControl),
                new PropertyMetadata(String.Empty));

        /// <summary>
        /// The value type is ItemCollection, which has no public constructor, so a value would
        /// normally come from another ItemsControl's Items.
        /// </summary>
        public static readonly DependencyProperty CheckBoxListProperty = DependencyProperty.Register(
          "CheckBoxList",
          typeof(ItemCollection),
          typeof(OptionsControl));

        /// <summary>
        /// DependencyPropertyKey for HasSmallButtons.
        /// </summary>
        public static readonly DependencyPropertyKey HasSmallButtonsPropertyKey =
            DependencyProperty.RegisterReadOnly("HasSmallButtons", typeof(bool), typeof(OptionsControl),
                                                new PropertyMetadata(false));

        /// <summary>
        /// DependencyProperty for HasSmallButtons.
        /// </summary>
        public static readonly DependencyProperty HasSmallButtonsProperty =
            HasSmallButtonsPropertyKey.DependencyProperty;

        // Timer indicating the time the user has to make a decision
        private DispatcherTimer _timer;

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has small buttons or not.
        /// </summary>
        /// <value>
        ///     <c>true</c>if this instance has small buttons; otherwise, <c>false</c> .
        /// </value>
        public bool HasSmallButtons
        {
            get { return (bool)GetValue(HasSmallButtonsProperty); }
            protected set { SetValue(HasSmallButtonsPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the custom header (additional header of the OptionsControl).
        /// </summary>
        /// <value>The custom header.</value>
        public string ExpanderHeader
        {
            get { return (string)GetValue(ExpanderHeaderProperty); }
            set { SetValue(ExpanderHeaderProperty, value); }
        }

        /// <summary>Gets or sets the hint text.</summary>
        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        /// <summary>Gets or sets the icon.</summary>
        public OptionsIcon Icon
        {
            get { return (OptionsIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>Gets or sets the control selected item.</summary>
        /// <value>The selected item.</value>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>Gets or sets the remaining time.</summary>
        /// <value>Remaining time in seconds.</value>
        public int LeftOverTime
        {
            get { return (int)GetValue(LeftOverTimeProperty); }
            set { SetValue(LeftOverTimeProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the timeout.        
        /// </summary>
        /// <value>Time Out in seconds.</value>
        public int TimeOut
        {
            get { return (int)GetValue(TimeOutProperty); }
            set { SetValue(TimeOutProperty, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the timer is enabled or not.     
        /// </summary>
        /// <value>True if the timer is enabled.</value>        
        public bool IsTimerEnabled
        {
            get { return (bool)GetValue(IsTimerEnabledProperty); }
            set { SetValue(IsTimerEnabledProperty, value); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the OptionsControl has a timer.
        /// </summary>
        /// <value>True if the control has a timer.</value>        
        public bool HasTimer
        {
            get { return (bool)GetValue(HasTimerProperty); }
            set { SetValue(HasTimerProperty, value); }
        }

        /// <summary>
        ///      Gets or sets the caption. Indicates the symptom description or the topic of the question. 
        /// </summary>
        /// <value>The Caption of the control.</value>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        ///     Gets or sets an action to perform after an item got selected.
        /// </summary>
        /// <value>The action.</value>
        public Action ItemSelectedAction
        {
            get { return (Action)GetValue(ItemSelectedActionProperty); }
            set { SetValue(ItemSelectedActionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the main question of the control.
        /// </summary>
        /// <value>The question.</value>
        public string Question
        {
            get { return (string)GetValue(QuestionProperty); }
            set { SetValue(QuestionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the timed check box label.
        /// </summary>
        /// <value>The timed check box label.</value>
        public string TimedCheckBoxLabel
        {
            get { return (string)GetValue(TimedCheckBoxLabelProperty); }
            set { SetValue(TimedCheckBoxLabelProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the visibility of the check box.
        /// </summary>
        /// <value>
        ///     The visibility of the check box.
        /// </value>
        public Visibility CheckboxVisibility
        {
            get { return (Visibility)GetValue(CheckboxVisibilityProperty); }
            set { SetValue(CheckboxVisibilityProperty, value); }
        }

        /// <summary>
        ///     Returns an instance of <see cref="OptionsControlItem"/>
        /// </summary>
        /// <returns>A new instance of <see cref="OptionsControlItem"/></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is an OptionsControlItem, so clicks go through
            // OnItemClicked and not through the button's Click event.
            return new OptionsControlItem();
        }
        
        /// <summary>
        /// Any click ends the countdown first, so the timeout action cannot fire after an answer
        /// has been chosen.
        /// </summary>
        internal void OnItemClicked(OptionsControlItem optionsControlItem)
        {
            if (_timer != null)
            {
                _timer.Stop();
                // The handler is attached through WeakEventManager, so it has to be detached the
                // same way. A plain -= would not remove it.
                WeakEventManager<DispatcherTimer, EventArgs>.RemoveHandler(_timer, "Tick", new EventHandler<EventArgs>(HandleTimerTick));
                _timer = null;
            }
            // The container is mapped back to its data item, so SelectedItem holds the source
            // object, for example the string "Yes", and not the OptionsControlItem button.
            SelectedItem = ItemContainerGenerator.ItemFromContainer(optionsControlItem);
            if (ItemSelectedAction != null)
            {
                // The action is skipped if the container no longer maps to an item, for instance
                // after the items were replaced, and ItemFromContainer gives back no data item.
                if (SelectedItem != null)
                {
                    ItemSelectedAction.Invoke();
                }
            }
        }

        /// <summary>
        /// Creates an AutomationPeer for this element.
        /// </summary>
        /// <returns>The AutomationPeer for this element.</returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new OptionsControlAutomationPeer(this);
        }

        /// <summary>
        /// The button size is recomputed on every change to the items collection, so adding or
        /// removing answers later still updates HasSmallButtons.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Small buttons are used only when there are three or more answers. With two answers
            // or fewer, the default size is kept.
            HasSmallButtons = (ItemContainerGenerator.Items != null && ItemContainerGenerator.Items.Count > 2);
        }

        private static void HandleTimeoutChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            var optionsControl = depObject as OptionsControl;
            if (optionsControl == null)
            {
                return;
            }
            optionsControl.OnTimerPropertyChanged();
        }

        private static void HandleIsTimerEnabledChanged(DependencyObject depObject,
                                                        DependencyPropertyChangedEventArgs args)
        {
            var optionsControl = depObject as OptionsControl;
            if (optionsControl == null)
            {
                return;
            }
            optionsControl.OnTimerPropertyChanged();
        }

        private static void HandleHasTimerChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            var optionsControl = depObject as OptionsControl;
            if (optionsControl == null)
            {
                return;
            }
            optionsControl.OnTimerPropertyChanged();
        }

        /// <summary>
        /// Rebuilds the countdown from scratch on any change to TimeOut, HasTimer or IsTimerEnabled.
        /// A new timer only starts when HasTimer and IsTimerEnabled are both true
        /// and TimeOut is at least 1; otherwise the old timer stays stopped and none replaces it.
        /// </summary>
        private void OnTimerPropertyChanged()
        {
            if (_timer != null)
            {
                _timer.Stop();
                WeakEventManager<DispatcherTimer, EventArgs>.RemoveHandler(_timer, "Tick", new EventHandler<EventArgs>(HandleTimerTick));
                _timer = null;
            }
            // The reset happens before the HasTimer and TimeOut checks, so LeftOverTime mirrors
            // TimeOut even when no countdown runs. LeftOverTime has no change callback, so this
            // assignment does not re-enter OnTimerPropertyChanged.
            LeftOverTime = TimeOut;
            if (!HasTimer)
            {
                return;
            }
            // A TimeOut of zero or less turns the countdown off even when HasTimer and
            // IsTimerEnabled are true.
            if (TimeOut < 1)
            {
                return;
            }

            if (IsTimerEnabled)
            {
                _timer = new DispatcherTimer();
                // One-second ticks make LeftOverTime a count of whole seconds.
                _timer.Interval = TimeSpan.FromSeconds(1);
                // The weak handler stops the DispatcherTimer from keeping this control alive while
                // the timer runs.
                WeakEventManager<DispatcherTimer, EventArgs>.AddHandler(_timer, "Tick", new EventHandler<EventArgs>(HandleTimerTick));
                _timer.Start();
            }
        }

        private void HandleTimerTick(object sender, EventArgs args)
        {
            // Each tick changes LeftOverTime only; the timer keeps running until the countdown
            // ends or another timer property changes.
            LeftOverTime--;
            // The check is against -1 rather than 0, so the value shown counts down through 0 and
            // the action would fire one tick after reaching 0. With TimeOut 5 that gives six
            // ticks: 4, 3, 2, 1, 0, -1.
            if (LeftOverTime <= -1)
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    WeakEventManager<DispatcherTimer, EventArgs>.RemoveHandler(_timer, "Tick", new EventHandler<EventArgs>(HandleTimerTick));
                    _timer = null;
                }
                // On timeout SelectedItem is left as it was, so the action runs without an answer
                // having been picked. Code in ItemSelectedAction can tell a timeout from a click
                // only by looking at SelectedItem.
                if (ItemSelectedAction != null)
                {
                    ItemSelectedAction.Invoke();
                }
            }
        }
    }
}
