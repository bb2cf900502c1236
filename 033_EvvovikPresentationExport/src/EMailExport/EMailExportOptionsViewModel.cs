/*
 * Exposes the e-mail export model's Anonymize flag to the options panel, reading and writing it
 * straight through the model. A listener watches the model's Anonymize property and re-raises the
 * change here, so changes made elsewhere also reach the bindings.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportOptionsViewModel : ViewModelBase, IEMailExportOptionsViewModel
    {
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private IEMailExportModel _model;

        public EMailExportOptionsViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
        }

        public bool Anonymize
        {
            get { return Model.Anonymize; }
            // No notification is raised here; it returns through the listener attached in the
            // Model setter.
            set { Model.Anonymize = value; }
        }

        public IEMailExportModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                {
                    // Detaches the previous model first, so an old model can no longer raise
                    // Anonymize on this view model.
                    _notifyPropertyChangedListener.Detach(_model);
                }
                _model = value;
                _notifyPropertyChangedListener.Attach<IEMailExportModel, bool>(_model, i => i.Anonymize, () =>
                {
                    RaisePropertyChanged(() => Anonymize);
                });
            }
        }
    }
}
