/*
 * Raises property-change notifications and returns the current progress models as a list.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages
{
    public interface IProgressMessagesModel : INotifyPropertyChanged
    {
        IList<IProgressModel> GetCurrentProgressesCopy();
    }
}
