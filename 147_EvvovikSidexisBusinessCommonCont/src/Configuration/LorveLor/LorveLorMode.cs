/*
 * Operating modes; NotConfigured is value 0 and therefore the default of an unset field.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.LorveLor
{
    public enum LorveLorMode
    {
        NotConfigured,
        Normal,
        Simulation,
        Off
    }
}
