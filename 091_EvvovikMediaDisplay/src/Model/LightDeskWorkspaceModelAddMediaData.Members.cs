using System.Windows;

namespace Evvovik.MediaDisplay.Model
{
    internal sealed partial class LightDeskWorkspaceModelAddMediaData
    {
        /// <summary>Frames and placeholders are added with zero size.</summary>
        public bool IsCollapsed { get; set; }

        /// <summary>The add is part of restoring a light desk session.</summary>
        public bool IsLightDeskRestore { get; set; }

        /// <summary>An anchor was given for the add (the anchor is not the origin).</summary>
        public bool HasAnchor => Anchor != default(Point);

        /// <summary>
        /// The anchor is the centre of the added element, so the visible size is applied to move it to the top-left corner.
        /// </summary>
        public bool ApplyVisibleSize => CenteredAnchor;
    }
}
