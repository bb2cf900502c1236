using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A frame showing one media (its MediaRoot) with filters, camera, zoom and panning.
    /// </summary>
    public interface IMediaFrameModel : IIdentifyable, INotifyPropertyChanged, IClosable, IInteractionHost, IAnnotationHost, IMixinHost, IFilterHost
    {
        IMediaBaseModel MediaRoot { get; set; }

        string Title { get; set; }

        double X { get; set; }

        double Y { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        IOwsReadOnlyList<IFilterChainElement> Filters { get; }

        double Brightness { get; set; }

        double Contrast { get; set; }

        double Gamma { get; set; }

        bool ApplyInversion { get; set; }

        bool ApplyPseudoColors { get; set; }

        IOwsFocusPoint FocusPoint { get; }

        /// <summary>
        /// The transformation from volume to view coordinates the frame shows its content with
        /// (identity for frames that show no volume).
        /// </summary>
        Matrix3D EffectiveVolumeViewTransformation { get; }

        /// <summary>
        /// The point the frame is focused on and the direction it looks along there.
        /// </summary>
        SimpleRay3D DisplayFocus { get; }

        void SetDisplayFocus(SimpleRay3D displayFocus);

        bool FilterChainDiffersFromDefault { get; }

        bool CanAdd(IEnumerable<IOwsViewFilter> filters);

        void Add(IEnumerable<IOwsViewFilter> filters);

        void Add(IEnumerable<IFilterChainElement> filters);

        void Remove(IEnumerable<IOwsViewFilter> filters);

        void ClearFilters();

        IEnumerable<IOwsViewFilter> GetDefaultFilterChain();

        void SetFilterChainToDefault();

        Point ProjectionToContent(Point3D p);

        Point3D ContentToProjection(Point3D p);

        Point FrameToContent(Point p);

        Point ContentToFrame(Point p);

        bool Accepts(IMediaBaseModel media);

        bool Accepts(IMediaSummaryContainer mediaSummaryContainer);

        /// <summary>
        /// The memory setting media as this frame's MediaRoot costs.
        /// </summary>
        IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media);

        /// <summary>
        /// Null when the frame cannot tell.
        /// </summary>
        VisualizationInfoResult TryGetVisualizationInfo();

        FrameState GetFrameState();

        CompiledCamera ComputeCamera(double zoom, Vector panning, double resolution, Size viewportSize);

        void SetBoundedZoom(double zoom);

        void BoundedZoomAt(double zoomFactor, Point zoomCenter);

        void SetBoundedPanning(Vector desiredPanning);

        void BoundedPan(double xPixels, double yPixels);

        void Adapt(FrameAdaptMode mode);

        void Crop(double left, double top, double right, double bottom);

        void CopyTo(IMediaFrameModel target);

        void SetPosition(Point3D position);

        event EventHandler ModelClosing;

        int Padding { get; set; }

        LengthUnit LengthUnit { get; set; }

        /// <summary>
        /// The unit lengths of the media are given in before any calibration.
        /// </summary>
        LogicalUnit OriginalLengthUnit { get; }

        CompiledCamera Camera { get; set; }

        RangeWithDefault<double> ContrastRange { get; }

        RangeWithDefault<double> BrightnessRange { get; }

        RangeWithDefault<double> GammaRange { get; }

        RangeWithDefault<double> WidthRange { get; }

        RangeWithDefault<double> HeightRange { get; }

        RangeWithDefault<double> XRange { get; }

        RangeWithDefault<double> YRange { get; }

        RangeWithDefault<double> ZoomRange { get; }

        double Resolution { get; }

        Size ContentSize { get; }

        double Zoom { get; set; }

        double Radius { get; }

        Vector Panning { get; set; }

        bool IsRestoreApplied { get; }

        Func<IProgressSequence> ProgressSequenceFactory { get; }
    }
}
