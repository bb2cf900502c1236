using System.Collections.Generic;
using VelnoLin.Tools.Commands.Contracts;

namespace VelnoLin.Tools.Commands
{
    /// <summary>
    /// Hands a single command to the command manager's calls that take several.
    /// </summary>
    public static class OwsCommandExtensions
    {
        public static IEnumerable<IOwsCommand> AsEnumerable(this IOwsCommand command)
        {
            yield return command;
        }
    }
}
