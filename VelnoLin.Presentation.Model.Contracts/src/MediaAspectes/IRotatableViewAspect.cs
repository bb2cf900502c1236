using System.Windows.Input;

namespace VelnoLin.Presentation.Model.Contracts.MediaAspectes
{
    /// <summary>
    /// A frame view that can be rotated in the view plane.
    /// </summary>
    public interface IRotatableViewAspect
    {
        /// <summary>
        /// Rotates the view by the angle (degrees) given as command parameter.
        /// </summary>
        ICommand RotateCommand { get; }
    }
}
