using System.Collections.Generic;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Applies the user inputs and converts the strings to the entities which they should represent
    /// </summary>
    public class StartImportRequestEvent : OwsCompositePresentationEvent<List<string>>
    { }
}
