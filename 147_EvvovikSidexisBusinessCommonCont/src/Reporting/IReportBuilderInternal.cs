/*
 * Extends IReportBuilder with a settable context of the generic type TContext.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportBuilderInternal<TContext> : IReportBuilder
    {
        TContext Context { get; set; }
    }
}
