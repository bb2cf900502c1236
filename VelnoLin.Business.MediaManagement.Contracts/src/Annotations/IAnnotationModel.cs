using System.ComponentModel;
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An annotation drawn on a frame.
    /// </summary>
    public interface IAnnotationModel : IIdentifyable, INotifyPropertyChanged
    {
        bool IsHidden { get; set; }

        /// <summary>
        /// True while the user has the annotation selected (for example to remove it).
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// A new annotation of the same kind and state with an identity of its own, e.g. to carry
        /// the annotation over to another frame.
        /// </summary>
        IAnnotationModel Copy();
    }
}
