using System.Windows.Documents;
using System.Windows.Input;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// The print preview view.
    /// </summary>
    public interface IPrintMediaView
    {
        IPrintMediaViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// The print preview's view model: the document shown and the print and back commands.
    /// </summary>
    public interface IPrintMediaViewModel
    {
        IPrintMediaModel Model { get; set; }

        FixedDocumentSequence PrintDocument { get; }

        ICommand PrintCommand { get; }

        ICommand BackCommand { get; }
    }
}
