/*
 * Returns an IReportDocument template for a type identifier and a style identifier.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportTemplateProvider
    {
        IReportDocument GetTemplate(object typeId, object styleId);
    }
}
