/*
 * Key-value entry of legacy metadata that can hold nested entries; key and value are copied at
 * once, and nested entries are wrapped on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V4.Runtime.Legacy
{
    public class LegacyProperty
    {
        private readonly Lazy<IEnumerable<LegacyProperty>> _props;

        internal LegacyProperty(LegacyMetadataProperty legacyMetadataProperty)
        {
            Key = legacyMetadataProperty.Key;
            Value = legacyMetadataProperty.Value;
            // PropProps is not touched until Props is first read, and a null list would throw at
            // that point.
            _props = Lazy.Create(() => legacyMetadataProperty.PropProps.Select(metadataProperty => new LegacyProperty(metadataProperty)));
        }

        public string Key { get; private set; }

        public string Value { get; private set; }

        public IEnumerable<LegacyProperty> Props
        {
            get { return _props.Value; }
        }
    }
}
