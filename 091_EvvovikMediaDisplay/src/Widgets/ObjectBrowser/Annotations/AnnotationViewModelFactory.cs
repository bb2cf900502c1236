/*
 * Builds view models for a media frame's annotations. It keeps a fixed list of per-kind
 * registrations, finds the first one that accepts a given annotation model and calls its creator.
 * Each view model it creates gets two callbacks bound to the frame model: one removes its
 * annotation from the frame, and the other clears the selection flag on every other annotation in
 * the frame. The callbacks read the frame when they run, so they act on its current annotations,
 * not on those present when the view model was made.
 */
using System;
using VelnoLin.Tools.Extensions;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class AnnotationViewModelFactory
    {
        #region Fields

        /// <summary>
        /// The frame whose annotation collection the remove and deselect callbacks act on; the
        /// creator lambdas capture it through the instance.
        /// </summary>
        private readonly IMediaFrameModel _mediaFrameModel;
        private readonly IEnumerable<AnnotationViewModelRegistration> _viewModelRegistrations;

        #endregion

        #region Construction

        public AnnotationViewModelFactory(IMediaFrameModel mediaFrameModel)
        {
            _mediaFrameModel = mediaFrameModel;

            // Order matters: lookups take the first registration that accepts a model, so if a
            // model matches more than one entry, the earlier one wins.
            _viewModelRegistrations = new List<AnnotationViewModelRegistration>
            {
                new AnnotationViewModelRegistration(typeof(ILengthMeasurementModel), annotation =>
                {
                    // Both callbacks capture this same annotation object, so removing or selecting
                    // through the view model targets this one instance.
                    return new LengthMeasurementAnnotationViewModel
                    (
                        annotation as ILengthMeasurementModel,
                        () => _mediaFrameModel.RemoveAnnotation(annotation as ILengthMeasurementModel),
                        () => deselectAllAnnotationsExcept(annotation)
                    );
                }),
                new AnnotationViewModelRegistration(typeof(IAngleMeasurementModel), annotation =>
                {
                    return new AngleMeasurementAnnotationViewModel((annotation as IAngleMeasurementModel),
                        () => _mediaFrameModel.RemoveAnnotation(annotation as IAngleMeasurementModel),
                        () => deselectAllAnnotationsExcept(annotation));
                }),
                new AnnotationViewModelRegistration(typeof(IReferenceMeasurementModel), annotation =>
            {
                    return new ReferenceMeasurementAnnotationViewModel((annotation
                                                                        as
                                                                        IReferenceMeasurementModel),
                        () =>
                            _mediaFrameModel.RemoveAnnotation(annotation
                                                              as
                                                              IReferenceMeasurementModel),
                        () => deselectAllAnnotationsExcept(annotation));
                }),
                new AnnotationViewModelRegistration(typeof(IFreeLineDrawingAnnotationModel), annotation =>
                {
                    return new FreeLineDrawingAnnotationViewModel((annotation as IFreeLineDrawingAnnotationModel),
                        () => _mediaFrameModel.RemoveAnnotation(annotation as IFreeLineDrawingAnnotationModel),
                        () => deselectAllAnnotationsExcept(annotation));
                }),
                new AnnotationViewModelRegistration(typeof(IFreeTextAnnotationModel), annotation =>
                {
                    return new FreeTextAnnotationViewModel((annotation as IFreeTextAnnotationModel),
                         () => _mediaFrameModel.RemoveAnnotation(annotation as IFreeTextAnnotationModel),
                         () => deselectAllAnnotationsExcept(annotation));
                })
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false when no registration accepts the model.
        /// </summary>
        internal bool CanCreateViewModelFor(IAnnotationModel annotation) => _viewModelRegistrations.Any(annotationViewModelRegistration =>
            annotationViewModelRegistration.CanCreateViewModelFor(annotation));

        internal AnnotationViewModel ToAnnotationViewModel(IAnnotationModel annotationModel)
        {
            // Checking first raises this message for an unmatched model rather than the exception
            // First would throw on finding no match.
            if (!CanCreateViewModelFor(annotationModel)) throw new Exception("Cannot map annotation model to view model.");

            return _viewModelRegistrations.First(annotationViewModelRegistration =>
                annotationViewModelRegistration.CanCreateViewModelFor(annotationModel)).Create(annotationModel);
        }

        /// <summary>
        /// Inequality on the interface type compares references. The passed annotation keeps its
        /// current state, and every other annotation in the frame gets IsSelected set to false,
        /// whether or not it was selected. This method does not mark the passed annotation as
        /// selected.
        /// </summary>
        private void deselectAllAnnotationsExcept(IAnnotationModel annotationModel)
        {
            _mediaFrameModel.Annotations
                .Where(model => model != annotationModel)
                .ForEach(model => model.IsSelected = false);
        }

        #endregion
    }
}
