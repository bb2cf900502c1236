using System;

namespace Evvovik.Api.AppServices.V4.Types.Media
{
    /// <summary>
    /// A viewset: its viewboxes in layout order.
    /// </summary>
    public class ViewsetInstanceInfo
    {
        public Guid Id { get; set; }

        public ViewboxInfo[] Viewboxes { get; set; } = new ViewboxInfo[0];
    }

    /// <summary>
    /// One box of a viewset and the image placed in it.
    /// </summary>
    public class ViewboxInfo
    {
        public Guid AssociatedImage { get; set; }
    }
}
