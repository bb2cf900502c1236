using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An annotation drawn in a colour the user can change.
    /// </summary>
    public interface IContainsColor
    {
        Color Color { get; set; }
    }
}
