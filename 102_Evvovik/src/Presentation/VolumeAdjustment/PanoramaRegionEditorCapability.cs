/*
 * Wraps volume adjustment as a capability. For a non-null volume model, Execute builds a screen
 * model through the factory, wraps its panorama curve editor and tilt head models in view models,
 * places them in a screen view and registers that view with the layout manager. Each Execute and
 * each patient registration change first unregisters the view registered before it. The screen
 * model from the latest Execute is shared by CancelAsynchronousRendering and Shutdown, and both do
 * nothing before the first Execute.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment;
using Evvovik.VolumeAdjustment.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Help;

namespace Evvovik.Presentation.VolumeAdjustment
{
  /// <summary>
  /// Takes an IVolumeModel as input and declares IVolumeModel as its output type, but Execute
  /// reports nothing back itself and only hands the processing token on to the screen model
  /// factory.
  /// </summary>
  public class PanoramaRegionEditorCapability : NotifyPropertyChangedBase, IPanoramaRegionEditorCapability,
                                                ICapability<IVolumeModel,
                                                            IVolumeModel>
  {
    private readonly ILayoutManager                           _layoutManager;
    private readonly IOwsEventAggregator                      _eventAggregator;
    private readonly VolumeAdjustmentScreenModelFactory       _volumeAdjustmentScreenModelFactory;
    private readonly ISplineComputationFactory                _splineComputationFactory;
    private readonly ILoggerService                           _loggerService;
    private readonly IHelpManager                             _helpManager;
    private readonly INotifyPropertyChangedListener           _changeListener;
    private readonly IMediaFrameViewModelFactory              _mediaFrameViewModelFactory;
    /// <summary>
    /// Null until the first Execute, then replaced on each Execute. Unregistering the view does not
    /// clear it, so after a patient change Shutdown still closes the frames of the last screen.
    /// </summary>
    private          VolumeAdjustmentScreenModel              _volumeAdjustmentScreenModel;
    /// <summary>
    /// The view currently handed to the layout manager, or null before Execute and after it has
    /// been unregistered.
    /// </summary>
    private          LayoutableView                           _postAcquisitionScreenView;
    /// <summary>
    /// A fixed identifier returned by Id, the same for every instance.
    /// </summary>
    private readonly Guid                                     _id = new Guid("{FAB89FE4-6B44-4ee0-AEC6-2F2CF21C70D6}");

    public PanoramaRegionEditorCapability(ILayoutManager layoutManager, IOwsEventAggregator eventAggregator,
                                          VolumeAdjustmentScreenModelFactory volumeAdjustmentScreenModelFactory,
                                          ISplineComputationFactory splineComputationFactory, ILoggerService loggerService,
                                          IHelpManager helpManager, INotifyPropertyChangedListener changeListener,
                                          IMediaFrameViewModelFactory mediaFrameViewModelFactory)
    {
      _layoutManager                      = layoutManager;
      _eventAggregator                    = eventAggregator;
      _volumeAdjustmentScreenModelFactory = volumeAdjustmentScreenModelFactory;
      _splineComputationFactory           = splineComputationFactory;
      _loggerService                      = loggerService;
      _helpManager                        = helpManager;
      _changeListener                     = changeListener;
      _mediaFrameViewModelFactory         = mediaFrameViewModelFactory;
      // The handler is asked to run on the UI thread because it removes a view from the layout
      // manager.
      _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(EventAggregatorOnEvent, OwsThreadOption.UIThread);
    }

    public Guid Id
    {
      get { return _id; }
    }

    public string Description
    {
      get { return Resources.Description; }
    }

    public bool IsUsedAsTool { get; set; }

    public bool CanExecute(IVolumeModel inputValue)
    {
      // Only null is rejected; the content of the volume is not checked here.
      return inputValue != null;
    }

    public void Execute(IVolumeModel volume, ProcessingToken<IVolumeModel> processingToken)
    {
      // Drops the previous screen first, so that a second Execute does not leave the old view
      // registered next to the new one.
      TryUnregisterView();
      // The new screen model replaces the old one without closing the old model's frames.
      _volumeAdjustmentScreenModel = _volumeAdjustmentScreenModelFactory.Create(volume, processingToken);
      var panoramaCurveEditorViewModel = new PanoramaCurveEditorViewModel(_volumeAdjustmentScreenModel.PanoramaCurveEditorModel,
                                                                          _splineComputationFactory, _loggerService,
                                                                          _mediaFrameViewModelFactory, _eventAggregator,
                                                                          _changeListener);
      var tiltHeadViewModel = new TiltHeadViewModel(_volumeAdjustmentScreenModel.TiltHeadModel, _mediaFrameViewModelFactory);
      // Model is assigned in the object initializer, so it is set after the view model's
      // constructor has run.
      var screenView = new VolumeAdjustmentScreenView(new VolumeAdjustmentScreenViewModel(panoramaCurveEditorViewModel,
                                                                                          tiltHeadViewModel, _eventAggregator)
      {
        Model = _volumeAdjustmentScreenModel
      });

      _postAcquisitionScreenView = new LayoutableView(screenView, ContextCategory.Workflow, _helpManager, null);
      // Attaches context help with the shared help file, this capability's help title and the
      // online help URL.
      _postAcquisitionScreenView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "", Help.OnlineHelpUrl);
      _layoutManager.RegisterView(_postAcquisitionScreenView);
    }

    public void CancelAsynchronousRendering()
    {
      if (_volumeAdjustmentScreenModel == null) return;
      // Only the two ceph frames are cancelled. The as casts give null for a frame that is not an
      // IMediaFrameVolThickSliceModel, and the ?. calls below then skip it.
      var apFrame = _volumeAdjustmentScreenModel.TiltHeadModel.CephApModel as IMediaFrameVolThickSliceModel;
      var lateralFrame = _volumeAdjustmentScreenModel.TiltHeadModel.CephLateralModel as IMediaFrameVolThickSliceModel;

      apFrame?.CancelAsynchronousRendering();
      lateralFrame?.CancelAsynchronousRendering();
    }

    public void Shutdown()
    {
      // Each frame is told OnClosing and then OnClosed, in that order, before the next frame is
      // handled.
      foreach (var frame in ListAllEditorFrames())
      {
        frame.OnClosing();
        frame.OnClosed();
      }
    }

    /// <summary>
    /// As an iterator, the null check runs when enumeration starts, not when the method is called.
    /// Six tilt head frames are yielded, then the two panorama curve editor frames.
    /// </summary>
    private IEnumerable<IMediaFrameModel> ListAllEditorFrames()
    {
      if (_volumeAdjustmentScreenModel == null) yield break;
      yield return _volumeAdjustmentScreenModel.TiltHeadModel.CephLateralModel;
      yield return _volumeAdjustmentScreenModel.TiltHeadModel.CephApModel;
      yield return _volumeAdjustmentScreenModel.TiltHeadModel.AxialModel;
      yield return _volumeAdjustmentScreenModel.TiltHeadModel.CoronalModel;
      yield return _volumeAdjustmentScreenModel.TiltHeadModel.PerspectiveModel;
      yield return _volumeAdjustmentScreenModel.TiltHeadModel.SagittalModel;
      yield return _volumeAdjustmentScreenModel.PanoramaCurveEditorModel.MediaFramePanoramaModel;
      yield return _volumeAdjustmentScreenModel.PanoramaCurveEditorModel.MediaFrameVolumeAxialModel;
    }

    private void TryUnregisterView()
    {
      _postAcquisitionScreenView.InvokeOnInstanceIfNotNull(view => _layoutManager.TryUnregisterView(view));
      // Clearing the field means a later call no longer passes this already-removed view to the
      // layout manager.
      _postAcquisitionScreenView = null;
    }

    private void EventAggregatorOnEvent(PatientRegistrationChangedEventArgs args)
    {
      // A patient change removes the screen from the layout but keeps the screen model.
      TryUnregisterView();
    }
  }
}
