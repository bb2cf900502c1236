using System.Windows;
namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// An image slot of a viewset template being edited.
    /// </summary>
    public interface ITemplateItemViewModel : IInstanceItemViewModel
    {
        /// <summary>The template the slot belongs to.</summary>
        new ITemplateViewModel Parent { get; set; }

        /// <summary>The slot's place in template coordinates.</summary>
        new Rect Frame { get; set; }

        /// <summary>The slot's position in the acquisition order (1 is the first).</summary>
        new int OrderPosition { get; set; }

        /// <summary>Whether the dental chart of the slot can be used.</summary>
        bool IsOdontogramEnabled { get; set; }
    }
}
