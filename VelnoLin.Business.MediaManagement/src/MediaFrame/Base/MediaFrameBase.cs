using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// The base of every media frame model: the frame's place and size in its workspace, the view
    /// of its content (zoom, panning, the resolution that follows from them), the grayscale
    /// settings, the view filter chain, the annotations and the active interaction.
    /// <para>
    /// Frame coordinates are pixels of the frame (0..Width, 0..Height); content coordinates are
    /// units of the shown content (0..ContentSize). At zoom 1 and no panning the whole content
    /// fits the frame, centred; <see cref="Resolution"/> is the content units one frame pixel shows.
    /// Values set through the properties are clamped into their ranges.
    /// </para>
    /// </summary>
    public abstract class MediaFrameBase : NotifyPropertyChangedBase, IMediaFrameModel
    {
        private static readonly RangeWithDefault<double> DefaultBrightnessRange = RangeWithDefault.Of(-1.0, 1.0, 0.0);
        private static readonly RangeWithDefault<double> DefaultContrastRange = RangeWithDefault.Of(-1.0, 1.0, 0.0);
        private static readonly RangeWithDefault<double> DefaultGammaRange = RangeWithDefault.Of(0.1, 10.0, 1.0);
        private static readonly RangeWithDefault<double> DefaultSizeRange = RangeWithDefault.Of(1.0, 100000.0, 512.0);
        private static readonly RangeWithDefault<double> DefaultPositionRange = RangeWithDefault.Of(-100000.0, 100000.0, 0.0);
        private static readonly RangeWithDefault<double> DefaultZoomRange = RangeWithDefault.Of(0.05, 50.0, 1.0);

        private readonly List<IFilterChainElement> _filters = new List<IFilterChainElement>();
        private readonly List<IAnnotationModel> _annotations = new List<IAnnotationModel>();

        private IMediaBaseModel _mediaRoot;
        private string _title;
        private double _x;
        private double _y;
        private double _width;
        private double _height;
        private double _brightness;
        private double _contrast;
        private double _gamma;
        private bool _applyInversion;
        private bool _applyPseudoColors;
        private SimpleRay3D _displayFocus = new SimpleRay3D(new Point3D(), new Vector3D(0, 0, 1));
        private int _padding;
        private LengthUnit _lengthUnit;
        private CompiledCamera _camera;
        private double _zoom;
        private Vector _panning;
        private bool _isRestoreApplied;
        private IInteraction _interaction = new NoSpecificInteraction();

        static MediaFrameBase()
        {
            CopyMapper.DefineMap<MediaFrameBase, MediaFrameBase>().Action(CopyFrameSettings);
        }

        protected MediaFrameBase(MediaFrameBaseDIArgs diArgs)
        {
            if (diArgs == null)
                throw new ArgumentNullException(nameof(diArgs));

            Guid = Guid.NewGuid();
            MixinContainer = new MixinContainer(this);
            ProgressSequenceFactory = diArgs.ProgressSequenceFactory;
            Filters = new OwsReadOnlyList<IFilterChainElement>(_filters);
            Annotations = new OwsReadOnlyList<IAnnotationModel>(_annotations);

            _width = WidthRange.DefaultValue;
            _height = HeightRange.DefaultValue;
            _x = XRange.DefaultValue;
            _y = YRange.DefaultValue;
            _brightness = BrightnessRange.DefaultValue;
            _contrast = ContrastRange.DefaultValue;
            _gamma = GammaRange.DefaultValue;
            _zoom = ZoomRange.DefaultValue;
        }

        /// <summary>
        /// The stored (versioned) form of frames; frame types define their maps in their
        /// [MapperInitialization] method.
        /// </summary>
        [Mapper]
        public static GenericTypeMapper MetaDataMapper { get; } = new GenericTypeMapper();

        /// <summary>
        /// How <see cref="CopyTo"/> copies a frame onto another; frame types add their own state
        /// with further maps.
        /// </summary>
        protected static TypeMapper CopyMapper { get; } = new TypeMapper();

        public Guid Guid { get; protected set; }

        public MixinContainer MixinContainer { get; }

        public Func<IProgressSequence> ProgressSequenceFactory { get; }

        #region Media

        public IMediaBaseModel MediaRoot
        {
            get { return _mediaRoot; }
            set
            {
                if (ReferenceEquals(_mediaRoot, value))
                    return;

                if (value != null && !Accepts(value))
                    throw new ArgumentException($"{GetType().Name} cannot show {value.GetType().Name}.", nameof(value));

                var oldMediaRoot = _mediaRoot;
                _mediaRoot = value;
                OnMediaRootChanged(oldMediaRoot, value);
                RaisePropertyChanged(nameof(MediaRoot));
                RaiseViewChanged();
            }
        }

        public virtual bool Accepts(IMediaBaseModel media) => media != null;

        public virtual bool Accepts(IMediaSummaryContainer mediaSummaryContainer) => mediaSummaryContainer != null;

        /// <summary>
        /// Showing media costs loading it; media already loaded cost nothing more.
        /// </summary>
        public virtual IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media)
        {
            if (media == null || media.IsLoaded)
                return Enumerable.Empty<MemCostToken>();

            return media.CalcLoadMemCost() ?? Enumerable.Empty<MemCostToken>();
        }

        /// <summary>Called after <see cref="MediaRoot"/> changed, before PropertyChanged is raised.</summary>
        protected virtual void OnMediaRootChanged(IMediaBaseModel oldMediaRoot, IMediaBaseModel newMediaRoot)
        {
        }

        #endregion

        #region Place and grayscale

        public string Title
        {
            get { return _title; }
            set { CompareSetRaiseProperty(ref _title, value); }
        }

        public double X
        {
            get { return _x; }
            set { CompareSetRaiseProperty(ref _x, XRange.ClampValue(value)); }
        }

        public double Y
        {
            get { return _y; }
            set { CompareSetRaiseProperty(ref _y, YRange.ClampValue(value)); }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                if (CompareSetRaiseProperty(ref _width, WidthRange.ClampValue(value)))
                    RaiseViewChanged();
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                if (CompareSetRaiseProperty(ref _height, HeightRange.ClampValue(value)))
                    RaiseViewChanged();
            }
        }

        public int Padding
        {
            get { return _padding; }
            set { CompareSetRaiseProperty(ref _padding, Math.Max(0, value)); }
        }

        public double Brightness
        {
            get { return _brightness; }
            set { CompareSetRaiseProperty(ref _brightness, BrightnessRange.ClampValue(value)); }
        }

        public double Contrast
        {
            get { return _contrast; }
            set { CompareSetRaiseProperty(ref _contrast, ContrastRange.ClampValue(value)); }
        }

        public double Gamma
        {
            get { return _gamma; }
            set { CompareSetRaiseProperty(ref _gamma, GammaRange.ClampValue(value)); }
        }

        public bool ApplyInversion
        {
            get { return _applyInversion; }
            set { CompareSetRaiseProperty(ref _applyInversion, value); }
        }

        public bool ApplyPseudoColors
        {
            get { return _applyPseudoColors; }
            set { CompareSetRaiseProperty(ref _applyPseudoColors, value); }
        }

        public virtual RangeWithDefault<double> ContrastRange => DefaultContrastRange;

        public virtual RangeWithDefault<double> BrightnessRange => DefaultBrightnessRange;

        public virtual RangeWithDefault<double> GammaRange => DefaultGammaRange;

        public virtual RangeWithDefault<double> WidthRange => DefaultSizeRange;

        public virtual RangeWithDefault<double> HeightRange => DefaultSizeRange;

        public virtual RangeWithDefault<double> XRange => DefaultPositionRange;

        public virtual RangeWithDefault<double> YRange => DefaultPositionRange;

        public virtual RangeWithDefault<double> ZoomRange => DefaultZoomRange;

        /// <summary>
        /// Cuts the given margins (frame pixels) off the frame: the frame moves by the left and top
        /// margins and shrinks by both pairs.
        /// </summary>
        public void Crop(double left, double top, double right, double bottom)
        {
            X += left;
            Y += top;
            Width -= left + right;
            Height -= top + bottom;
        }

        #endregion

        #region Lengths

        public LengthUnit LengthUnit
        {
            get { return _lengthUnit ?? new LengthUnit(OriginalLengthUnit, 1.0); }
            set { CompareSetRaiseProperty(ref _lengthUnit, value); }
        }

        /// <summary>Pixels, unless the content is calibrated (volumes are in millimetres).</summary>
        public virtual LogicalUnit OriginalLengthUnit => LogicalUnit.Pixel;

        #endregion

        #region View: zoom, panning, camera

        /// <summary>The size of the content in content units; none while nothing is shown.</summary>
        public virtual Size ContentSize => new Size(0, 0);

        /// <summary>Half the diagonal of the content.</summary>
        public double Radius
        {
            get
            {
                var size = ContentSize;
                return 0.5 * Math.Sqrt(size.Width * size.Width + size.Height * size.Height);
            }
        }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                if (CompareSetRaiseProperty(ref _zoom, ZoomRange.ClampValue(value)))
                    RaiseViewChanged();
            }
        }

        public Vector Panning
        {
            get { return _panning; }
            set
            {
                if (CompareSetRaiseProperty(ref _panning, value))
                    RaiseViewChanged();
            }
        }

        /// <summary>The content units one frame pixel shows at the current zoom.</summary>
        public double Resolution => FitResolution / Zoom;

        /// <summary>
        /// The content units per frame pixel at zoom 1, where the whole content just fits the frame
        /// (1 while there is no content).
        /// </summary>
        protected double FitResolution
        {
            get
            {
                var size = ContentSize;
                if (size.IsEmpty || size.Width <= 0 || size.Height <= 0 || Width <= 0 || Height <= 0)
                    return 1.0;

                return Math.Max(size.Width / Width, size.Height / Height);
            }
        }

        private Point ContentCenter => ContentSize.IsEmpty ? new Point() : new Point(ContentSize.Width / 2, ContentSize.Height / 2);

        private Point FrameCenter => new Point(Width / 2, Height / 2);

        public Point FrameToContent(Point p)
        {
            return ContentCenter + (p - FrameCenter - Panning) * Resolution;
        }

        public Point ContentToFrame(Point p)
        {
            return FrameCenter + Panning + (p - ContentCenter) / Resolution;
        }

        /// <summary>The content point a point of the projected (volume) space is shown at.</summary>
        public virtual Point ProjectionToContent(Point3D p) => new Point(p.X, p.Y);

        /// <summary>
        /// The point of the projected (volume) space at content point (X, Y), Z along the viewing
        /// direction.
        /// </summary>
        public virtual Point3D ContentToProjection(Point3D p) => p;

        public void SetBoundedZoom(double zoom)
        {
            Zoom = zoom;
        }

        /// <summary>
        /// Zooms by <paramref name="zoomFactor"/> keeping the content under <paramref name="zoomCenter"/>
        /// (frame pixels) where it is, as far as zoom and panning bounds allow.
        /// </summary>
        public void BoundedZoomAt(double zoomFactor, Point zoomCenter)
        {
            if (double.IsNaN(zoomFactor) || zoomFactor <= 0)
                return;

            var contentPoint = FrameToContent(zoomCenter);
            SetBoundedZoom(Zoom * zoomFactor);
            var shownAt = ContentToFrame(contentPoint);
            SetBoundedPanning(Panning + (zoomCenter - shownAt));
        }

        /// <summary>
        /// Pans as wished but never so far that the content leaves the frame: the content centre
        /// stays within half the shown content plus half the frame of the frame centre.
        /// </summary>
        public void SetBoundedPanning(Vector desiredPanning)
        {
            var size = ContentSize;
            var halfContentWidth = size.IsEmpty ? 0 : size.Width / Resolution / 2;
            var halfContentHeight = size.IsEmpty ? 0 : size.Height / Resolution / 2;
            var maxX = halfContentWidth + Width / 2;
            var maxY = halfContentHeight + Height / 2;

            Panning = new Vector(Math.Max(-maxX, Math.Min(maxX, desiredPanning.X)), Math.Max(-maxY, Math.Min(maxY, desiredPanning.Y)));
        }

        public void BoundedPan(double xPixels, double yPixels)
        {
            SetBoundedPanning(Panning + new Vector(xPixels, yPixels));
        }

        /// <summary>
        /// Fits the content to the frame: Fill zooms until the frame is covered, Center only takes
        /// the panning back, None and Manual leave the view, every other mode shows the whole
        /// content centred.
        /// </summary>
        public virtual void Adapt(FrameAdaptMode mode)
        {
            switch (mode)
            {
                case FrameAdaptMode.None:
                case FrameAdaptMode.Manual:
                case FrameAdaptMode.KeepCurrentScale:
                    return;
                case FrameAdaptMode.Center:
                    Panning = new Vector();
                    return;
                case FrameAdaptMode.Fill:
                case FrameAdaptMode.AdaptImageFillFrame:
                    var size = ContentSize;
                    var fill = size.IsEmpty || size.Width <= 0 || size.Height <= 0
                        ? ZoomRange.DefaultValue
                        : Math.Max(size.Width / Width, size.Height / Height) / Math.Min(size.Width / Width, size.Height / Height);
                    Zoom = fill;
                    Panning = new Vector();
                    return;
                default:
                    Zoom = ZoomRange.DefaultValue;
                    Panning = new Vector();
                    return;
            }
        }

        public FrameState GetFrameState()
        {
            return new FrameState(Zoom, Panning, Resolution, ContentSize);
        }

        /// <summary>
        /// The camera showing the content at <paramref name="zoom"/> and <paramref name="panning"/>
        /// in a viewport of <paramref name="viewportSize"/> pixels; <paramref name="resolution"/> is
        /// the content units per pixel at zoom 1. The view maps content to viewport pixels (centre
        /// on centre), the projection maps viewport pixels to normalized device coordinates (y up).
        /// </summary>
        public virtual CompiledCamera ComputeCamera(double zoom, Vector panning, double resolution, Size viewportSize)
        {
            var view = Matrix3D.Identity;
            var center = ContentCenter;
            view.Translate(new Vector3D(-center.X, -center.Y, 0));
            if (resolution > 0 && zoom > 0)
            {
                var scale = zoom / resolution;
                view.Scale(new Vector3D(scale, scale, scale));
            }

            view.Translate(new Vector3D(panning.X, panning.Y, 0));

            var projection = Matrix3D.Identity;
            if (!viewportSize.IsEmpty && viewportSize.Width > 0 && viewportSize.Height > 0)
                projection.Scale(new Vector3D(2 / viewportSize.Width, -2 / viewportSize.Height, 1));

            return new CompiledCamera(view, projection);
        }

        /// <summary>The camera set, else the one of the current view.</summary>
        public CompiledCamera Camera
        {
            get { return _camera ?? ComputeCamera(Zoom, Panning, FitResolution, new Size(Width, Height)); }
            set { CompareSetRaiseProperty(ref _camera, value); }
        }

        public VisualizationInfoResult TryGetVisualizationInfo()
        {
            return MediaRoot == null ? null : new VisualizationInfoResult(Camera, new Rect(ContentSize));
        }

        /// <summary>True once a stored view state was applied to this frame.</summary>
        public bool IsRestoreApplied
        {
            get { return _isRestoreApplied; }
            protected set { CompareSetRaiseProperty(ref _isRestoreApplied, value); }
        }

        /// <summary>Tells listeners that what follows from size, zoom and content changed.</summary>
        protected void RaiseViewChanged()
        {
            RaisePropertyChanged(nameof(ContentSize));
            RaisePropertyChanged(nameof(Resolution));
            RaisePropertyChanged(nameof(Radius));
            if (_camera == null)
                RaisePropertyChanged(nameof(Camera));
        }

        #endregion

        #region Focus

        public IOwsFocusPoint FocusPoint => FocusPointCore;

        /// <summary>The focus point of the frame; none for frames without one.</summary>
        protected virtual IOwsFocusPoint FocusPointCore => null;

        /// <summary>None (identity) unless the frame shows a volume through a view transformation.</summary>
        public virtual Matrix3D EffectiveVolumeViewTransformation => Matrix3D.Identity;

        public SimpleRay3D DisplayFocus => _displayFocus;

        public virtual void SetDisplayFocus(SimpleRay3D displayFocus)
        {
            CompareSetRaiseProperty(ref _displayFocus, displayFocus, nameof(DisplayFocus));
        }

        /// <summary>Focuses the frame on <paramref name="position"/>, looking along the current direction.</summary>
        public virtual void SetPosition(Point3D position)
        {
            SetDisplayFocus(new SimpleRay3D(position, DisplayFocus.Direction));
        }

        #endregion

        #region Filters

        public IOwsReadOnlyList<IFilterChainElement> Filters { get; }

        public bool FilterChainDiffersFromDefault
        {
            get
            {
                var defaults = (GetDefaultFilterChain() ?? Enumerable.Empty<IOwsViewFilter>()).ToList();
                if (defaults.Count != _filters.Count)
                    return true;

                for (var i = 0; i < defaults.Count; i++)
                {
                    if (!_filters[i].Filter.IsEqualTo(defaults[i]))
                        return true;
                }

                return false;
            }
        }

        /// <summary>Filters may be added when none of them is in the chain already.</summary>
        public virtual bool CanAdd(IEnumerable<IOwsViewFilter> filters)
        {
            if (filters == null)
                return false;

            var list = filters.ToList();
            return list.All(filter => filter != null && !_filters.Any(element => ReferenceEquals(element.Filter, filter) || element.Filter.IsEqualTo(filter)));
        }

        public void Add(IEnumerable<IOwsViewFilter> filters)
        {
            if (filters == null)
                throw new ArgumentNullException(nameof(filters));

            Add(filters.Select(filter => (IFilterChainElement)new FilterChainElement(filter, filter.IsActive)).ToList());
        }

        public void Add(IEnumerable<IFilterChainElement> filters)
        {
            if (filters == null)
                throw new ArgumentNullException(nameof(filters));

            var added = filters.Where(element => element != null).ToList();
            _filters.AddRange(added);
            foreach (var element in added.Where(element => element.Filter != null))
            {
                element.Filter.ParametersChanged += OnFilterParametersChanged;
            }

            RaiseFiltersChanged();
        }

        /// <summary>
        /// A filter of the chain whose parameters changed gives the frame a new filtered image.
        /// </summary>
        private void OnFilterParametersChanged(object sender, EventArgs e)
        {
            if (_filters.Any(element => ReferenceEquals(element.Filter, sender)))
            {
                RaiseFiltersChanged();
            }
        }

        public void Remove(IEnumerable<IOwsViewFilter> filters)
        {
            if (filters == null)
                return;

            var toRemove = filters.Where(filter => filter != null).ToList();
            if (_filters.RemoveAll(element => toRemove.Any(filter => ReferenceEquals(element.Filter, filter))) > 0)
                RaiseFiltersChanged();
        }

        public void ClearFilters()
        {
            if (_filters.Count == 0)
                return;

            _filters.Clear();
            RaiseFiltersChanged();
        }

        /// <summary>A new list of the filters a fresh frame of this type shows (none by default).</summary>
        public virtual IEnumerable<IOwsViewFilter> GetDefaultFilterChain()
        {
            return new List<IOwsViewFilter>();
        }

        public void SetFilterChainToDefault()
        {
            _filters.Clear();
            Add((GetDefaultFilterChain() ?? Enumerable.Empty<IOwsViewFilter>()).Select(filter => (IFilterChainElement)new FilterChainElement(filter, filter.IsActive)).ToList());
        }

        private void RaiseFiltersChanged()
        {
            RaisePropertyChanged(nameof(Filters));
            RaisePropertyChanged(nameof(FilterChainDiffersFromDefault));
            OnFiltersChanged();
        }

        /// <summary>Called after filters were added to or removed from the chain.</summary>
        protected virtual void OnFiltersChanged()
        {
        }

        #endregion

        #region Annotations

        public IOwsReadOnlyList<IAnnotationModel> Annotations { get; }

        /// <summary>An annotation may be added once.</summary>
        public virtual bool CanAddAnnotation(IAnnotationModel annotationModel)
        {
            return annotationModel != null && !_annotations.Any(annotation => ReferenceEquals(annotation, annotationModel) || annotation.Guid == annotationModel.Guid);
        }

        public void AddAnnotation(IAnnotationModel annotationModel)
        {
            if (annotationModel == null)
                throw new ArgumentNullException(nameof(annotationModel));
            if (!CanAddAnnotation(annotationModel))
                throw new InvalidOperationException($"{GetType().Name} cannot take the annotation {annotationModel.GetType().Name} ({annotationModel.Guid}).");

            _annotations.Add(annotationModel);
            RaisePropertyChanged(nameof(Annotations));
        }

        public bool RemoveAnnotation(IAnnotationModel annotationModel)
        {
            if (annotationModel == null || !_annotations.Remove(annotationModel))
                return false;

            RaisePropertyChanged(nameof(Annotations));
            return true;
        }

        #endregion

        #region Interaction

        public IInteraction Interaction => _interaction;

        /// <summary>A frame handles the neutral interaction; frame types add the ones they know.</summary>
        public virtual bool CanHandleInteraction(IInteraction interaction)
        {
            return interaction is NoSpecificInteraction;
        }

        /// <summary>
        /// Makes <paramref name="interaction"/> the frame's interaction; one the frame cannot handle
        /// (or none) leaves the frame neutral.
        /// </summary>
        public void SetInteraction(IInteraction interaction)
        {
            var newInteraction = interaction != null && CanHandleInteraction(interaction) ? interaction : new NoSpecificInteraction();
            var oldInteraction = _interaction;
            if (ReferenceEquals(oldInteraction, newInteraction))
                return;

            _interaction = newInteraction;
            InteractionChanged(oldInteraction, newInteraction);
            RaisePropertyChanged(nameof(Interaction));
        }

        /// <summary>Called after the interaction changed, before PropertyChanged is raised.</summary>
        protected virtual void InteractionChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
        }

        #endregion

        #region Copy and close

        /// <summary>
        /// Copies this frame's view onto <paramref name="target"/>: size and place, grayscale, zoom,
        /// panning, lengths and copies of the filters, plus what the frame types' copy maps add.
        /// </summary>
        public void CopyTo(IMediaFrameModel target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));

            if (target is MediaFrameBase frame)
                CopyMapper.Map<MediaFrameBase, MediaFrameBase>(this, frame);
            else
                CopyFrameSettings(this, target);
        }

        private static void CopyFrameSettings(IMediaFrameModel source, IMediaFrameModel target)
        {
            target.Width = source.Width;
            target.Height = source.Height;
            target.X = source.X;
            target.Y = source.Y;
            target.Padding = source.Padding;
            target.Brightness = source.Brightness;
            target.Contrast = source.Contrast;
            target.Gamma = source.Gamma;
            target.ApplyInversion = source.ApplyInversion;
            target.ApplyPseudoColors = source.ApplyPseudoColors;
            target.LengthUnit = source.LengthUnit;
            target.Zoom = source.Zoom;
            target.Panning = source.Panning;
            target.ClearFilters();
            target.Add(source.Filters.Select(element => (IFilterChainElement)new FilterChainElement(element.Filter.Copy(), element.IsActive)).ToList());
        }

        public event EventHandler ModelClosing;

        public virtual IEnumerable<QueryObjection> CanCloseQuery()
        {
            return QueryObjection.None;
        }

        public virtual void OnClosing()
        {
            ModelClosing?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnClosed()
        {
        }

        #endregion

        public override string ToString() => $"{GetType().Name} '{Title}' ({Guid})";
    }
}
