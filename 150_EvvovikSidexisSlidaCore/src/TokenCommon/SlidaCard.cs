/*
 * Returns cardId only when IsNotNullOrEmpty holds for it and it is external or
 * reportInternalIdIfExternalIsMissing allows it. Otherwise the result is an empty string.
 */
using Evvovik.Sidexis.SlidaCore.Extensions;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class SlidaCard
    {
        public static string GetSlidaCompliantCardId(string cardId, bool isCardIdExternal, bool reportInternalIdIfExternalIsMissing)
        {
            return cardId.IsNotNullOrEmpty() && (isCardIdExternal || reportInternalIdIfExternalIsMissing)
                ? cardId
                : string.Empty;
        }
    }
}
