using System.Windows;

namespace VelnoLin.Presentation.Common.Contracts.Behaviours
{
    /// <summary>
    /// A rule that adapts an element to the size available to it, applied when that size changes.
    /// </summary>
    public interface IVisualRule
    {
        void ApplyRule(Size newSize, object element);
    }
}
