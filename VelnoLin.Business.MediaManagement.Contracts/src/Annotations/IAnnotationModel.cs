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
    }
}
