/*
 * Shows a media session summary and lets the user rename it in a text box, with the view model
 * holding the state. Two dependency properties pass the session manager and icon registrar into
 * that view model whenever they change, and Display hands it each summary. Keyboard and lost-focus
 * handlers either commit the rename or revert it. When the view model reports a rename, focus
 * leaves the text box and the control re-raises the rename to its own listeners.
 */
#region Using Directives

using VelnoLin.Presentation;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Tools;

#endregion

namespace Evvovik.Presentation.MediaManagement
{
   public partial class SessionSummaryDisplay : SummaryDisplay<MediaSessionSummary>
   { 
      public static readonly DependencyProperty MediaSessionManagerProperty = DependencyPropertyUtil.Register<IMediaSessionManager, SessionSummaryDisplay>(display => display.MediaSessionManager, MediaSessionManagerpropertyChangedCallback);
      public static readonly DependencyProperty MediaSessionIconRegistrarProperty = DependencyPropertyUtil.Register<IMediaSessionIconRegistrar, SessionSummaryDisplay>(display => display.MediaSessionIconRegistrar, MediaSessionIconRegistrarpropertyChangedCallback);
      private readonly SessionSummaryDisplayViewModel _viewModel;

		public event EventHandler<RenameSessionEventArgs> OnRenameSession;

      public SessionSummaryDisplay()
      {
         InitializeComponent();
         // The view model is the DataContext; its rename and focus events reach this view.
         _viewModel = new SessionSummaryDisplayViewModel();
         _viewModel.RenameSessionEvent += OnRenameSessionEvent;
         _viewModel.ReleaseRenameFocusEvent += OnReleaseRenameFocusEvent;
         DataContext = _viewModel;
      }

      #region [P] IMediaSessionManager MediaSessionManager
      public IMediaSessionManager MediaSessionManager
      {
         get { return (IMediaSessionManager)GetValue(MediaSessionManagerProperty); }
         set { SetValue(MediaSessionManagerProperty, value); }
      }
      #endregion

      #region [P] IMediaSessionIconRegistrar MediaSessionIconRegistrar

      public IMediaSessionIconRegistrar MediaSessionIconRegistrar
      {
         get { return (IMediaSessionIconRegistrar)GetValue(MediaSessionIconRegistrarProperty); }
         set { SetValue(MediaSessionIconRegistrarProperty, value); }
      }

      #endregion

      private static void MediaSessionManagerpropertyChangedCallback(object sessionSummaryDisplay, object mediaSessionManager, object newMediaSessionManager)
      {
         // A null manager is ignored, so the view model keeps the manager it had before.
         if (newMediaSessionManager != null)
            ((SessionSummaryDisplay)sessionSummaryDisplay)._viewModel.MediaSessionManager = (IMediaSessionManager)newMediaSessionManager;
      }

      /// <summary>
      /// Unlike the manager callback, a null registrar is passed through and clears the view
      /// model's registrar.
      /// </summary>
      private static void MediaSessionIconRegistrarpropertyChangedCallback(object sessionSummaryDisplay, object oldValue, object newValue)
      {
         if (sessionSummaryDisplay == null)
            return;
         ((SessionSummaryDisplay)sessionSummaryDisplay)._viewModel.MediaSessionIconRegistrar = (IMediaSessionIconRegistrar)newValue;
      }

      private void OnRenameSessionEvent(object sender, RenameSessionEventArgs renameSessionEventArgs)
      {
         // Focus leaves the rename box before listeners are told about the rename.
         txtRename.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous)); //Works like a charm : ) because loses focus when hidden
         OnRenameSession?.Invoke(sender, renameSessionEventArgs);
      }

      private void OnLostFocus(object sender, RoutedEventArgs e)
      {
         // Leaving the box commits the edit when the rename command allows it, and otherwise
         // discards the edit by reverting.
         if (_viewModel.RenameSessionCommand.CanExecute(null))
            _viewModel.RenameSessionCommand.Execute(null);
         else
            _viewModel.RevertChanges();
      }

      private void HandleKeyDown(object sender, KeyEventArgs e)
      {
         var textbox = sender as TextBox;
         if (textbox == null)
            return;

         // Escape discards the edit before moving focus back, and marking it handled stops the key
         // from reaching other handlers.
         if (e.Key == Key.Escape)
         {
            _viewModel.RevertChanges();
            textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            e.Handled = true;
         }
         else if (e.Key == Key.Return)
         {
            e.Handled = true;

            // The loop climbs the logical parents until it finds a focusable element, one that is
            // not an IInputElement, or null.
            FrameworkElement parent = (FrameworkElement)textbox.Parent;
            while (parent != null && parent is IInputElement && parent.Focusable == false)
            {
               parent = (FrameworkElement)parent.Parent;
            }

            // That element gets logical focus within the text box's focus scope. If the walk ended
            // at null, no element is set as focused.
            DependencyObject scope = FocusManager.GetFocusScope(textbox);
            FocusManager.SetFocusedElement(scope, parent as IInputElement);
            
         }
      }

       /// <summary>
       /// Assigning the summary to the view model is all that updating the shown session takes.
       /// </summary>
       protected override void Display(MediaSessionSummary info)
      {
			_viewModel.MediaSessionSummary = info;
		}

		/// <summary>
		/// Focus leaves the rename box here without any rename being raised to listeners.
		/// </summary>
		private void OnReleaseRenameFocusEvent()
		{
         txtRename.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
      }
    }
}
