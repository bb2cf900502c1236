using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Presentation.Printing.Registration
{
    /// <summary>
    /// Registers the application's one print service, so every print model and printer shares the printers and
    /// the current printer, and the XPS document creator of the print previews and jobs, and the printer driver's properties dialog.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.PresentationAndRendering, RestRole.Client, RestRole.Host)]
    public class PrintingBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IPrintService, PrintService>();
            container.RegisterSingletonInstance<IReportXpsDocumentCreator, ReportXpsDocumentCreator>();
            container.Register<IPrinterPropertiesDialogAdapter, PrinterPropertiesDialogAdapter>();
        }
    }
}
