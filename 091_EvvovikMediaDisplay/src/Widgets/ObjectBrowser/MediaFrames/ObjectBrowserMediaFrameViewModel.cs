/*
 * Shows one media frame in an object browser. It passes gamma, brightness and contrast through to
 * the frame model, and keeps observable lists of annotation, CAD/CAM mesh, view filter and data
 * filter view models in step with that model. The constructor records whether the frame is the
 * workspace's current frame, subscribes weakly to the model's PropertyChanged, and then fills
 * every list. Model notifications are queued onto the UI dispatcher and routed by property name
 * through Refresh, which either re-raises them or rebuilds a list. Dispose detaches the handler.
 */
using VelnoLin.Presentation.Common;

using Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations;
using Evvovik.MediaDisplay.Widgets.ObjectBrowser.CadCam;
using Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter;

using System;
using VelnoLin.Tools.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

using Evvovik.Sidexis.Business.Common.MediaWorkspace;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
	public class ObjectBrowserMediaFrameViewModel: ViewModelBase
	{
		private readonly IMediaFrameModel _mediaFrameModel;
		private readonly IMediaWorkspaceModel _currentMediaWorkspace;
		private readonly IUIDispatcherContext _uiDispatcher;
		private readonly ObservableCollection<AnnotationViewModel> _annotations;
		private readonly ObservableCollection<ViewFilterViewModel> _viewFilters;
		private readonly ObservableCollection<MeshAnnotationViewModel> _meshObjects;
		private readonly ObservableCollection<DataFilterViewModel> _dataFilters;

		private readonly AnnotationViewModelFactory _annotationViewModelFactory;
		private readonly FilterViewModelFactory _filterViewModelFactory;
		/// <summary>
		/// The filtered model list that _annotations was last built from; RefreshAnnotations
		/// compares against it to skip needless rebuilds.
		/// </summary>
		private readonly List<IAnnotationModel> _shownAnnotationModels = new List<IAnnotationModel>();
		private bool _isSelected;
		public ObjectBrowserMediaFrameViewModel(
			IMediaFrameModel mediaFrameModel,
			IMediaWorkspaceModel currentMediaWorkspace, IUIDispatcherContext uiDispatcher)
		{
			_mediaFrameModel = mediaFrameModel;
			_currentMediaWorkspace = currentMediaWorkspace;
			_uiDispatcher = uiDispatcher;
			
			_annotations = new ObservableCollection<AnnotationViewModel>();
			_viewFilters = new ObservableCollection<ViewFilterViewModel>();
			_meshObjects = new ObservableCollection<MeshAnnotationViewModel>();
			_dataFilters = new ObservableCollection<DataFilterViewModel>();

			_annotationViewModelFactory = new AnnotationViewModelFactory(_mediaFrameModel);
			_filterViewModelFactory = new FilterViewModelFactory(_mediaFrameModel);

			// Compared by reference once at construction; nothing in this class updates it when
			// the workspace's current frame changes elsewhere.
			_isSelected = _currentMediaWorkspace.CurrentMediaFrame == mediaFrameModel;

			// The weak subscription keeps the model from holding this view model alive. The cast
			// requires the model to implement INotifyPropertyChanged, otherwise it throws
			// InvalidCastException.
			WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)mediaFrameModel, "PropertyChanged", HandlePropertyChanged);
			
			// The first fill runs on the constructing thread; later refreshes arrive through the
			// dispatcher.
			RefreshAnnotations();
			RefreshFilters();
			RefreshCadCamMeshObjects();
		}

		public string Name => _mediaFrameModel.GetTitle();

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				// Setting false only stores and notifies; it does not clear the workspace's
				// current frame.
				_isSelected = value;
				RaisePropertyChanged(nameof(IsSelected));

				if (_isSelected)
				{
					DoSelect();
				}
			}
		}

		public IList<AnnotationViewModel> Annotations => _annotations;

		public IList<MeshAnnotationViewModel> CadCamMeshObjects => _meshObjects;

		public IList<ViewFilterViewModel> ViewFilters => _viewFilters;

		public IList<DataFilterViewModel> DataFilters => _dataFilters;

		public double Gamma
		{
			get => _mediaFrameModel.Gamma;
			set => _mediaFrameModel.Gamma = value;
		}

		public RangeWithDefault<double> GammaRange => _mediaFrameModel.GammaRange;

		public double Brightness
		{
			get => _mediaFrameModel.Brightness;
			set => _mediaFrameModel.Brightness = value;
		}

		public RangeWithDefault<double> BrightnessRange => _mediaFrameModel.BrightnessRange;

		public double Contrast
		{
			get => _mediaFrameModel.Contrast;
			set => _mediaFrameModel.Contrast = value;
		}

		public RangeWithDefault<double> ContrastRange => _mediaFrameModel.ContrastRange;

		public void DeactivateAnnotationInteraction()
		{
			// Only workspaces derived from SidexisMediaWorkspaceBase have an interaction to
			// finish; for any other workspace this does nothing.
			if (_currentMediaWorkspace is SidexisMediaWorkspaceBase sidexisMediaWorkspace)
			{
				sidexisMediaWorkspace.Interaction.Finish();
			}
		}

		/// <summary>
		/// Removes the selected annotation referenced by elementWithKeyboardFocus.
		/// </summary>
		public void RemoveSelectedAnnotationWithKeyboardFocus(IInputElement elementWithKeyboardFocus)
		{
			if (elementWithKeyboardFocus is Control focusedControl)
			{
				object focusedDataContext = focusedControl.DataContext;
				// Removal needs the focused control's DataContext to be exactly the first selected
				// annotation. If no annotation is selected, or focus sits on a mesh or filter
				// item, nothing happens.
				var selectedAnnotationViewModel = Annotations.FirstOrDefault(annotation => annotation.IsSelected);
				if (focusedDataContext != null && focusedDataContext == selectedAnnotationViewModel)
				{
					selectedAnnotationViewModel.RemoveCommand.Execute(null);
				}
			}
		}

		protected virtual void Refresh(string propertyName)
		{
			// The six adjustment names are only re-raised for bindings, and the three collection
			// names trigger rebuilds. "Filters" is a literal because this class exposes
			// ViewFilters and DataFilters instead. Unknown names are ignored.
			if (propertyName == nameof(Gamma))
			{
				RaisePropertyChanged(nameof(Gamma));
			}
			else if (propertyName == nameof(GammaRange))
			{
				RaisePropertyChanged(nameof(GammaRange));
			}
			else if (propertyName == nameof(Brightness))
			{
				RaisePropertyChanged(nameof(Brightness));
			}
			else if (propertyName == nameof(BrightnessRange))
			{
				RaisePropertyChanged(nameof(BrightnessRange));
			}
			else if (propertyName == nameof(Contrast))
			{
				RaisePropertyChanged(nameof(Contrast));
			}
			else if (propertyName == nameof(ContrastRange))
			{
				RaisePropertyChanged(nameof(ContrastRange));
			}
			else if( propertyName == nameof(Annotations) )
			{
				RefreshAnnotations();
			}
			else if (propertyName == nameof(CadCamMeshObjects))
			{
				RefreshCadCamMeshObjects();
			}
			else if (propertyName == "Filters")
			{
				RefreshFilters();
			}
		}

		protected override void Dispose(bool isDisposing)
		{
			base.Dispose(isDisposing);

			// The weak handler is removed only on managed disposal.
			if (isDisposing)
			{
				WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler((INotifyPropertyChanged)_mediaFrameModel, "PropertyChanged", HandlePropertyChanged);
			}
		}

		private void HandlePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// The model may raise from any thread. BeginInvoke queues the refresh so that the
			// observable collections are touched only on the UI thread.
			_uiDispatcher.BeginInvoke(() => Refresh(args.PropertyName));
		}

		private void RefreshAnnotations()
		{
			// Only models the factory can wrap count. For example, if [A,B] is shown and the model
			// still yields [A,B], nothing rebuilds; [B,A] forces a rebuild.
			List<IAnnotationModel> allAnnotationModels = _mediaFrameModel.Annotations.Where(AnnotationViewModelCanBeCreatedFor).ToList();
			// Rebuilds only when the displayable annotations or their order change.
			if (_shownAnnotationModels.SequenceEqual(allAnnotationModels))
				return;

			_annotations.Clear();
			_shownAnnotationModels.Clear();
			_shownAnnotationModels.AddRange(allAnnotationModels);
			// OrderBy is stable, so reference measurements move first and each group keeps its
			// model order: [Line, Ref1, Angle, Ref2] becomes [Ref1, Ref2, Line, Angle].
			var annotationViewModels = 
				allAnnotationModels
				.Select(AnnotationPairFor)
				.OrderBy(orderViewModelPair => orderViewModelPair.Order)
				.Select(orderViewModelPair => orderViewModelPair.ViewModel)
				.ToList();

			if (annotationViewModels.Any())
			{
				annotationViewModels.ForEach(_annotations.Add);
			}
		}

		private void RefreshCadCamMeshObjects()
		{
			// For non-volume frames _meshObjects is left untouched, because it is cleared only
			// inside this branch.
			if (_mediaFrameModel is IMediaFrameVol3DModel vol3DMediaFrameModel)
			{
				Action<IMeshAnnotationModel> deselectAllMeshesExcept = meshAnnotation => DeselectAllMeshesExcept(meshAnnotation, vol3DMediaFrameModel);

				_meshObjects.Clear();
				foreach (IMeshAnnotationModel mesh in vol3DMediaFrameModel.CadCamMeshList)
				{
					// Each mesh gets a callback that deselects every other mesh, which keeps at
					// most one mesh selected. The list is read when the callback runs, not when it
					// is created.
					_meshObjects.Add(new MeshAnnotationViewModel(mesh, () => deselectAllMeshesExcept(mesh)));
				}
			}
		}

		private void DeselectAllMeshesExcept(IMeshAnnotationModel meshAnnotationModel, IMediaFrameVol3DModel vol3DMediaFrameModel)
		{
			// Meshes are compared by reference, so the given mesh itself keeps its selection
			// state.
			vol3DMediaFrameModel.CadCamMeshList.Where(currMeshAnnotation => currMeshAnnotation != meshAnnotationModel).ForEach( meshAnnotation => meshAnnotation.IsSelected = false);
		}

		private void RefreshFilters()
		{
			_viewFilters.Clear();
			// Unlike annotations, filters are rebuilt on every call without comparing against the
			// previous list.
			_mediaFrameModel.Filters.Select(_filterViewModelFactory.ToFilterViewModel).ForEach(_viewFilters.Add);

			_dataFilters.Clear();
			var rasterMediaFrame = _mediaFrameModel as IMediaFrameRasterImageModel;
			// A non-raster frame or a missing data filter leaves DataFilters empty.
			if (rasterMediaFrame?.DataFilter is null) return;
			// The identity source is excluded; only an IOwsDtoFilter produces a row, so at most
			// one data filter is ever listed.
			if (!(rasterMediaFrame.DataFilter is VelnoLin.Business.MediaManagement.Filters.IdentityRasterImageSource) && rasterMediaFrame.DataFilter is IOwsDtoFilter dataFilter)
				_dataFilters.Add(new DataFilterViewModel(dataFilter));
		}

		private void DoSelect()
		{
			// Pushes the selection to the workspace, which makes this frame current.
			_currentMediaWorkspace.CurrentMediaFrame = _mediaFrameModel;
		}

		private bool AnnotationViewModelCanBeCreatedFor(IAnnotationModel annotationModel)
		{
			return _annotationViewModelFactory.CanCreateViewModelFor(annotationModel);
		}

		private OrderViewModelPair AnnotationPairFor(IAnnotationModel annotationModel)
		{
			// The order key is 0 for reference measurements and 1 for all others, and it is used
			// only by the OrderBy in RefreshAnnotations.
			return new OrderViewModelPair
			{
				// we want reference measurements first, so we need to define their order
				Order = annotationModel is IReferenceMeasurementModel ? 0 : 1,
				ViewModel = _annotationViewModelFactory.ToAnnotationViewModel(annotationModel)
			};
		}
	}
}
