/*
 * Contract for a model that raises property-change notifications and returns a list of its current
 * progress items on request.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Evvovik.Business.Sidexis3GApp.Contracts
{
    public interface IProgressMessagesModel : INotifyPropertyChanged
    {
        IList<IProgressModel> GetCurrentProgressesCopy();
    }
}
