/*
 * Presents an IPrintMediaModel that can be replaced at runtime, exposing its print document and
 * Print and Back commands. The commands forward to whichever model is current and are disabled
 * while none is set. When the model's PrintDocument changes, the listener calls
 * PrintActionToAttach. That notifies the view and makes the Print button re-check whether
 * rendering is possible.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting
{
    public sealed class PrintMediaViewModel : ViewModelBase, IPrintMediaViewModel
    {
        private readonly INotifyPropertyChangedTalkThroughListener _listener;
        private IPrintMediaModel _model;

        public PrintMediaViewModel(INotifyPropertyChangedTalkThroughListener listener)
        {
            _listener = listener;
            // The lambdas read Model at call time, so the commands follow model changes without
            // being rebuilt.
            PrintCommand = new OwsUICommand(() => Model?.RenderPrintDocument(), () => Model != null && Model.CanRenderPrintDocument());
            BackCommand = new OwsUICommand(() => Model?.Finish(), () => Model != null && Model.CanFinish());
        }

        public FixedDocumentSequence PrintDocument
        {
            // Reads through Model, so a model must be set before this is bound.
            get { return Model.PrintDocument; }
        }

        public ICommand PrintCommand { get; }

        public ICommand BackCommand { get; }

        public IPrintMediaModel Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                {
                    return;
                }

                if (_model != null)
                {
                    // Detaches the previous model's subscriptions so that it no longer raises
                    // notifications here.
                    _listener.DetachAll();
                }

                _model = value;

                if (_model != null)
                {
                    _listener.Attach(_model, model => model.PrintDocument, PrintActionToAttach);
                }

                RaisePropertyChanged();
            }
        }

        private void PrintActionToAttach()
        {
            RaisePropertyChanged(nameof(PrintDocument));
            // Makes bound controls re-query CanRenderPrintDocument now that the document has
            // changed.
            PrintCommand.Cast<OwsUICommand>().RaiseCanExecuteChanged();
        }
    }
}
