/*
 * Read-only view over a legacy metadata component. The name is copied at once, while properties
 * and blobs are wrapped into LegacyProperty and LegacyBlob lists only on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V4.Runtime.Legacy
{
    public class LegacyComponent
    {
        private readonly Lazy<IEnumerable<LegacyBlob>> _blobs;

        private readonly Lazy<IEnumerable<LegacyProperty>> _props;

        internal LegacyComponent(LegacyMetadataComponent that)
        {
            Name = that.Name;
            // The lambdas capture the source component, and a null Props or Blobs fails only when
            // that list is first read.
            _props = Lazy.Create(() => that.Props.Select(legacyMetadataProperty => new LegacyProperty(legacyMetadataProperty)));
            _blobs = Lazy.Create(() => that.Blobs.Select(legacyMetadataBlob => new LegacyBlob(legacyMetadataBlob)));
        }

        public string Name { get; private set; }

        public IEnumerable<LegacyProperty> Props
        {
            get { return _props.Value; }
        }

        public IEnumerable<LegacyBlob> Blobs
        {
            get { return _blobs.Value; }
        }
    }
}
