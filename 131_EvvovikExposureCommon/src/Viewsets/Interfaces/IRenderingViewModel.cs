using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// A rendered viewset: its image slots inside the total size.
    /// </summary>
    public interface IRenderingViewModel : INotifyPropertyChanged
    {
        /// <summary>The image slots of the viewset.</summary>
        IReadOnlyList<IRenderingItemViewModel> ViewsetItems { get; }

        /// <summary>True if the layout itself or any single item is modified.</summary>
        bool IsViewsetModified { get; }

        /// <summary>Clears the modified flags of the items and of the layout.</summary>
        void ResetModifiedFlags();

        /// <summary>A slot starts being moved with the mouse.</summary>
        void StartMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data);

        /// <summary>A slot is being moved with the mouse.</summary>
        void Move(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data);

        /// <summary>The move of a slot ends.</summary>
        void StopMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data);
    }
}
