using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public abstract partial class SlidaTokenBase
    {
        /// <summary>
        /// Hands the derived token's field map to the base class, which reads and writes the
        /// fields through it.
        /// </summary>
        protected void InitializeBaseClass(List<TokenMapperEntry> propertyMap)
        {
            tokenPropertyMap = propertyMap;
        }
    }
}
