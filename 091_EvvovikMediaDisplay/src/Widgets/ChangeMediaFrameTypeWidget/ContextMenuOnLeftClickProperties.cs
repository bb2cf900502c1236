using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Shell;
using Microsoft.Expression.Interactivity.Core;
using VelnoLin.Shell.Widgets.ButtonWidget;
using Shell = System.Windows.Shell;
using Interactivity = Microsoft.Expression.Interactivity;
using System.Windows.Data;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions;
using EventTrigger = System.Windows.Interactivity.EventTrigger;
using TriggerCollection = System.Windows.Interactivity.TriggerCollection;

namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
    /// <summary>
    /// Allows Widget context menu to be triggered by Left Mouse Click
    /// </summary>
    public class ContextMenuOnLeftClickProperties
    {
         #region "Properties"

        /// <summary>
        /// Widget receives "Left Mouse Click"
        /// </summary>
        public static readonly DependencyProperty ActivateProperty =
            DependencyProperty.RegisterAttached("Activate", typeof(bool), typeof(ContextMenuOnLeftClickProperties),
                new PropertyMetadata(false, (dp, args) => ButtonChanged(dp as ButtonWidgetView, (bool)args.OldValue, (bool)args.NewValue)));

        /// <summary>
        /// Sets Activate property
        /// </summary>
        /// <param name="element">Widget</param>
        /// <param name="value">new value</param>
        public static void SetActivate(UIElement element, bool value)
        {
            element.SetValue(ActivateProperty, value);
        }
        /// <summary>
        /// Gets Activate property
        /// </summary>
        /// <param name="element">Widget</param>
        /// <returns></returns>
        public static bool GetActivate(UIElement element)
        {
            return (bool)element.GetValue(ActivateProperty);
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Updates widget properties
        /// </summary>
        /// <param name="widgetView"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void ButtonChanged(object widgetView, bool oldValue, bool newValue)
        {
            // Only a ButtonWidgetView is handled. Any other element arrives as null through the
            // "as" cast and is ignored, and so is a value that did not change. Unsubscribing
            // before subscribing keeps the visibility handler attached once per widget, even if
            // Activate toggles repeatedly.
            if (widgetView == null || oldValue == newValue) 
                return;

            ((UIElement)widgetView).IsVisibleChanged -= ButtonDataContextChanged;

            // Observe visibility changes
            ((UIElement)widgetView).IsVisibleChanged += ButtonDataContextChanged;
        }

        /// <summary>
        /// Updates required context menus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ButtonDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value. Only the change to visible refreshes menus and
            // triggers. Becoming hidden leaves everything as it is.
            if (!(bool)e.NewValue)
                return;

            // Widget becomes visible, update context menus, behaviors & triggers.
            UpdateRequiredSettings((sender as ButtonWidgetView));
        }

        /// <summary>
        /// Updates required settings
        /// </summary>
        /// <param name="widgetView"></param>
        private static void UpdateRequiredSettings(object widgetView)
        {
            if (widgetView == null)
                return;

            // The cast throws if the widget is not a Button. The only caller passes a
            // ButtonWidgetView, so that view must derive from Button.
            var widgetButton = (Button)widgetView;

            // Assign the PlacementTarget, so ChangeProperty can gain access
            widgetButton.ContextMenu.PlacementTarget = widgetButton;

            // Hook event
            widgetButton.ContextMenu.Closed += (s, e) => widgetButton.DataContext.InvokeIfTypeIs<ChangeMediaFrameTypeWidgetViewModel>(vm => vm.Model.InvokeIfTypeIs<ChangeMediaFrameTypeWidget>(i => i.ShowSelectableFrameTypes = false));

            // DataContext required AFTER the PlacementTarget property, so ContextMenu behave as expected.
            widgetButton.ContextMenu.DataContext = widgetButton.DataContext;

            // Detach button behavior
            DetachBehavior(widgetView);

            // Everything is removed before it is added, so repeated show/hide cycles leave one
            // behavior and one trigger of each kind instead of piling them up. The trigger clear
            // removes every trigger on the button and its menu, not only the ones added here.
            DetachEventTrigger(widgetView);

            AttachBehavior(widgetView);

            AttachEventTrigger(widgetView);
        }

        /// <summary>
        /// Adds behavior to Widget
        /// </summary>
        /// <param name="button">Widget</param>
        private static void AttachBehavior(object button)
        {
            ExecuteBehaviorAction(button, b => b.Add(CreateBehavior()));
        }

        /// <summary>
        /// Detaches behavior from Widget
        /// </summary>
        /// <param name="button">Widget</param>
        private static void DetachBehavior(object button)
        {
            // Only the first DisableRightButtonOfContextMenuBehavior is removed. Because each
            // attach is preceded by this detach, at most one is present.
            ExecuteBehaviorAction(button, b => b.Remove(b.FirstOrDefault(i => i.GetType() == typeof(DisableRightButtonOfContextMenuBehavior))));
        }

        /// <summary>
        /// Executes behavior action
        /// </summary>
        /// <param name="button">Widget</param>
        /// <param name="behaviorAction">Behavior operation to perform</param>
        private static void ExecuteBehaviorAction(object button, Action<BehaviorCollection> behaviorAction)
        {
            BehaviorCollection behaviors = Interaction.GetBehaviors((DependencyObject)button);
            // Interaction.GetBehaviors may yield null. The action is then skipped and nothing is
            // attached or removed.
            if (behaviors != null)
                behaviorAction(behaviors);
        }

        /// <summary>
        /// Creates behavior
        /// </summary>
        /// <returns>DisableRightButtonOfContextMenuBehavior</returns>
        private static Behavior CreateBehavior()
        {
            return new DisableRightButtonOfContextMenuBehavior();
        }

        /// <summary>
        /// Attaches required EventTrigger to widget
        /// </summary>
        /// <param name="button">Widget</param>
        private static void AttachEventTrigger(object button)
        {
            ExecuteTriggerAction((Button)button, t => t.Add(CreateButtonEventTrigger(button)));
            // The menu trigger reads the menu's DataContext while it is being created. That
            // DataContext has to be assigned before this call, otherwise the Model binding has no
            // source.
            ExecuteTriggerAction(((Button)button).ContextMenu, t => t.Add(CreateContextMenuEventTrigger(((Button)button).ContextMenu)));
        }

        /// <summary>
        /// Detached Triggers and System Command event of Widget
        /// </summary>
        /// <param name="button">Widget</param>
        private static void DetachEventTrigger(object button)
        {
            ExecuteTriggerAction(button, t => t.Clear());
            ExecuteTriggerAction(((Button)button).ContextMenu, t => t.Clear());
        }

        /// <summary>
        /// Executes trigger action
        /// </summary>
        /// <param name="button">Widget</param>
        /// <param name="behaviorAction">Trigger operation to perform</param>
        private static void ExecuteTriggerAction(object button, Action<TriggerCollection> behaviorAction)
        {
            TriggerCollection triggers = Interaction.GetTriggers((DependencyObject)button);
            // The same null rule applies to triggers. If the collection is missing, no trigger is
            // cleared or added.
            if (triggers != null)
                behaviorAction(triggers);
        }

        /// <summary>
        /// Creates EventTrigger for ContextMenu
        /// </summary>
        /// <param name="contextMenu">ContextMenu</param>
        /// <returns>EventTrigger</returns>
        private static EventTrigger CreateContextMenuEventTrigger(object contextMenu)
        {
            // The event name resolves to "Closed", which is the routed event raised when the menu
            // closes.
            var eventTrigger = new EventTrigger { EventName = ContextMenu.ClosedEvent.Name };
            eventTrigger.Actions.Add(CreateIsChangingViewMenuOpenPropertyChangePropertyAction(contextMenu));
            return eventTrigger;
        }

        /// <summary>
        /// Creates EventTrigger using PropertyChangedAction
        /// </summary>
        /// <param name="button">Widget</param>
        /// <returns>EventTrigger</returns>
        private static EventTrigger CreateButtonEventTrigger(object button)
        {
            // The event name resolves to "Click", so a plain left click on the button fires the
            // action.
            var eventTrigger = new EventTrigger { EventName = ButtonBase.ClickEvent.Name };
            eventTrigger.Actions.Add(CreateIsOpenPropertyChangePropertyAction(button));

            return eventTrigger;
        }

        /// <summary>
        /// Creates a PropertyChangedAction action
        /// </summary>
        /// <param name="button">Widget</param>
        /// <returns>ChangePropertyAction</returns>
        private static ChangePropertyAction CreateIsOpenPropertyChangePropertyAction(object button)
        {
            var changePropertyAction = new ChangePropertyAction();
            changePropertyAction.PropertyName = "IsOpen";
            changePropertyAction.Value = true;
            // The target is bound through the path "ContextMenu" on the button, not the menu
            // instance itself. If the button's ContextMenu is replaced, the action follows the new
            // menu and sets its IsOpen to true.
            BindingOperations.SetBinding(changePropertyAction, TargetedTriggerAction.TargetObjectProperty,
                new Binding("ContextMenu") { Source = button });
            return changePropertyAction;
        }

        /// <summary>
        /// Creates changepropertyaction for ShowSelectableFrameTypes
        /// </summary>
        /// <param name="contextMenu"></param>
        /// <returns></returns>
        private static ChangePropertyAction CreateIsChangingViewMenuOpenPropertyChangePropertyAction(object contextMenu)
        {
            var changePropertyAction = new ChangePropertyAction();
            // Setting ShowSelectableFrameTypes to false on close hides the frame-type list again.
            // The Closed handler on the menu does the same for a ChangeMediaFrameTypeWidget model.
            changePropertyAction.PropertyName = "ShowSelectableFrameTypes";
            changePropertyAction.Value = false;
            // The binding source is the DataContext value captured at this moment, not a binding
            // to DataContext. A later DataContext change is picked up only on the next visibility
            // refresh, when this action is rebuilt. The target is that object's Model property.
            BindingOperations.SetBinding(changePropertyAction, TargetedTriggerAction.TargetObjectProperty, new Binding("Model") { Source = ((FrameworkElement)contextMenu).DataContext });
            return changePropertyAction;
        }

        #endregion
    }
}
