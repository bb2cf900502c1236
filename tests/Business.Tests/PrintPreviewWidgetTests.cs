using Evvovik.Business.Reporting;
using VelnoLin.Shell.Widgets.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The print preview toolbar widgets of the reporting part (026). (Widgets with a print model can't be run
    /// here: the model's contract carries the preview document, a WPF type.)
    /// </summary>
    public class PrintPreviewWidgetTests
    {
        [Fact]
        public void ZoomOutWidget_WithoutPrintModel_CannotExecute()
        {
            var widget = new ZoomOutWidget(new WidgetCategoryModel());

            Assert.False(widget.CanExecute());
        }
    }
}
