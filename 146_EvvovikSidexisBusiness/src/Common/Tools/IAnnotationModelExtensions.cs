using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Annotations;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    public static class IAnnotationModelExtensions
    {
        #region Public Functions

        /// <summary>Gets a value indicating whether this instance is a user defined annotation.</summary>
        public static bool IsUserDefinedAnnotation(this IAnnotationModel annotationModel)
        {
            // These are the measurement and drawing types a user creates. Any other model,
            // including null, gives false.
            return annotationModel is ILengthMeasurementModel
                   || annotationModel is IReferenceMeasurementModel
                   || annotationModel is IAngleMeasurementModel
                   || annotationModel is IFreeLineDrawingAnnotationModel
                   || annotationModel is IFreeTextAnnotationModel;
        }

        /// <summary>Gets a value indicating whether the annotation is meant to be displayed as a position guide.</summary>
        public static bool IsPositionGuideAnnotation(this IAnnotationModel annotationModel)
        {
            // These are concrete classes, not interfaces, so only these types and their subclasses
            // count as guides. A type may match neither check.
            return annotationModel is FocusPointAnnotationModel
                || annotationModel is RectangleAnnotationModel
                || annotationModel is PanoramaCurveAnnotationModel
                || annotationModel is FreeHandAnnotationModel
                || annotationModel is ScaleAnnotationModel;
        }

        #endregion
    }
}
