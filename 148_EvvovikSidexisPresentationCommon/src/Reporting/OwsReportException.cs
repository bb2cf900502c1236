/*
 * Defines a report-specific exception derived from OwsBaseException, with a parameterless
 * constructor and one that passes a message to the base.
 */
#region Using Directives

using VelnoLin.Infrastructure.Core.Exceptions;

#endregion

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public class OwsReportException : OwsBaseException
    {
        #region Constructors

        public OwsReportException()
        {
        }

        public OwsReportException(string message) : base(message)
        {
        }

        #endregion
    }
}
