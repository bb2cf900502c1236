/*
 * Exception type deriving from OwsBaseException that adds no members.
 */
using VelnoLin.Infrastructure.Core.Exceptions;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public class ReportPageTooSmallException : OwsBaseException
    {
    }
}
