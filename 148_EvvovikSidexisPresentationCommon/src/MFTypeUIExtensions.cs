/*
 * Maps an MFType to an icon URI and an icon brush resource key through a private lookup of
 * IconResource entries, offered as extension methods on MFType. Both methods read the same static
 * dictionary and return an empty string when a type has no entry, so an unmapped type never
 * throws.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Presentation.Common
{
    public static class MFTypeUIExtensions
    {
        private class IconResource
        {
            private readonly string _iconBrushResourceKey;
            private readonly string _iconUri;

            public string IconUri
            {
                get
                {
                    return _iconUri;
                }
            }

            public string IconBrushResourceKey
            {
                get
                {
                    return _iconBrushResourceKey;
                }
            }
        }

        /// <summary>
        /// Shared by both lookups and keyed by MFType, so each type holds at most one icon entry.
        /// </summary>
        private static readonly IDictionary<MFType, IconResource> _iconLookup = new Dictionary<MFType, IconResource>();

        public static string ToIconUri(this MFType type)
        {
            IconResource icon;
            if (_iconLookup.TryGetValue(type, out icon))
            {
                return icon.IconUri;
            }
            
            return string.Empty;
        }

        public static string ToIconBrushResourceKey(this MFType type)
        {
            IconResource icon;
            if (_iconLookup.TryGetValue(type, out icon))
            {
                return icon.IconBrushResourceKey;
            }

            return string.Empty;
        }
    }
}
