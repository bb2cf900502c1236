/*
 * Builds the layout view model that matches a layout model's Modus (ApPa, Lateral, Galaxis, Mpr or
 * Endo). Each path creates its child frame view models through ViewModelFactory, which must be set
 * before Create is called, and gives every layout its own new property-changed listener. Every
 * path also calls InitializeSynchronization and then, except for Mpr, picks the initial current
 * frame. All paths except Endo go through IntializeBasics, which adds the axial and perspective 3D
 * frames. Galaxis additionally builds an inspectable panorama volume carrying an inspector from
 * the injected delegate.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.IntegrationTesting;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts.Layouts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    public class Imaging3DLayoutViewModelFactory : IImaging3DLayoutViewModelFactory
    {
        #region Fields

        private readonly ILoggerService _loggerService;
        /// <summary>
        /// Invoked once per Galaxis layout, so each panorama volume gets its own inspector.
        /// </summary>
        private readonly Func<IPanoramaInspectorViewModel> _panoramaInspectorViewModelFactory;
        private readonly ISplineComputationFactory _splineComputationFactory;
        /// <summary>
        /// Invoked once per layout view model, so no two layouts share a listener.
        /// </summary>
        private readonly Func<INotifyPropertyChangedListener> _notifyPropertyChangedListenerFactory;
        private readonly OwsEventAggregator _eventAggregator;

        #endregion

        #region Constructors

        public Imaging3DLayoutViewModelFactory(ILoggerService loggerService, Func<IPanoramaInspectorViewModel> panoramaInspectorViewModelFactory, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory, ISplineComputationFactory splineComputationFactory, OwsEventAggregator eventAggregator)
        {
            _splineComputationFactory = splineComputationFactory;
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _panoramaInspectorViewModelFactory = panoramaInspectorViewModelFactory;
            _loggerService = loggerService;
            _eventAggregator = eventAggregator;
        }

        #endregion

        #region Implementation of IImaging3DLayoutViewModelFactory/IOwsConstructorInjectable<IImaging3DLayoutViewModelFactory>

        /// <summary>
        /// Set by property injection; Create asserts it is non-null before building anything.
        /// </summary>
        public IMediaFrameViewModelFactory ViewModelFactory { get; set; }

        public IImaging3DLayoutViewModel Create(IImaging3DLayout imaging3DLayout)
        {
            if (imaging3DLayout == null)
                throw new OwsInvalidTypeException("Create failed: input imaging3DLayout is null!");
            Assert.AssertNotNull(ViewModelFactory, "Create failed: ViewModelFactory is null!");
            // Dispatch is on Modus rather than on the runtime type; ApPa and Lateral both take an
            // ICephLayout and differ only in the view model class.
            if (imaging3DLayout.Modus == Imaging3DLayoutModus.ApPa)
                return CreateCephApPaLayoutViewModel(imaging3DLayout as ICephLayout);
            if (imaging3DLayout.Modus == Imaging3DLayoutModus.Lateral)
                return CreateCephLateralLayoutViewModel(imaging3DLayout as ICephLayout);
            if (imaging3DLayout.Modus == Imaging3DLayoutModus.Galaxis)
                return CreateGalaxisLayoutViewModel(imaging3DLayout as IGalaxisLayout);
            if (imaging3DLayout.Modus == Imaging3DLayoutModus.Mpr)
                return CreateMprLayoutViewModel(imaging3DLayout as IMprLayout);
            if (imaging3DLayout.Modus == Imaging3DLayoutModus.Endo)
                return CreateEndoLayoutViewModel(imaging3DLayout as IEndoLayout);

            // Any other Modus ends here, and the message names the layout's runtime type.
            throw new OwsInvalidTypeException($"No factory method specified for {imaging3DLayout.GetType()}");
        }

        private ICephLayoutViewModel CreateCephApPaLayoutViewModel(ICephLayout cephLayout)
        {
            // The initializer sets CephVolume and SliceVolume inside the delegate, before
            // IntializeBasics adds the axial and perspective frames.
            var cephApPaLayoutViewModel = IntializeBasics(() =>
                new CephFrontalLayoutViewModel(cephLayout, _loggerService, _notifyPropertyChangedListenerFactory.Invoke(), _eventAggregator)
                {
                    CephVolume = ViewModelFactory.CreateViewModel(cephLayout.CephVolume),
                    SliceVolume = ViewModelFactory.CreateViewModel(cephLayout.SliceVolume),
                }, cephLayout);

            // Synchronization starts only after all frames exist, and then the ceph volume
            // replaces the axial default as the current frame.
            cephApPaLayoutViewModel.InitializeSynchronization();
            cephApPaLayoutViewModel.CurrentMediaFrame = cephApPaLayoutViewModel.CephVolume;

            return cephApPaLayoutViewModel;
        }

        private ICephLayoutViewModel CreateCephLateralLayoutViewModel(ICephLayout cephLayout)
        {
            var result = IntializeBasics(()=> 
                new CephLateralLayoutViewModel(cephLayout, _loggerService, _notifyPropertyChangedListenerFactory.Invoke(), _eventAggregator)
                {
                    CephVolume = ViewModelFactory.CreateViewModel(cephLayout.CephVolume),
                    SliceVolume = ViewModelFactory.CreateViewModel(cephLayout.SliceVolume)
                }, cephLayout);

            result.InitializeSynchronization();
            result.CurrentMediaFrame = result.CephVolume;
            return result;
        }

        private IGalaxisLayoutViewModel CreateGalaxisLayoutViewModel(IGalaxisLayout galaxisLayout)
        {
            // The TSA and LSA view models are cast to slice projections, which throws
            // InvalidCastException if the factory returns another type; the panorama volume is
            // built before the constructor runs.
            var result = IntializeBasics(()=> 
                new GalaxisLayoutViewModel(galaxisLayout, _notifyPropertyChangedListenerFactory.Invoke(),_loggerService, _splineComputationFactory, _eventAggregator, (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(galaxisLayout.TsaVolume), (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(galaxisLayout.LsaVolume), CreateInspectablePanoramaVolume(galaxisLayout)), galaxisLayout);

            result.InitializeSynchronization();
            // Galaxis opens on the panorama rather than the axial slice.
            result.CurrentMediaFrame = result.InspectablePanoramaVolume;
            return result;
        }
        private IMprLayoutViewModel CreateMprLayoutViewModel(IMprLayout mprLayout)
        {
            var result = IntializeBasics(() =>
                 new MprLayoutViewModel(mprLayout, _notifyPropertyChangedListenerFactory.Invoke(), _loggerService, _eventAggregator, (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(mprLayout.CoronalSliceVolume), (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(mprLayout.SagittalSliceVolume)), mprLayout);

            // No current frame is set afterwards, so the axial slice chosen by IntializeBasics
            // stays current.
            result.InitializeSynchronization();
            return result;
        }

        private IEndoLayoutViewModel CreateEndoLayoutViewModel(IEndoLayout endoLayout)
        {
            // Endo does not use IntializeBasics: it creates four typed view models empty, assigns
            // their Model afterwards and passes axial and perspective through the constructor.
            var coronalSliceVolumeVM = ViewModelFactory.CreateViewModel<ISidexisMediaFrameSliceViewModel>();
            coronalSliceVolumeVM.Model = endoLayout.CoronalSliceVolume;
            var sagittalSliceVolumeVM = ViewModelFactory.CreateViewModel<ISidexisMediaFrameSliceViewModel>();
            sagittalSliceVolumeVM.Model = endoLayout.SagittalSliceVolume;
            var axialSliceSidexisVolume = ViewModelFactory.CreateViewModel<ISidexisMediaFrameSliceViewModel>();
            axialSliceSidexisVolume.Model = endoLayout.AxialSliceVolume;
            var sidexisMFVol3DViewModel = ViewModelFactory.CreateViewModel<ISidexisMediaFrameVol3DViewModel>();
            sidexisMFVol3DViewModel.Model = endoLayout.Perspective3DVolume;

            var result = new EndoLayoutViewModel(endoLayout, _notifyPropertyChangedListenerFactory.Invoke(), _loggerService, _eventAggregator,
                axialSliceSidexisVolume, coronalSliceVolumeVM, sagittalSliceVolumeVM, sidexisMFVol3DViewModel );

            result.InitializeSynchronization();
            // The initial frame is the Endo-specific axial view model.
            result.CurrentMediaFrame = result.AxialEndoSliceVolume;

            return result;
        }

        /// <summary>
        /// Runs the creator, then fills the axial slice and perspective 3D frames from the layout
        /// and makes the axial slice current; callers call InitializeSynchronization only after
        /// this returns.
        /// </summary>
        private TLayoutViewModel IntializeBasics<TLayoutViewModel, TImagingLayout>(Func<TLayoutViewModel> createLayoutViewModel, TImagingLayout layout)
            where TLayoutViewModel : Imaging3DLayoutViewModel<TImagingLayout>
            where TImagingLayout : class, IImaging3DLayout
        {
            var result = createLayoutViewModel.Invoke();
            // The cast throws InvalidCastException if the factory returns something other than a
            // slice projection.
            result.AxialSliceVolume = (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(layout.AxialSliceVolume);
            result.Perspective3DVolume = ViewModelFactory.CreateViewModel(layout.Perspective3DVolume);
            result.CurrentMediaFrame = result.AxialSliceVolume;
            return result;
        }

        private IInspectableMediaFrameVolPanoramaViewModel CreateInspectablePanoramaVolume(IGalaxisLayout galaxisLayout)
        {
            // The typed overload yields an empty view model, so Model and then the inspector are
            // assigned after creation.
            var panoramaVolume = ViewModelFactory.CreateViewModel<IInspectableMediaFrameVolPanoramaViewModel>();
            panoramaVolume.Model = galaxisLayout.PanoramaVolume;
            panoramaVolume.PanoramaInspector = CreatePanoramaInspector(galaxisLayout.PanoramaInspector);
            
            return panoramaVolume;
        }

        private IPanoramaInspectorViewModel CreatePanoramaInspector(IMediaFramePanoramaInspectorModel mediaFrameVolPanorama)
        {
            var panoramaInspector = _panoramaInspectorViewModelFactory.Invoke();
            panoramaInspector.Model = mediaFrameVolPanorama;
            
            return panoramaInspector;
        }

        #endregion
    }

}
