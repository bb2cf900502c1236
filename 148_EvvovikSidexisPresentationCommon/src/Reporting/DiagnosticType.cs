/*
 * Only one member, Unspecified, which is also the default zero value.
 */
namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public enum DiagnosticType { Unspecified }
}
