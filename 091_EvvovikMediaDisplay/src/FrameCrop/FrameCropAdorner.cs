/*
 * Adorns an element with a frame-crop overlay built from a data template found in that element's
 * resources.
 */
using System.Windows;
using Evvovik.MediaDisplay.Base;
using Evvovik.MediaDisplay.Resources;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls;
using Evvovik.MediaCompare.Resources;
using VelnoLin.Shell.Resources;
using VelnoLin.Presentation.Controls.Contracts;

namespace Evvovik.MediaDisplay.FrameCrop
{
    public class FrameCropAdorner : ElementAdorner
    {
        public FrameCropAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            // Lookup starts at the adorned element's resource chain; a missing key or a resource
            // that isn't a DataTemplate passes null.
            SetAdorningElement(adornedElement.TryFindResource("Sidexis_FrameCropTemplate") as DataTemplate);
        }
    }
}
