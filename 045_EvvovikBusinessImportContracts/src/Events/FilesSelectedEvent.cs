using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Resembles a return value from the file selection dialogs
    /// </summary>
    public class FilesSelectedEvent : OwsCompositePresentationEvent<IList<string>>
    { }
}
