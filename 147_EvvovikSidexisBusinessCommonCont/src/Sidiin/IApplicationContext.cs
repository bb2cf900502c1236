/*
 * Turns on nullable annotations; the contract reports whether the current context is a Sidiin
 * application context.
 */
#nullable enable

namespace Evvovik.Sidexis.Business.Common.Contracts.Sidiin
{
    public interface IApplicationContext
    {
        bool IsSidiinApplicationContext { get; }
    }
}
