using System.Collections.ObjectModel;
using VelnoLin.Business.Model.Contracts;
using System.ComponentModel;
using System.Windows;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// One image slot of a rendered viewset.
    /// </summary>
    public interface IRenderingItemViewModel : INotifyPropertyChanged
    {
        /// <summary>The viewset the slot belongs to.</summary>
        IRenderingViewModel Parent { get; set; }

        /// <summary>The slot's place in viewset coordinates.</summary>
        Rect Frame { get; }

        /// <summary>The slot's position in the acquisition order (1 is the first).</summary>
        int OrderPosition { get; }

        /// <summary>The anatomic regions the slot's image shows.</summary>
        ObservableCollection<IAnatomicRegion> AnatomicRegions { get; }

        /// <summary>Whether the slot can be selected.</summary>
        bool IsSelectable { get; set; }

        /// <summary>The shift of the slot on screen (e.g. when the viewset is fitted to its region of interest).</summary>
        Vector VisualOffset { get; set; }

        /// <summary>Whether the slot was changed since it was loaded or saved.</summary>
        bool IsModified { get; set; }

        /// <summary>The stacking order of the slot.</summary>
        int ZIndex { get; set; }

        void DragEnter(ViewsetItemView view, object data);

        void DragLeave(ViewsetItemView view, object data);

        void DragOver(ViewsetItemView view, object data);

        void Drop(ViewsetItemView view, object data);

        void GiveFeedback(ViewsetItemView view, object data);

        void MouseMove(ViewsetItemView view, object data);

        void PreviewMouseDown(ViewsetItemView view, object data);

        void QueryContinueDrag(ViewsetItemView view, object data);
    }
}
