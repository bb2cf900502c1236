/*
 * Event that publishes a list of media import items to subscribers for updating.
 */
using VelnoLin.Tools.Extensions.Events;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Business.Import.Contracts
{
    public class UpdateImportItemsEvent : OwsCompositePresentationEvent<IList<IMediaImportItem>>
    {
    }
}
