using VelnoLin.Tools.Extensions.Events;
using System.Collections.Generic;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// Event that carries the current list of import items to the screens that show them.
    /// </summary>
    public class UpdateImportItemsEvent : OwsCompositePresentationEvent<IList<IMediaImportItem>>
    {
    }
}
