 using Evvovik.Exposure.Common.Viewsets.Interfaces;
 using System;
 using System.CodeDom.Compiler;
 using System.ComponentModel;
 using System.Diagnostics;
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Input;
 using System.Windows.Markup;

 #nullable disable
 namespace Evvovik.Exposure.Common.Viewsets
 {
   public class ViewsetView : UserControl, IComponentConnector, IStyleConnector
   {
     internal Grid _viewsetViewGrid;
     private bool _contentLoaded;

     public IRenderingViewModel ViewModel
     {
       get => this.DataContext as IRenderingViewModel;
       set => this.DataContext = value;
     }

     public ViewsetView()
     {
       this.InitializeComponent();
     }

     private void HandleItemMouseMove(object sender, MouseEventArgs e)
     {
       IRenderingViewModel viewModel = this.ViewModel;
       if (viewModel == null)
         return;
       viewModel.Move((ListBoxItem) sender, (IRenderingItemViewModel) ((FrameworkElement) sender).DataContext, e);
     }

     private void HandleItemMouseUp(object sender, MouseButtonEventArgs e)
     {
       IRenderingViewModel viewModel = this.ViewModel;
       if (viewModel == null)
         return;
       viewModel.StopMove((ListBoxItem) sender, (IRenderingItemViewModel) ((FrameworkElement) sender).DataContext, e);
     }

     private void HandleItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
     {
       e.Handled = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
       IRenderingViewModel viewModel = this.ViewModel;
       if (viewModel == null)
         return;
       viewModel.StartMove((ListBoxItem) sender, (IRenderingItemViewModel) ((FrameworkElement) sender).DataContext, e);
     }

     [DebuggerNonUserCode]
     [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
     public void InitializeComponent()
     {
       if (this._contentLoaded)
         return;
       this._contentLoaded = true;
       Application.LoadComponent((object) this, new Uri("/Evvovik.Exposure.Common;component/viewsets/viewsetview.xaml", UriKind.Relative));
     }

     [DebuggerNonUserCode]
     [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
     [EditorBrowsable(EditorBrowsableState.Never)]
     void IComponentConnector.Connect(int connectionId, object target)
     {
       if (connectionId == 1)
       {
         this._viewsetViewGrid = (Grid) target;
         return;
       }
       this._contentLoaded = true;
     }

     [EditorBrowsable(EditorBrowsableState.Never)]
     [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
     [DebuggerNonUserCode]
     void IStyleConnector.Connect(int connectionId, object target)
     {
       if (connectionId != 2)
         return;
       EventSetter eventSetter = new EventSetter();
       eventSetter.Event = UIElement.MouseMoveEvent;
       eventSetter.Handler = (Delegate) new MouseEventHandler(this.HandleItemMouseMove);
       ((Style) target).Setters.Add((SetterBase) eventSetter);
       eventSetter = new EventSetter();
       eventSetter.Event = UIElement.MouseUpEvent;
       eventSetter.Handler = (Delegate) new MouseButtonEventHandler(this.HandleItemMouseUp);
       ((Style) target).Setters.Add((SetterBase) eventSetter);
       eventSetter = new EventSetter();
       eventSetter.Event = UIElement.PreviewMouseDownEvent;
       eventSetter.Handler = (Delegate) new MouseButtonEventHandler(this.HandleItemPreviewMouseDown);
       ((Style) target).Setters.Add((SetterBase) eventSetter);
     }
   }
 }
