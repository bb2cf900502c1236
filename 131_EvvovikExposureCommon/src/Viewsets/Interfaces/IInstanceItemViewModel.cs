namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// An image slot of a viewset instance (an exposed viewset), which offers a context menu.
    /// </summary>
    public interface IInstanceItemViewModel : IRenderingItemViewModel
    {
        /// <summary>The viewset instance the slot belongs to.</summary>
        new IInstanceViewModel Parent { get; set; }

        /// <summary>Undoes the changes of the slot since it was loaded or saved.</summary>
        void Restore();

        /// <summary>
        /// Builds the slot's context menu; <paramref name="recreate"/> builds it anew when one exists.
        /// </summary>
        void GenerateContextMenu(object source, bool recreate);
    }
}
