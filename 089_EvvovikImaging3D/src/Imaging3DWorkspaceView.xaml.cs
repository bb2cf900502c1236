/*
 * Hosts the 3D imaging workspace as a WPF content control that forwards its work to a view model,
 * and provides a multi-value converter that chooses a border brush for media frames. The
 * constructor makes the view model the DataContext, takes keyboard focus on any mouse press, and
 * listens for changes to the view model's Model. Whenever the model or the DataContext changes,
 * the view attaches itself to the current model through a mixin. Checking and adding media summary
 * containers is delegated to the view model.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Evvovik.Imaging3D
{
  /// <summary>
  /// Interaction logic for Imaging3DWorkspaceView.xaml
  /// </summary>
  public partial class Imaging3DWorkspaceView : ContentControl, IRegistrationAware, IView<Imaging3DWorkspaceViewModel>, IViewSupportsDiagnosis, IDataTarget<IMediaSummaryContainer>
  {
    private readonly NotifyPropertyChangedListener _viewModelChangedListener;
    private readonly Imaging3DWorkspaceViewModel _viewModel;

    #region Construction and Destruction

    public Imaging3DWorkspaceView(Imaging3DWorkspaceViewModel viewModel)
    {
      InitializeComponent();

      // The view model is fixed for the view's lifetime, because the interface setter below
      // refuses replacement.
      DataContext = _viewModel = viewModel;

      PreviewMouseDown += OnPreviewMouseDown;

      _viewModelChangedListener = new NotifyPropertyChangedListener();
      // The listener invokes OnModelChanged when the view model's Model property changes.
      _viewModelChangedListener.Attach(ViewModel, (Imaging3DWorkspaceViewModel vm) => vm.Model, OnModelChanged);
    }

    #endregion

    public Imaging3DWorkspaceViewModel ViewModel
    {
      get
      {
        return _viewModel;
      }
    }

    Imaging3DWorkspaceViewModel IView<Imaging3DWorkspaceViewModel>.ViewModel
    {
      get
      {
        return ViewModel;
      }

      set
      {
        // A different view model cannot be injected after construction.
        throw new NotSupportedException();
      }
    }

    #region Implementation of IRegistrationAware

    public void OnRegistered()
    {
      // Queued at Loaded priority on the calling thread's dispatcher, so focus is requested after
      // pending loading work rather than during registration itself.
      Dispatcher.CurrentDispatcher.BeginInvoke(new Action(SetKeyboardFocus), DispatcherPriority.Loaded);
    }

    public void OnUnregistered(bool saveConfiguration)
    {
    }

    #endregion

    public void SetKeyboardFocus()
    {
      Focus();
    }

    #region Completion of Initialization

    private void OnModelChanged()
    {
      // Nothing is attached until both the view model and its model exist.
      if (ViewModel == null || ViewModel.Model == null)
      {
        return;
      }
      // Stores an AssociatedView for this control on the model's mixin, so each newly set model
      // can reach its view.
      ViewModel.Model.Mixin().Set(new AssociatedView(this));
    }

    #endregion

    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs args)
    {
      Focus();
    }

    private void Imaging3DWorkspaceView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      OnModelChanged();
    }

    public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
    {
      return ViewModel.CanAdd(items);
    }

    public void Add(IEnumerable<IMediaSummaryContainer> items)
    {
      ViewModel.Add(items);
    }
  }

  public class SelectedMediaFrameToBrushConverter : IMultiValueConverter
  {
    private Brush _borderBrush;
    private Brush _normalStateBorderBrush;

    public Brush BorderBrush
    {
      get
      {
        return _borderBrush;
      }

      set
      {
        _borderBrush = value;
      }
    }

    public Brush NormalStateBorderBrush
    {
      get
      {
        return _normalStateBorderBrush;
      }

      set
      {
        _normalStateBorderBrush = value;
      }
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Expects at least two values: the frame being drawn and the selected frame. If either is
      // not a frame view model, UnsetValue makes the binding fall back to its default.
      if (values == DependencyProperty.UnsetValue || !(values[0] is IMediaFrameViewModel frame) || !(values[1] is IMediaFrameViewModel selectedFrame))
      {
        return DependencyProperty.UnsetValue;
      }
      // This is a reference comparison. With frames A and B and A selected, A gets BorderBrush and
      // B gets NormalStateBorderBrush.
      if (frame == selectedFrame)
      {
        return BorderBrush;
      }
      return NormalStateBorderBrush;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
      // The converter only works one way, from frames to brush.
      throw new NotSupportedException();
    }
  }
}
