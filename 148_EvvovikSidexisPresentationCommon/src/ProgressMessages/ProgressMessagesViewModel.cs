using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Common;
using Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages;
using Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages;

namespace Evvovik.Sidexis.Presentation.Common.ProgressMessages
{
    /// <summary>
    /// View model of the <see cref="ProgressMessagesView"/>: hands on the running operations of its
    /// <see cref="IProgressMessagesModel"/> and tells the view whenever the model changes them.
    /// </summary>
    public class ProgressMessagesViewModel : ViewModelBase<IProgressMessagesModel>, IProgressMessagesViewModel
    {
        private const string CurrentProgressesName = "CurrentProgresses";

        public ProgressMessagesViewModel(IProgressMessagesModel model)
        {
            Model = model;
        }

        /// <inheritdoc />
        public IList<IProgressModel> CurrentProgresses
        {
            get
            {
                return Model != null ? Model.GetCurrentProgressesCopy() : new List<IProgressModel>();
            }
        }

        protected override void ModelChanged(IProgressMessagesModel oldModel, IProgressMessagesModel newModel)
        {
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }

            if (newModel != null)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
            }

            RaisePropertyChanged(CurrentProgressesName);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model signals a changed list of operations under this name (or all properties).
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == CurrentProgressesName)
            {
                RaisePropertyChanged(CurrentProgressesName);
            }
        }
    }
}
