/*
 * Provides shared helpers for 3D layout providers. It reports minimum frame sizes from shared
 * properties and resolves the focus point line thickness from a presentation configuration that is
 * loaded once and then cached. That thickness is used both to check whether a frame's focus point
 * annotation is out of date and to update it. It also adds annotations to frames only when the
 * host accepts them, and builds rectangle annotations bound to a slice projection.
 */
#region namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts;

#endregion

namespace Evvovik.Imaging3D.LayoutProviders
{
    /// <summary>
    ///     Helper for creating new Imaging3DLayouts
    /// </summary>
    public abstract class LayoutProviderBase
    {
        #region imports

        protected readonly ISidexisMediaFrameFactory FrameFactory;
        readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        /// <summary>
        /// Cached configuration; null means it has not been loaded yet, so the first call to
        /// GetConfiguredFocusPointLineThickness loads it and later calls reuse it.
        /// </summary>
        private PresentationConfiguration _presentationConfiguration;

        #endregion

        #region public methods

        public double MinWidth
        {
            get { return SharedProperties.MinMediaFrameWidth; }
        }

        public double MinHeight
        {
            get { return SharedProperties.MinMediaFrameHeight; }
        }

        protected double GetConfiguredFocusPointLineThickness()
        {
            if (_presentationConfiguration == null)
            {
                // The station-specific configuration is tried first, then the global one, then a
                // default instance, so the field is never null after this block.
                _presentationConfiguration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<PresentationConfiguration>();
                _presentationConfiguration = _presentationConfiguration ?? _categorizedConfiguration.LoadGlobalConfigurationFor<PresentationConfiguration>() ?? new PresentationConfiguration();
            }

            // A zero or negative configured thickness falls back to 1; for example, a configured 0
            // yields 1 and a configured 2.5 yields 2.5.
            return (_presentationConfiguration.FocusPointLineThickness > 0) ? _presentationConfiguration.FocusPointLineThickness : 1;
        }

        protected bool FocusPointLineThicknessUpdateNecessary(IMediaFrameVolProjection mediaFrameRepresentative)
        {
            var configuredThicknes = GetConfiguredFocusPointLineThickness();
            var annotations = mediaFrameRepresentative.Annotations.OfType<FocusPointAnnotationModel>();
            var focusPointAnnotation = annotations.FirstOrDefault();

            // True when the frame has no focus point annotation at all, or when its thickness
            // differs from the configured value by 0.001 or more.
            return focusPointAnnotation == null || EqualDouble(focusPointAnnotation.FocusPointLineThickness, configuredThicknes) == false;
        }

        protected virtual void UpdateFocuspointLineThicknessForAnnotations(IOwsReadOnlyList<IAnnotationModel> mediaFrameAnnotations)
        {
            var focusPointLineThickness = GetConfiguredFocusPointLineThickness();
            // The interactor line is drawn one unit wider than the focus line; for example, a
            // thickness of 2 gives an interactor thickness of 3.
            var interactorLineThickness = focusPointLineThickness + 1;
            var annotations = mediaFrameAnnotations.OfType<FocusPointAnnotationModel>();
            var focusPointAnnotation = annotations.FirstOrDefault();
            // Only the first focus point annotation is updated, and lists without one are left
            // unchanged.
            if (focusPointAnnotation != null)
            {
                focusPointAnnotation.FocusPointLineThickness = focusPointLineThickness;
                focusPointAnnotation.FocusPointInteractorLineThickness = interactorLineThickness;
            }
        }

        protected void TryAddAnnotation(IAnnotationHost annotableMediaFrame, IAnnotationModel annotation)
        {
            // A null host, a null annotation or a refused annotation is skipped without an error.
            if (annotableMediaFrame != null && annotation != null && annotableMediaFrame.CanAddAnnotation(annotation))
            {
                annotableMediaFrame.AddAnnotation(annotation);
            }
        }

        protected void TryAddAnnotation(IEnumerable<IAnnotationHost> annotableMediaFrames, Func<IAnnotationModel> annotationProvider)
        {
            // The provider is invoked once per host, so a provider that returns a new model on
            // each call gives every host its own annotation instance.
            annotableMediaFrames.ForEach(i => TryAddAnnotation(i, annotationProvider()));
        }

        protected RectangleAnnotationModel CreateRectangleAnnotationModel(IMediaFrameVolSliceProjection mediaFrameVolSliceProjection, RectangleAnnotationAppearance rectangleAnnotationAppearance)
        {
            // Defaults to a solid line with a thickness of 1.
            return CreateRectangleAnnotationModel(mediaFrameVolSliceProjection, rectangleAnnotationAppearance, DashStyles.Solid, 1);
        }

        protected RectangleAnnotationModel CreateRectangleAnnotationModel(IMediaFrameVolSliceProjection mediaFrameVolSliceProjection, RectangleAnnotationAppearance appearance, DashStyle style, double thickness)
        {
            var result = new RectangleAnnotationModel(mediaFrameVolSliceProjection.Guid, mediaFrameVolSliceProjection.Slice, appearance);
            result.Style = style;
            result.Thickness = thickness;
            return result;
        }

        #endregion

        #region private methods

        private static bool EqualDouble(double double1, double double2)
        {
            // Absolute values are compared, so 2 and -2 count as equal, as do 1.0 and 1.0005.
            return Math.Abs(Math.Abs(double1) - Math.Abs(double2)) < 0.001;
        }

        #endregion
    }
}
