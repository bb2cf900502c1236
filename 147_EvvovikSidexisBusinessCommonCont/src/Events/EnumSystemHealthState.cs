/*
 * Health state numbered 1 to 3; zero is not a named member.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    public enum EnumSystemHealthState
    {
        Green = 1,
        Yellow = 2,
        Red = 3
    }
}
