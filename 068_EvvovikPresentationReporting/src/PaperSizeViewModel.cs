/*
 * Wraps a PaperSize for display, exposing its Name as DisplayName; the model is fixed at
 * construction, so the value never changes.
 */
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting
{
    internal sealed class PaperSizeViewModel : NotifyPropertyChangedBase, IPaperSizeViewModel
    {
        public PaperSizeViewModel(PaperSize paperSize)
        {
            Model = paperSize;
        }

        public string DisplayName
        {
            get { return Model.Name; }
        }

        public PaperSize Model { get; }
    }
}
