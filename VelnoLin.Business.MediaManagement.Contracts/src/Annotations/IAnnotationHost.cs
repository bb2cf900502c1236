using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IAnnotationHost
    {
        /// <summary>
        /// This is a read-only view, and changes go through AddAnnotation and RemoveAnnotation.
        /// </summary>
        IOwsReadOnlyList<IAnnotationModel> Annotations { get; }

        void AddAnnotation(IAnnotationModel annotationModel);

        bool CanAddAnnotation(IAnnotationModel annotationModel);

        bool RemoveAnnotation(IAnnotationModel annotationModel);
    }
}
