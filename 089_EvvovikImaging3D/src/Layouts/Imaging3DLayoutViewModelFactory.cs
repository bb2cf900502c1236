/*
 * Builds the view model for a 3D imaging layout by choosing one builder per layout mode, read from
 * the layout's Modus. Each builder asks the settable ViewModelFactory for child media-frame view
 * models built from the layout's volumes. It hands them, together with the logger, the event
 * aggregator and a fresh property-changed listener, to the concrete layout view model. It then
 * calls InitializeSynchronization and picks the media frame that is current at start.
 * ViewModelFactory is not set by the constructor and must be assigned before Create is called. The
 * Mpr, Ceph and Panorama builders share IntializeBasics for the axial slice and perspective 3D
 * children, while the Endo builder creates all four of its children itself.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using System;
using VelnoLin.Tools.Assertions;

namespace Evvovik.Imaging3D.Layouts
{
  /// <summary>
  /// Factory for creating IImaging3DLayout view models
  /// </summary>
  public class Imaging3DLayoutViewModelFactory
  {
    private readonly ILoggerService _loggerService;
    /// <summary>
    /// Called once for each Panorama layout built, through CreatePanoramaInspector, to get the
    /// inspector view model that is then given its model.
    /// </summary>
    private readonly Func<IPanoramaInspectorViewModel> _panoramaInspectorViewModelFactory;
    private readonly ISplineComputationFactory _splineComputationFactory;
    /// <summary>
    /// Called once for each layout view model constructed, so every layout view model receives the
    /// listener returned by its own call.
    /// </summary>
    private readonly Func<INotifyPropertyChangedListener> _notifyPropertyChangedListenerFactory;
    /// <summary>
    /// Passed unchanged into the constructor of every layout view model this factory builds.
    /// </summary>
    private readonly OwsEventAggregator _eventAggregator;

    /// <summary>
    /// Instantiates an ImagingLayoutViewModelFactory
    /// </summary>
    /// <param name="loggerService">The logger service</param>
    /// <param name="panoramaInspectorViewModelFactory">The factory for creating IPanoramaInspectorViewModels</param>
    /// <param name="notifyPropertyChangedListenerFactory">The factory for creating NotifyPropertyChangedListeners</param>
    /// <param name="splineComputationFactory">The factory for instantiating ISplineComputations</param>
    /// <param name="eventAggregator">The synchro manager event aggregator</param>
    public Imaging3DLayoutViewModelFactory(
      ILoggerService loggerService, 
      Func<IPanoramaInspectorViewModel> panoramaInspectorViewModelFactory, 
      Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory, 
      ISplineComputationFactory splineComputationFactory, 
      OwsEventAggregator eventAggregator)
    {
      // Arguments are stored as given, without null checks; ViewModelFactory stays unset here and
      // has to be assigned separately.
      _splineComputationFactory = splineComputationFactory;
      _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
      _panoramaInspectorViewModelFactory = panoramaInspectorViewModelFactory;
      _loggerService = loggerService;
      _eventAggregator = eventAggregator;
    }
    
    /// <summary>
    /// Gets or sets the view model factory
    /// </summary>
    public IMediaFrameViewModelFactory ViewModelFactory { get; set; }

    /// <summary>
    /// Creates an IImaging3DLayout view model
    /// </summary>
    /// <param name="imaging3DLayout">The layout</param>
    /// <returns>A view model for the layout</returns>
    /// <exception cref="OwsInvalidTypeException"></exception>
    public IImaging3DLayoutViewModel Create(IImaging3DLayout imaging3DLayout)
    {
      // A null layout is reported with OwsInvalidTypeException, the same exception type used for
      // an unhandled mode below.
      if (imaging3DLayout == null)
      {
        throw new OwsInvalidTypeException("Create failed: input imaging3DLayout is null!");
      }

      // Checked up front because every builder dereferences ViewModelFactory, either directly or
      // inside IntializeBasics.
      Assert.AssertNotNull(ViewModelFactory, "Create failed: ViewModelFactory is null!");

      // Only Modus selects the builder. Each as cast gives null if the object does not implement
      // the interface matching its Modus, and the builders read members of that argument without a
      // null check.
      switch (imaging3DLayout.Modus)
      {
        // Both Ceph modes take an ICephLayout and differ only in the concrete view model created,
        // frontal for ApPa and lateral for Lateral.
        case Imaging3DLayoutModus.CephApPa:
          return CreateCephApPaLayoutViewModel(imaging3DLayout as ICephLayout);
        case Imaging3DLayoutModus.CephLateral:
          return CreateCephLateralLayoutViewModel(imaging3DLayout as ICephLayout);
        case Imaging3DLayoutModus.Panorama:
          return CreateGalaxisLayoutViewModel(imaging3DLayout as IGalaxisLayout);
        case Imaging3DLayoutModus.Mpr:
          return CreateMprLayoutViewModel(imaging3DLayout as IMprLayout);
        case Imaging3DLayoutModus.Endo:
          return CreateEndoLayoutViewModel(imaging3DLayout as IEndoLayout);
        default:
          // Any Modus outside these five values ends here; the message reports the layout's
          // runtime type rather than the Modus value.
          throw new OwsInvalidTypeException($"No factory method specified for {imaging3DLayout.GetType()}");
      }
    }

    /// <summary>
    /// Creates an IEndoLayoutViewModel
    /// </summary>
    /// <param name="endoLayout">The endo layout</param>
    /// <returns>An IEndoLayoutViewModel</returns>
    private EndoLayoutViewModel CreateEndoLayoutViewModel(IEndoLayout endoLayout)
    {
      // Unlike the other builders, the Endo children are created from their interface type and
      // then given their Model, instead of being created from the model object.
      var coronalSliceVolumeVM = ViewModelFactory.CreateViewModel<ISidexisMediaFrameSliceViewModel>();
      coronalSliceVolumeVM.Model = endoLayout.CoronalSliceVolume;

      var sagittalSliceVolumeVM = ViewModelFactory.CreateViewModel<ISidexisMediaFrameSliceViewModel>();
      sagittalSliceVolumeVM.Model = endoLayout.SagittalSliceVolume;

      var axialSliceVolumeVM = ViewModelFactory.CreateViewModel<ISidexisMediaFrameSliceViewModel>();
      axialSliceVolumeVM.Model = endoLayout.AxialSliceVolume;
        
      var perspective3DVolumeVM = ViewModelFactory.CreateViewModel<ISidexisMediaFrameVol3DViewModel>();
      perspective3DVolumeVM.Model = endoLayout.Perspective3DVolume;

      // The constructor takes axial, coronal, sagittal, then perspective, which is not the order
      // they were created above. Keep the argument positions aligned with the parameters, or views
      // end up showing the wrong plane.
      var endoLayoutVM = new EndoLayoutViewModel(endoLayout,
                                                 _notifyPropertyChangedListenerFactory(),
                                                 _loggerService,
                                                 _eventAggregator,
                                                 axialSliceVolumeVM,
                                                 coronalSliceVolumeVM, sagittalSliceVolumeVM,
                                                 perspective3DVolumeVM);
      // Runs only after all four children are passed to the constructor, so synchronization starts
      // with every frame in place.
      endoLayoutVM.InitializeSynchronization();
      // Axial is current at start; here it is read back from the view model's AxialEndoSliceVolume
      // property rather than from the local variable.
      endoLayoutVM.CurrentMediaFrame = endoLayoutVM.AxialEndoSliceVolume;
      return endoLayoutVM;
    }

    /// <summary>
    /// Initializes the basic background structure of an Imaging3DLayout.
    /// </summary>
    /// <typeparam name="TLayoutViewModel">Specialized Imaging3DLayoutViewModel</typeparam>
    /// <typeparam name="TImagingLayout">Specialized Imaging3DLayout</typeparam>
    /// <param name="createLayoutViewModel">Delegate to create the specific Imaging3DLayoutViewModel</param>
    /// <param name="layout">Specific Imaging3DLayout used as source attribute</param>
    /// <returns>The specific TLayoutViewModel with properly initialized basic structure</returns>
    private TLayoutViewModel IntializeBasics<TLayoutViewModel, TImagingLayout>(Func<TLayoutViewModel> createLayoutViewModel, TImagingLayout layout)
      where TLayoutViewModel : Imaging3DLayoutViewModel<TImagingLayout>
      where TImagingLayout : class, IImaging3DLayout
    {
      // The delegate runs first, so children built inside it (coronal, sagittal, TSA, LSA,
      // panorama, ceph and slice volumes) exist before the axial and perspective frames are added.
      var layoutVM = createLayoutViewModel();
      // The object CreateViewModel returns for the axial model must implement
      // IMediaFrameViewModelVolSliceProjection, otherwise the cast throws InvalidCastException;
      // the perspective cast below has the same rule.
      layoutVM.AxialSliceVolume = (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(layout.AxialSliceVolume);
      layoutVM.Perspective3DVolume = (IMediaFrameVol3DViewModel)ViewModelFactory.CreateViewModel(layout.Perspective3DVolume);
      // Axial is only the default; the Ceph and Panorama builders replace it after
      // synchronization, while Mpr keeps it.
      layoutVM.CurrentMediaFrame = layoutVM.AxialSliceVolume; //init currentVolumeRendering by defaults to axial

      return layoutVM;
    }
    
    
    /// <summary>
    /// Creates an MprLayoutViewModel.
    /// </summary>
    /// <param name="mprLayout">The Mpr layout.</param>
    /// <returns>An MprLayoutViewModel</returns>
    private MprLayoutViewModel CreateMprLayoutViewModel(IMprLayout mprLayout)
    {
      // Coronal and sagittal frames are created while the constructor arguments are evaluated
      // inside the delegate; axial and perspective are then added by IntializeBasics, giving the
      // Mpr layout its four frames.
      MprLayoutViewModel mprLayoutViewModel = this.IntializeBasics<MprLayoutViewModel, IMprLayout>(
        () => new MprLayoutViewModel(mprLayout,
                                     _notifyPropertyChangedListenerFactory(),
                                     _loggerService, _eventAggregator,
                                     (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(
                                       mprLayout.CoronalSliceVolume),
                                     (IMediaFrameViewModelVolSliceProjection)ViewModelFactory
                                      .CreateViewModel(mprLayout.SagittalSliceVolume)),
        mprLayout);

      // Called after IntializeBasics has returned, so all four frames are assigned when
      // synchronization is set up; the current frame stays axial.
      mprLayoutViewModel.InitializeSynchronization();

      return mprLayoutViewModel;
    }

    /// <summary>
    /// Creates an CephApPaLayoutViewModel.
    /// </summary>
    /// <param name="cephLayout">The Ceph layout.</param>
    /// <returns>An CephApPaLayoutViewModel</returns>
    private CephLayoutViewModel CreateCephApPaLayoutViewModel(ICephLayout cephLayout)
    {
      // CephVolume is set in the object initializer and SliceVolume right after construction, both
      // inside the delegate, so both exist before IntializeBasics adds the axial and perspective
      // frames.
      var cephFrontalLayoutViewModel = this.IntializeBasics<CephFrontalLayoutViewModel, ICephLayout>(
        () =>
        {
          var layoutViewModel = new CephFrontalLayoutViewModel(cephLayout,
                                                               _loggerService,
                                                               _notifyPropertyChangedListenerFactory(),
                                                               _eventAggregator)
          {
            CephVolume = (IMediaFrameViewModelVolProjection)ViewModelFactory.CreateViewModel(cephLayout.CephVolume),
          };
          layoutViewModel.SliceVolume = (IMediaFrameViewModelVolProjection)ViewModelFactory.CreateViewModel(cephLayout.SliceVolume);
          return layoutViewModel;
        }, cephLayout);

      // Synchronization is initialized once every frame, including the axial and perspective ones
      // added by IntializeBasics, has been assigned.
      cephFrontalLayoutViewModel.InitializeSynchronization();

      // Replaces the axial default from IntializeBasics so that the ceph projection is current at
      // start.
      cephFrontalLayoutViewModel.CurrentMediaFrame = cephFrontalLayoutViewModel.CephVolume;

      return cephFrontalLayoutViewModel;
    }

    /// <summary>
    /// Creates an CephLateralLayoutViewModel.
    /// </summary>
    /// <param name="cephLayout">The Ceph layout.</param>
    /// <returns>A CephLateralLayoutViewModel</returns>
    private CephLayoutViewModel CreateCephLateralLayoutViewModel(ICephLayout cephLayout)
    {
      // Same steps as the ApPa builder, differing only in the concrete CephLateralLayoutViewModel;
      // both are returned as the shared CephLayoutViewModel type.
      var cephLayoutViewModel = this.IntializeBasics<CephLateralLayoutViewModel, ICephLayout>(
        () =>
        {
          var layoutViewModel = new CephLateralLayoutViewModel(cephLayout,
                                                               _loggerService,
                                                               _notifyPropertyChangedListenerFactory(),
                                                               _eventAggregator)
          {
            CephVolume = (IMediaFrameViewModelVolProjection)ViewModelFactory.CreateViewModel(cephLayout.CephVolume),
          };
          layoutViewModel.SliceVolume = (IMediaFrameViewModelVolProjection)ViewModelFactory.CreateViewModel(cephLayout.SliceVolume);
          return layoutViewModel;
        }, cephLayout);

      cephLayoutViewModel.InitializeSynchronization();

      cephLayoutViewModel.CurrentMediaFrame = cephLayoutViewModel.CephVolume;
      return cephLayoutViewModel;
    }

    /// <summary>
    /// Initializes the basic background structure of a GalaxisLayoutViewModel
    /// </summary>
    /// <param name="galaxisLayout">Specialized IGalaxisLayout</param>
    /// <returns>The specialized GalaxisLayoutViewModel with basic structure</returns>
    private GalaxisLayoutViewModel CreateGalaxisLayoutViewModel(IGalaxisLayout galaxisLayout)
    {
      // TSA, LSA and the inspectable panorama frame, including its panorama inspector, are built
      // while the constructor arguments are evaluated, before IntializeBasics adds the axial and
      // perspective frames.
      var galaxisLayoutViewModel = this.IntializeBasics<GalaxisLayoutViewModel, IGalaxisLayout>(
        () => new GalaxisLayoutViewModel(galaxisLayout,
                                         _notifyPropertyChangedListenerFactory(),
                                         _loggerService,
                                         _splineComputationFactory,
                                         _eventAggregator,
                                         (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(galaxisLayout.TsaVolume),
                                         (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(galaxisLayout.LsaVolume),
                                         CreateInspectablePanoramaVolume(galaxisLayout)), galaxisLayout);

      // Called after IntializeBasics returns, so the TSA, LSA, panorama, axial and perspective
      // frames are all assigned when synchronization is set up.
      galaxisLayoutViewModel.InitializeSynchronization();

      // Replaces the axial default so that the inspectable panorama frame is current at start.
      galaxisLayoutViewModel.CurrentMediaFrame = galaxisLayoutViewModel.InspectablePanoramaVolume;
                        
      return galaxisLayoutViewModel;
    }

    /// <summary>
    /// Creates an IInspectablePanoramaVolumeViewModel
    /// </summary>
    /// <param name="galaxisLayout">The source IGalaxisLayout for creating the inspectable panorama volume view model</param>
    /// <returns>The IInspectablePanoramaVolume view model</returns>
    private IInspectableMediaFrameVolPanoramaViewModel CreateInspectablePanoramaVolume(IGalaxisLayout galaxisLayout)
    {
      // The frame is created from its interface type, then given the panorama volume model, and
      // only then gets its inspector attached.
      var inspectablePanoramaVolumeViewModel = ViewModelFactory.CreateViewModel<IInspectableMediaFrameVolPanoramaViewModel>();
      inspectablePanoramaVolumeViewModel.Model = galaxisLayout.PanoramaVolume;
      inspectablePanoramaVolumeViewModel.PanoramaInspector = CreatePanoramaInspector(galaxisLayout.PanoramaInspector);
      return inspectablePanoramaVolumeViewModel;
    }

    /// <summary>
    /// Creates an IPanoramaInspectorViewModel
    /// </summary>
    /// <param name="mediaFramePanoramaInspector">The source IMediaFramePanoramaInspectorModel</param>
    /// <returns>The IMediaFramePanoramaInspector view model</returns>
    private IPanoramaInspectorViewModel CreatePanoramaInspector(IMediaFramePanoramaInspectorModel mediaFramePanoramaInspector)
    {
      // The inspector comes from the injected delegate rather than from ViewModelFactory, and
      // receives the layout's inspector model right after creation.
      var panoramaInspector = _panoramaInspectorViewModelFactory();
      panoramaInspector.Model = mediaFramePanoramaInspector;
      return panoramaInspector;
    }
  }
}
