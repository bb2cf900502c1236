/*
 * Extends ListBox into a list editor whose template supplies Save, Remove and Add buttons and a
 * header presenter, each button tied to its own ICommand and parameter. Clicks bubbling inside the
 * control reach one class-level Click handler, which matches the click's original source against
 * the three buttons and runs that button's command when CanExecute allows. When a command or
 * parameter property changes, or a subscribed command raises CanExecuteChanged, button IsEnabled
 * values are recomputed from CanExecute, and a missing command means disabled. The button fields
 * stay null until OnApplyTemplate, so enabled states set earlier are only caught up when it calls
 * UpdateButtonStates. OnItemEnter and OnItemLeave keep HoveredItem in step with the data context
 * of the DataListEditorItem being hovered.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// The code looks these parts up with an "as Button" cast, so a template part of any other
    /// ButtonBase type is treated as absent.
    /// </summary>
    [TemplatePart(Name = "PART_AddButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Header", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_SaveButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_RemoveButton", Type = typeof(ButtonBase))]
    public class DataListEditor : ListBox
    {
        /// <summary>
        /// Every command property shares HandleCommandChanged, which moves the CanExecuteChanged
        /// subscription from the old command to the new one and then refreshes the matching button.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register(nameof(AddCommand), typeof(ICommand), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandChanged));

        /// <summary>
        /// Every parameter property shares HandleCommandParameterChanged, because a new parameter
        /// can change what CanExecute returns.
        /// </summary>
        public static readonly DependencyProperty AddCommandParameterProperty =
            DependencyProperty.Register(nameof(AddCommandParameter), typeof(object), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandParameterChanged));


        public static readonly DependencyProperty RemoveCommandProperty =
            DependencyProperty.Register(nameof(RemoveCommand), typeof(ICommand), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandChanged));

        public static readonly DependencyProperty RemoveCommandParameterProperty =
            DependencyProperty.Register(nameof(RemoveCommandParameter), typeof(object), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandParameterChanged));


        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register(nameof(SaveCommand), typeof(ICommand), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandChanged));

        public static readonly DependencyProperty SaveCommandParameterProperty =
            DependencyProperty.Register(nameof(SaveCommandParameter), typeof(object), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandParameterChanged));


        /// <summary>
        /// Header and HeaderTemplate have no change callback, so setting them never touches button
        /// or command state.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(DataListEditor), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(nameof(HeaderTemplate), typeof(DataTemplate), typeof(DataListEditor), new PropertyMetadata(null));


        /// <summary>
        /// Although no button belongs to it, this command's CanExecuteChanged is subscribed like
        /// the others, so when it fires, the Save, Remove and Add buttons are all re-evaluated.
        /// </summary>
        public static readonly DependencyProperty HoverItemCommandProperty =
            DependencyProperty.Register(nameof(HoverItemCommand), typeof(ICommand), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandChanged));

        public static readonly DependencyProperty HoverItemCommandParameterProperty =
            DependencyProperty.Register(nameof(HoverItemCommandParameter), typeof(object), typeof(DataListEditor), new PropertyMetadata(null, HandleCommandParameterChanged));

        /// <summary>
        /// Holds the DataContext of the item under the pointer, not the container, and is null when
        /// nothing tracked is hovered.
        /// </summary>
        public static readonly DependencyProperty HoveredItemProperty =
            DependencyProperty.Register(nameof(HoveredItem), typeof(object), typeof(DataListEditor), new PropertyMetadata(null));


        /// <summary>
        /// The default content is a plain string; with no callback, changing any of the three
        /// content properties only updates the property value.
        /// </summary>
        public static readonly DependencyProperty SaveButtonContentProperty =
            DependencyProperty.Register(nameof(SaveButtonContent), typeof(object), typeof(DataListEditor), new PropertyMetadata("Save"));

        public static readonly DependencyProperty DeleteButtonContentProperty =
            DependencyProperty.Register(nameof(DeleteButtonContent), typeof(object), typeof(DataListEditor), new PropertyMetadata("Delete"));

        public static readonly DependencyProperty AddButtonContentProperty =
            DependencyProperty.Register(nameof(AddButtonContent), typeof(object), typeof(DataListEditor), new PropertyMetadata("Add"));

        static DataListEditor()
        {
            // Makes the control look up its default style keyed by DataListEditor instead of
            // inheriting the ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataListEditor), new FrameworkPropertyMetadata(typeof(DataListEditor)));
            // A class handler on ButtonBase.ClickEvent runs for every Click that bubbles through
            // any DataListEditor, including clicks from buttons inside item templates;
            // OnMouseClicked filters them.
            EventManager.RegisterClassHandler(typeof(DataListEditor), ButtonBase.ClickEvent, new RoutedEventHandler(HandleButtonClicked));
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public ICommand HoverItemCommand
        {
            get { return (ICommand)GetValue(HoverItemCommandProperty); }
            set { SetValue(HoverItemCommandProperty, value); }
        }

        public object HoverItemCommandParameter
        {
            get { return GetValue(HoverItemCommandParameterProperty); }
            set { SetValue(HoverItemCommandParameterProperty, value); }
        }

        public ICommand SaveCommand
        {
            get { return (ICommand)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        public object SaveCommandParameter
        {
            get { return GetValue(SaveCommandParameterProperty); }
            set { SetValue(SaveCommandParameterProperty, value); }
        }

        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        public object RemoveCommandParameter
        {
            get { return GetValue(RemoveCommandParameterProperty); }
            set { SetValue(RemoveCommandParameterProperty, value); }
        }

        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        public object AddCommandParameter
        {
            get { return GetValue(AddCommandParameterProperty); }
            set { SetValue(AddCommandParameterProperty, value); }
        }

        public object HoveredItem
        {
            get { return GetValue(HoveredItemProperty); }
            set { SetValue(HoveredItemProperty, value); }
        }

        public object SaveButtonContent
        {
            get { return GetValue(SaveButtonContentProperty); }
            set { SetValue(SaveButtonContentProperty, value); }
        }

        public object AddButtonContent
        {
            get { return GetValue(AddButtonContentProperty); }
            set { SetValue(AddButtonContentProperty, value); }
        }

        public object DeleteButtonContent
        {
            get { return GetValue(DeleteButtonContentProperty); }
            set { SetValue(DeleteButtonContentProperty, value); }
        }

        /// <summary>
        /// These stay null before the template is applied; OnApplyTemplate then gives each one a
        /// non-null Button, the precondition UpdateButtonStates relies on.
        /// </summary>
        private Button SaveButton { get; set; }

        private Button RemoveButton { get; set; }

        private Button AddButton { get; set; }

        private ContentPresenter HeaderPresenter { get; set; }

        /// <summary>
        /// The order matters: all three button fields must be assigned before UpdateButtonStates
        /// runs, since it dereferences them without null checks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            HeaderPresenter = GetTemplateChild("PART_Header") as ContentPresenter;

            if (HeaderPresenter is null)
            {
                // A fresh presenter outside the visual tree keeps HeaderPresenter non-null when
                // the template lacks PART_Header.
                HeaderPresenter = new ContentPresenter();
            }

            // A missing or non-Button part becomes a new Button outside the visual tree, so later
            // IsEnabled writes never hit null but have no visible effect.
            SaveButton = GetTemplateChild("PART_SaveButton") as Button;

            if (SaveButton is null)
            {
                SaveButton = new Button();
            }

            RemoveButton = GetTemplateChild("PART_RemoveButton") as Button;

            if (RemoveButton is null)
            {
                RemoveButton = new Button();
            }

            AddButton = GetTemplateChild("PART_AddButton") as Button;

            if (AddButton is null)
            {
                AddButton = new Button();
            }

            // Catches up on command and parameter values set before the template existed, because
            // the change callbacks skip the enabled update while the button fields are null.
            UpdateButtonStates();
        }

        /// <summary>
        /// Records what is hovered and then fires the hover command, passing
        /// HoverItemCommandParameter rather than the hovered data.
        /// </summary>
        internal void OnItemEnter(DataListEditorItem item)
        {
            // A null item and an item with no DataContext are treated the same: HoveredItem keeps
            // its old value and no command runs.
            object itemDataContext = item?.DataContext;

            if (itemDataContext is null)
            {
                return;
            }

            // HoveredItem is set before the command checks, so it updates even when there is no
            // hover command or it cannot execute.
            HoveredItem = itemDataContext;
            
            if (HoverItemCommand is null)
            {
                return;
            }

            // CanExecute is asked on every enter, since the hover command is only consulted here
            // and no button tracks its state.
            if(!HoverItemCommand.CanExecute(HoverItemCommandParameter))
            {
                return;
            }

            HoverItemCommand.Execute(HoverItemCommandParameter);
        }

        /// <summary>
        /// Clears HoveredItem only when the item being left is the one currently recorded.
        /// </summary>
        protected internal void OnItemLeave(DataListEditorItem item)
        {
            if (item is null)
            {
                return;
            }

            object itemDataContext = item.DataContext;

            if (itemDataContext is null)
            {
                return;
            }

            // Reference comparison on object guards against out-of-order events: after enter A,
            // enter B and leave A, HoveredItem stays B, and only leave B resets it to null.
            if (HoveredItem != itemDataContext)
            {
                return;
            }

            HoveredItem = null;
        }

        /// <summary>
        /// Each generated container is a DataListEditorItem, the type OnItemEnter and OnItemLeave
        /// expect.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride() => new DataListEditorItem();

        /// <summary>
        /// Items that are already DataListEditorItem are shown as their own containers without
        /// extra wrapping.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item) => item is DataListEditorItem;


        /// <summary>
        /// Re-evaluates only the button matching the changed parameter, using that button's current
        /// command.
        /// </summary>
        private static void HandleCommandParameterChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is DataListEditor dataListViewer))
            {
                return;
            }

            if (args.Property == SaveCommandParameterProperty)
            {
                ICommand command = dataListViewer.SaveCommand;

                object commandParameter = dataListViewer.SaveCommandParameter;

                Button dataListViewerSaveButton = dataListViewer.SaveButton;

                // A null command yields false, so the button is disabled when no command is bound;
                // CanExecute runs even if the button is not yet created.
                bool canExecute = command?.CanExecute(commandParameter) ?? false;

                // Before OnApplyTemplate the button is null and the computed value is dropped;
                // UpdateButtonStates recomputes it later.
                if (dataListViewerSaveButton is null)
                {
                    return;
                }

                dataListViewerSaveButton.IsEnabled = canExecute;

                return;
            }

            if (args.Property == RemoveCommandParameterProperty)
            {
                ICommand command = dataListViewer.RemoveCommand;

                object commandParameter = dataListViewer.RemoveCommandParameter;

                Button dataListViewerRemoveButton = dataListViewer.RemoveButton;

                bool canExecute = command?.CanExecute(commandParameter) ?? false;

                if (dataListViewerRemoveButton is null)
                {
                    return;
                }

                dataListViewerRemoveButton.IsEnabled = canExecute;

                return;
            }

            if (args.Property == AddCommandParameterProperty)
            {
                ICommand command = dataListViewer.AddCommand;

                object commandParameter = dataListViewer.AddCommandParameter;

                Button dataListViewerAddButton = dataListViewer.AddButton;

                bool canExecute = command?.CanExecute(commandParameter) ?? false;

                if (dataListViewerAddButton is null)
                {
                    return;
                }

                dataListViewerAddButton.IsEnabled = canExecute;

                return;
            }

            // The hover command has no button, so a new hover parameter needs no refresh here.
            if (args.Property == HoverItemCommandParameterProperty)
            {
                return;
            }
        }

        /// <summary>
        /// Handles all four command properties; for the three button commands it also refreshes
        /// that button from the new command and the current parameter.
        /// </summary>
        private static void HandleCommandChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is DataListEditor dataListViewer))
            {
                return;
            }

            if (args.Property == SaveCommandProperty)
            {
                ICommand oldCommand = args.OldValue as ICommand;
                ICommand newCommand = args.NewValue as ICommand;

                // Resubscribes first, so later CanExecuteChanged raises come only from the current
                // command, not the replaced one.
                dataListViewer.OnCommandChanged(oldCommand, newCommand);

                Button dataListViewerSaveButton = dataListViewer.SaveButton;
                ICommand command = dataListViewer.SaveCommand;

                object commandParameter = dataListViewer.SaveCommandParameter;

                // Reading the property again returns the new command, the same object as
                // newCommand.
                bool canExecute = command?.CanExecute(commandParameter) ?? false;

                if (dataListViewerSaveButton is null)
                {
                    return;
                }

                dataListViewerSaveButton.IsEnabled = canExecute;

                return;
            }

            if (args.Property == RemoveCommandProperty)
            {
                ICommand oldCommand = args.OldValue as ICommand;
                ICommand newCommand = args.NewValue as ICommand;

                dataListViewer.OnCommandChanged(oldCommand, newCommand);

                Button dataListViewerRemoveButton = dataListViewer.RemoveButton;
                ICommand command = dataListViewer.RemoveCommand;

                object commandParameter = dataListViewer.RemoveCommandParameter;

                bool canExecute = command?.CanExecute(commandParameter) ?? false;

                if (dataListViewerRemoveButton is null)
                {
                    return;
                }

                dataListViewerRemoveButton.IsEnabled = canExecute;

                return;
            }

            if (args.Property == AddCommandProperty)
            {
                ICommand oldCommand = args.OldValue as ICommand;
                ICommand newCommand = args.NewValue as ICommand;

                dataListViewer.OnCommandChanged(oldCommand, newCommand);

                Button dataListViewerAddButton = dataListViewer.AddButton;
                ICommand command = dataListViewer.AddCommand;

                object commandParameter = dataListViewer.AddCommandParameter;

                bool canExecute = command?.CanExecute(commandParameter) ?? false;

                if (dataListViewerAddButton is null)
                {
                    return;
                }

                dataListViewerAddButton.IsEnabled = canExecute;

                return;
            }

            // Only the subscription is moved; with no button, nothing else needs updating.
            if (args.Property == HoverItemCommandProperty)
            {
                ICommand oldCommand = args.OldValue as ICommand;
                ICommand newCommand = args.NewValue as ICommand;

                dataListViewer.OnCommandChanged(oldCommand, newCommand);

                return;
            }
        }

        /// <summary>
        /// Runs as the class handler, so sender is the DataListEditor the Click bubbled through,
        /// not the button.
        /// </summary>
        private static void HandleButtonClicked(object sender, object args)
        {
            if (!(sender is DataListEditor dataListViewer))
            {
                return;
            }

            // Click events carry RoutedEventArgs, so this cast yields the routed args
            // OnMouseClicked reads.
            dataListViewer.OnMouseClicked(args as RoutedEventArgs);
        }

        /// <summary>
        /// Maps the click's original source to one of the three buttons and runs that button's
        /// command with its own parameter.
        /// </summary>
        private void OnMouseClicked(RoutedEventArgs args)
        {
            ICommand command = null;
            object commandParameter = null;

            // Compares references, so only the exact button objects held in the fields match;
            // clicks from any other button return unhandled and keep bubbling.
            if (args.OriginalSource == SaveButton)
            {
                command = SaveCommand;

                commandParameter = SaveCommandParameter;
            }
            else if (args.OriginalSource == RemoveButton)
            {
                command = RemoveCommand;

                commandParameter = RemoveCommandParameter;
            }
            else if (args.OriginalSource == AddButton)
            {
                command = AddCommand;

                commandParameter = AddCommandParameter;
            }
            else
            {
                return;
            }

            // With no command bound the click is left unhandled, so handlers further up the tree
            // still see it.
            if (command is null)
            {
                return;
            }

            // The click is marked handled before CanExecute is checked, so it stops bubbling even
            // when the command then declines to run.
            args.Handled = true;

            if (!command.CanExecute(commandParameter))
            {
                return;
            }
            
            command.Execute(commandParameter);
        }

        /// <summary>
        /// Keeps at most one subscription per command property: the handler is removed from the
        /// replaced command and added to the new one, and null on either side is skipped.
        /// </summary>
        private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= HandleCanExecuteChanged;
            }

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += HandleCanExecuteChanged;
            }
        }

        /// <summary>
        /// One handler serves every subscribed command, so any command's change refreshes all three
        /// buttons.
        /// </summary>
        private void HandleCanExecuteChanged(object sender, EventArgs args)
        {
            // Until OnApplyTemplate has assigned the buttons, events are ignored; the template
            // step itself applies the current states.
            if (AddButton is null || RemoveButton is null || SaveButton is null)
            {
                return;
            }

            UpdateButtonStates();
        }

        /// <summary>
        /// Requires all three buttons non-null; each is enabled only when its command exists and
        /// CanExecute returns true for that command's parameter.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (AddCommand != null)
            {
                AddButton.IsEnabled = AddCommand.CanExecute(AddCommandParameter);
            }
            else
            {
                AddButton.IsEnabled = false;
            }

            if (RemoveCommand != null)
            {
                RemoveButton.IsEnabled = RemoveCommand.CanExecute(RemoveCommandParameter);
            }
            else
            {
                RemoveButton.IsEnabled = false;
            }

            if (SaveCommand != null)
            {
                SaveButton.IsEnabled = SaveCommand.CanExecute(SaveCommandParameter);
            }
            else
            {
                SaveButton.IsEnabled = false;
            }
        }
    }
}
