/*
 * Shared helpers for 3D layout providers. They read the configured focus-point line thickness and
 * check or update focus-point annotations against it. They add annotations to frames only when the
 * host accepts them, and build rectangle annotations bound to a slice frame. The configuration is
 * loaded on first use and cached in _presentationConfiguration, so later reads by the same
 * instance return the cached value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    public abstract class LayoutProviderBase
    {
        /// <summary>
        /// Tolerance for EqualDouble: thicknesses closer than 0.001 count as unchanged.
        /// </summary>
        private const double THICKNESS_EPSILON = 0.001;
        protected readonly ISidexisMediaFrameFactory FrameFactory;

        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        /// <summary>
        /// Null until GetConfiguredFocusPointLineThickness first runs, and not reset afterwards.
        /// </summary>
        private PresentationConfiguration _presentationConfiguration;

        protected LayoutProviderBase(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService,
            IOwsCategorizedConfiguration configuration)
        {
            FrameFactory = frameFactory;
            _categorizedConfiguration = configuration;
            // Lazy initialized
            _presentationConfiguration = null;
        }

        protected double GetConfiguredFocusPointLineThickness()
        {
            // Station-specific configuration wins, the global one is the fallback and a default
            // PresentationConfiguration the last resort, so the field is non-null after this
            // block.
            if (_presentationConfiguration == null)
            {
                _presentationConfiguration =
                    _categorizedConfiguration.LoadStationSpecificConfigurationFor<PresentationConfiguration>();
                if (_presentationConfiguration == null)
                    _presentationConfiguration =
                        _categorizedConfiguration.LoadGlobalConfigurationFor<PresentationConfiguration>() ??
                        new PresentationConfiguration();
            }

            // Zero or negative configured values fall back to 1.0; for example 0 gives 1.0 and 2.5
            // gives 2.5.
            return _presentationConfiguration.FocusPointLineThickness <= 0
                ? 1.0
                : _presentationConfiguration.FocusPointLineThickness;
        }

        /// <summary>
        /// Returns true when the frame has no FocusPointAnnotationModel or its line thickness
        /// differs from the configured one by 0.001 or more; for example 1.0005 against 1.0 returns
        /// false.
        /// </summary>
        protected bool FocusPointLineThicknessUpdateNecessary(IMediaFrameVolProjection mediaFrameRepresentative)
        {
            var configuredLineThickness = GetConfiguredFocusPointLineThickness();
            var focusPointModel = mediaFrameRepresentative.Annotations.OfType<FocusPointAnnotationModel>()
                .FirstOrDefault();
            if (focusPointModel != null && EqualDouble(focusPointModel.FocusPointLineThickness, configuredLineThickness))
                return false;
            return true;
        }

        protected virtual void UpdateFocuspointLineThicknessForAnnotations(
            IOwsReadOnlyList<IAnnotationModel> mediaFrameAnnotations)
        {
            var lineThickness = GetConfiguredFocusPointLineThickness();
            // The interactor line is always one unit thicker than the configured line, so 2.0
            // gives 3.0.
            var interactorThickness = lineThickness + 1.0;
            // Only the first FocusPointAnnotationModel is updated; any further ones keep their
            // values.
            var focusPointModel = mediaFrameAnnotations.OfType<FocusPointAnnotationModel>().FirstOrDefault();
            if (focusPointModel != null)
            {
                focusPointModel.FocusPointLineThickness = lineThickness;
                focusPointModel.FocusPointInteractorLineThickness = interactorThickness;
            }
        }

        protected void TryAddAnnotation(IAnnotationHost annotableMediaFrame, IAnnotationModel annotation)
        {
            // Skips without error when the host or annotation is null, or when the host refuses it
            // via CanAddAnnotation.
            if (annotableMediaFrame != null && annotation != null && annotableMediaFrame.CanAddAnnotation(annotation))
                annotableMediaFrame.AddAnnotation(annotation);
        }

        protected void TryAddAnnotation(IEnumerable<IAnnotationHost> annotableMediaFrames,
            Func<IAnnotationModel> annotationProvider)
        {
            // The provider is invoked once per host, so a provider that builds a new object per
            // call gives each host its own instance.
            annotableMediaFrames.ForEach(i => TryAddAnnotation(i, annotationProvider()));
        }

        private static bool EqualDouble(double first, double second)
        {
            // Compares magnitudes, so sign is ignored: -2.0 and 2.0 count as equal.
            return (System.Math.Abs(System.Math.Abs(first) - System.Math.Abs(second)) < THICKNESS_EPSILON);
        }

        protected RectangleAnnotationModel CreateRectangleAnnotationModel(
            IMediaFrameVolSliceProjection mediaFrameVolSliceProjection,
            RectangleAnnotationAppearance rectangleAnnotationAppearance)
        {
            // Defaults to a solid line of thickness 1.
            return CreateRectangleAnnotationModel(mediaFrameVolSliceProjection, rectangleAnnotationAppearance,
                DashStyles.Solid, 1D);
        }

        protected RectangleAnnotationModel CreateRectangleAnnotationModel(
            IMediaFrameVolSliceProjection mediaFrameVolSliceProjection,
            RectangleAnnotationAppearance appearance, DashStyle style, double thickness)
        {
            // The rectangle is tied to the slice frame through the frame's Guid and its current
            // Slice.
            var result =
                new RectangleAnnotationModel(mediaFrameVolSliceProjection.Guid, mediaFrameVolSliceProjection.Slice, appearance);
            result.Style = style;
            result.Thickness = thickness;
            return result;
        }
    }
}
