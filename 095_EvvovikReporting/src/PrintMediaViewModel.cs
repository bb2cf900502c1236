/*
 * Connects a print model to its view and reports the model's document for display. Its print and
 * back commands pass their work to the model, and whether they are enabled comes from the model.
 * Assigning Model moves the change subscription to the new instance, so a later change to that
 * model's PrintDocument refreshes the exposed PrintDocument and the print command's enabled state.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using System;
using System.Windows.Documents;
using System.Windows.Input;

namespace Evvovik.Reporting
{
    public sealed class PrintMediaViewModel : ViewModelBase
    {
		private readonly INotifyPropertyChangedTalkThroughListener _listener = new NotifyPropertyChangedTalkThroughListener();

		private PrintMediaModel _model = null;

		public PrintMediaViewModel()
		{
			_print = new OwsUICommand(PrintAction, CanPrintAction);
			_back = new OwsUICommand(BackAction, CanBackAction);
		}

		public FixedDocumentSequence PrintDocument => Model?.PrintDocument;

		private readonly ICommand _print = null;
		public ICommand PrintCommand => _print;

		private readonly ICommand _back = null;
		public ICommand BackCommand => _back;

		public PrintMediaModel Model
		{
			get => _model;
			set
			{
				// Reassigning the same instance returns early, which avoids a second subscription
				// and redundant notifications.
				if (_model == value) return;
				if (_model != null)
				{
					// Removes the old model's subscription first, so a replaced model no longer
					// triggers refreshes here.
					_listener.DetachAll();
				}
				_model = value;
				if (_model != null)
				{
					_listener.Attach(_model, model => model.PrintDocument, PrintActionToAttach);
				}
				RaisePropertyChanged(nameof(Model));
				// Called directly because swapping models changes PrintDocument without the new
				// model raising any change event.
				PrintActionToAttach();
				BackCommand.Cast<OwsUICommand>().RaiseCanExecuteChanged();
			}
		}

		private void PrintActionToAttach()
		{
			RaisePropertyChanged(nameof(PrintDocument));
			PrintCommand.Cast<OwsUICommand>().RaiseCanExecuteChanged();
		}

		private void PrintAction() => Model?.RenderPrintDocument();
		private Boolean CanPrintAction() => Model != null && Model.CanRenderPrintDocument();

		private void BackAction() => Model?.Finish();
		private Boolean CanBackAction() => Model?.CanFinish() ?? false;
    }
}
