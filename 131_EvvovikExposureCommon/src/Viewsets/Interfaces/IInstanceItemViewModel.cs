namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// An image slot of a viewset instance (an exposed viewset), which offers a context menu.
    /// </summary>
    public interface IInstanceItemViewModel : IRenderingItemViewModel
    {
        /// <summary>
        /// Builds the slot's context menu; <paramref name="recreate"/> builds it anew when one exists.
        /// </summary>
        void GenerateContextMenu(object source, bool recreate);
    }
}
