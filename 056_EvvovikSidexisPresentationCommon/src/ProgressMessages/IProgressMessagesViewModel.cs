using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages
{
    /// <summary>
    /// View model of the progress messages view: shows the operations running at the moment.
    /// </summary>
    public interface IProgressMessagesViewModel : IViewModel<IProgressMessagesModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// The operations running at the moment, newest last.
        /// </summary>
        IList<IProgressModel> CurrentProgresses { get; }
    }
}
