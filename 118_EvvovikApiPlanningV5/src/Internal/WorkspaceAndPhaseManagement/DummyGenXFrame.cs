/*
 * Provides an IMediaFrameModel that carries only plain values: a media root, a per-instance Guid
 * and title, position and size, brightness, contrast, gamma, two display flags and an empty filter
 * list. The constructor fills these in, and the auto-properties then store whatever callers
 * assign, with no validation and no change notification. Apart from those values, the event
 * accessors, EffectiveVolumeViewTransformation, TryGetVisualizationInfo and IsRestoreApplied,
 * every member throws NotSupportedException. Callers can therefore use an instance as a
 * placeholder frame only as long as they stay within that small set of members.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;

namespace Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Every interface member that needs real frame behaviour (annotations, interaction, filters,
    /// coordinate mapping, camera, zoom and closing) throws NotSupportedException rather than doing
    /// any work.
    /// </summary>
    internal class DummyGenXFrame : IMediaFrameModel
    {
        /// <summary>
        /// No setter in this class raises this event, because all the settable values are
        /// auto-properties, so subscribers are never notified when those values change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is settable and is not checked against Accepts, which throws, so any media model,
        /// including null, can be stored here.
        /// </summary>
        public IMediaBaseModel MediaRoot { get; set; }


        /// <summary>
        /// This is get-only and assigned once in the constructor, so the same value identifies the
        /// instance for its whole lifetime.
        /// </summary>
        public Guid Guid { get; }

        public string Title { get; set; }

        /// <summary>
        /// X, Y, Width and Height are stored as given, because XRange, YRange, WidthRange and
        /// HeightRange all throw and no clamping applies.
        /// </summary>
        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// This is get-only, and every filter-mutating method below throws, so the list built in
        /// the constructor is the one callers always see.
        /// </summary>
        public IOwsReadOnlyList<IFilterChainElement> Filters { get; }

        public double Brightness { get; set; }

        public double Contrast { get; set; }

        public double Gamma { get; set; }

        public bool ApplyInversion { get; set; }

        public bool ApplyPseudoColors { get; set; }

        /// <summary>
        /// The frame shows the volume untransformed.
        /// </summary>
        public Matrix3D EffectiveVolumeViewTransformation => Matrix3D.Identity;

        public DummyGenXFrame(IMediaBaseModel mediaRoot)
        {
            MediaRoot = mediaRoot;
            // The Guid has to be assigned before Title, because the title interpolates it, for
            // example "Evvovik Api Planning DummyGenXFrame " followed by the new Guid.
            Guid = Guid.NewGuid();

            Title = $"Evvovik Api Planning DummyGenXFrame {Guid}";

            X = 0;
            Y = 0;
            Width = 0;
            Height = 0;

            // Brightness and Contrast start at 0 and Gamma at 1; these values are written
            // directly, without going through BrightnessRange, ContrastRange or GammaRange, which
            // throw.
            Brightness = 0;
            Contrast = 0;
            Gamma = 1;

            // The list receives an empty lambda as its change action, so a change to the list
            // triggers no further work in this frame.
            Filters = new ChangeActionList<IFilterChainElement>(() => { });

            // Subscribing a no-op handler means the PropertyChanged delegate is non-null from
            // construction onward.
            this.PropertyChanged += (sender, args) => { };
        }

        /// <summary>
        /// Reading this property throws, so callers cannot enumerate annotations even to find out
        /// that there are none.
        /// </summary>
        public IOwsReadOnlyList<IAnnotationModel> Annotations
        {
            get { throw new NotSupportedException(); }
        }

        public void AddAnnotation(IAnnotationModel annotationModel)
        {
            throw new NotSupportedException();
        }

        public bool CanAddAnnotation(IAnnotationModel annotationModel)
        {
            throw new NotSupportedException();
        }

        public bool RemoveAnnotation(IAnnotationModel annotationModel)
        {
            throw new NotSupportedException();
        }

        public IOwsFocusPoint FocusPoint
        {
            get { throw new NotSupportedException(); }
        }

        public SimpleRay3D DisplayFocus
        {
            get { throw new NotSupportedException(); }
        }

        public bool FilterChainDiffersFromDefault
        {
            get { throw new NotSupportedException(); }
        }

        public IInteraction Interaction
        {
            get { throw new NotSupportedException(); }
        }

        public bool CanHandleInteraction(IInteraction interaction)
        {
            throw new NotSupportedException();
        }

        public void SetInteraction(IInteraction interaction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// All of the filter chain operations, CanAdd, Add, Remove, ClearFilters and the
        /// default-chain members, throw instead of reporting or changing anything.
        /// </summary>
        public bool CanAdd(System.Collections.Generic.IEnumerable<IOwsViewFilter> filters)
        {
            throw new NotSupportedException();
        }

        public void Add(System.Collections.Generic.IEnumerable<IOwsViewFilter> filters)
        {
            throw new NotSupportedException();
        }

        public void Add(System.Collections.Generic.IEnumerable<IFilterChainElement> filters)
        {
            throw new NotSupportedException();
        }

        public void Remove(System.Collections.Generic.IEnumerable<IOwsViewFilter> filters)
        {
            throw new NotSupportedException();
        }
        public void ClearFilters()
        {
            throw new NotSupportedException();
        }

        public System.Collections.Generic.IEnumerable<IOwsViewFilter> GetDefaultFilterChain()
        {
            throw new NotSupportedException();
        }

        public void SetFilterChainToDefault()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// None of the four coordinate conversions between projection, content and frame space maps
        /// points; each throws for every input.
        /// </summary>
        public Point ProjectionToContent(Point3D p)
        {
            throw new NotSupportedException();
        }

        public Point3D ContentToProjection(Point3D p)
        {
            throw new NotSupportedException();
        }

        public Point FrameToContent(Point p)
        {
            throw new NotSupportedException();
        }

        public Point ContentToFrame(Point p)
        {
            throw new NotSupportedException();
        }

        public bool Accepts(IMediaBaseModel media)
        {
            throw new NotSupportedException();
        }

        public bool Accepts(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer mediaSummaryContainer)
        {
            throw new NotSupportedException();
        }

        public System.Collections.Generic.IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This returns null instead of throwing, so code that asks for visualization info gets an
        /// empty result rather than an exception.
        /// </summary>
        public VisualizationInfoResult TryGetVisualizationInfo()
        {
            return null;
        }

        public FrameState GetFrameState()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Computing a camera throws whatever the zoom, panning, resolution or viewport size, and
        /// the Camera property below throws as well.
        /// </summary>
        public CompiledCamera ComputeCamera(double zoom, Vector panning, double resolution, Size viewportSize)
        {
            throw new NotSupportedException();
        }

        public void SetDisplayFocus(SimpleRay3D displayFocus)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The bounded zoom and pan operations throw without reading their arguments, so neither
        /// the zoom factor nor the pixel offsets are ever checked against ZoomRange.
        /// </summary>
        public void SetBoundedZoom(double zoom)
        {
            throw new NotSupportedException();
        }

        public void BoundedZoomAt(double zoomFactor, Point zoomCenter)
        {
            throw new NotSupportedException();
        }

        public void SetBoundedPanning(Vector desiredPanning)
        {
            throw new NotSupportedException();
        }

        public void BoundedPan(double xPixels, double yPixels)
        {
            throw new NotSupportedException();
        }

        public void Adapt(FrameAdaptMode mode)
        {
            throw new NotSupportedException();
        }

        public void Crop(double left, double top, double right, double bottom)
        {
            throw new NotSupportedException();
        }
        public void CopyTo(IMediaFrameModel target)
        {
            throw new NotSupportedException();
        }

        public void SetPosition(Point3D position)
        {
            throw new NotSupportedException();
        }

        public System.Collections.Generic.IEnumerable<QueryObjection> CanCloseQuery()
        {
            throw new NotSupportedException();
        }

        public event EventHandler ModelClosing;

        public void OnClosing()
        {
            // The handler is copied into a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invocation.
            EventHandler handler = ModelClosing;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }

            // This line runs after any ModelClosing subscribers have been invoked, so they observe
            // the closing before the caller receives NotSupportedException.
            throw new NotSupportedException();
        }

        public void OnClosed()
        {
            throw new NotSupportedException();
        }

        public MixinContainer MixinContainer
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Both accessors throw, which means neither reading nor assigning Padding is possible.
        /// </summary>
        public int Padding
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public LengthUnit LengthUnit
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// All of the RangeWithDefault properties throw, so no range or default value can be read
        /// for contrast, brightness, gamma, size, position or zoom.
        /// </summary>
        public RangeWithDefault<double> ContrastRange
        {
            get { throw new NotSupportedException(); }
        }

        public RangeWithDefault<double> BrightnessRange
        {
            get { throw new NotSupportedException(); }
        }

        public RangeWithDefault<double> GammaRange
        {
            get { throw new NotSupportedException(); }
        }

        public LogicalUnit OriginalLengthUnit
        {
            get { throw new NotSupportedException(); }
        }

        public RangeWithDefault<double> WidthRange
        {
            get { throw new NotSupportedException(); }
        }

        public RangeWithDefault<double> HeightRange
        {
            get { throw new NotSupportedException(); }
        }

        public RangeWithDefault<double> XRange
        {
            get { throw new NotSupportedException(); }
        }

        public RangeWithDefault<double> YRange
        {
            get { throw new NotSupportedException(); }
        }

        public RangeWithDefault<double> ZoomRange
        {
            get { throw new NotSupportedException(); }
        }

        public CompiledCamera Camera
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public double Resolution
        {
            get { throw new NotSupportedException(); }
        }

        public Size ContentSize
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Zoom and Panning throw in both accessors, so the view state cannot be read or assigned
        /// through them.
        /// </summary>
        public double Zoom
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public double Radius
        {
            get { throw new NotSupportedException(); }
        }

        public Vector Panning
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// This is a constant false rather than a throwing accessor, so callers can query it
        /// safely.
        /// </summary>
        public bool IsRestoreApplied => false;

        public Func<IProgressSequence> ProgressSequenceFactory
        {
            get { throw new NotSupportedException(); }
        }
    }
}
