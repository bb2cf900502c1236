/*
 * Lists initialization stages, from Undefined through component activation.
 */
namespace Evvovik.Api.Common.V2.Internal
{
    public enum InitializationStage
    {
        Undefined,
        Registration,
        WireComponents,
        ActivateComponents
    }
}
