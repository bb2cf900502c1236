/*
 * Pairs an annotation model type with a factory that builds its view model. Models that derive
 * from or implement the registered type also match, and a null model never does.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class AnnotationViewModelRegistration
    {
        private readonly Type _annotationModelType;
        private readonly Func<IAnnotationModel, AnnotationViewModel> _factory;

        public AnnotationViewModelRegistration(Type annotationModelType, Func<IAnnotationModel, AnnotationViewModel> factory)
        {
            _annotationModelType = annotationModelType;
            _factory = factory;
        }

        public bool CanCreateViewModelFor(IAnnotationModel annotationModel)
        {
            return _annotationModelType.IsInstanceOfType(annotationModel);
        }

        public AnnotationViewModel Create(IAnnotationModel annotationModel)
        {
            // A mismatch throws here rather than handing the factory a model of the wrong type.
            if (!CanCreateViewModelFor(annotationModel))
            {
                throw new Exception("The given annotation model does not match the view model type.");
            }

            return _factory(annotationModel);
        }
    }
}
