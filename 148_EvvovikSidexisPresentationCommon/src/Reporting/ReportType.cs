/*
 * Unspecified is the zero default; SingleImageReport is the only concrete report kind.
 */
namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public enum ReportType { Unspecified, SingleImageReport }
}
