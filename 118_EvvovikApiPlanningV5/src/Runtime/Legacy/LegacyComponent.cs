using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V5.Runtime.Legacy
{
    using Evvovik.MediaStorage.ExternalLegacyMetadata;

    /// <summary>
    /// Legacy metadata component with its properties and blobs
    /// </summary>
    public class LegacyComponent
    {
        /// <summary>
        /// Name is read eagerly, while properties and blobs are wrapped only on first access.
        /// </summary>
        internal LegacyComponent(LegacyMetadataComponent legacyMetadataComponent)
        {
            Name = legacyMetadataComponent.Name;
            // The wrapped component stays referenced by these closures until each list has been
            // built.
            _props = Lazy.Create(() => legacyMetadataComponent.Props.Select(v => new LegacyProperty(v)));
            // Once built, the blob list is reused, so repeated enumeration returns the same
            // wrapper instances.
            _blobs = Lazy.Create(() => legacyMetadataComponent.Blobs.Select(v => new LegacyBlob(v)));
        }

        /// <summary>
        /// Gets the Name of Component
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the Legacy Properties
        /// </summary>
        public IEnumerable<LegacyProperty> Props => _props.Value;

        /// <summary>
        /// Gets the Blobs of Legacy
        /// </summary>
        public IEnumerable<LegacyBlob> Blobs => _blobs.Value;

        private readonly Lazy<IEnumerable<LegacyProperty>> _props;
        private readonly Lazy<IEnumerable<LegacyBlob>> _blobs;
    }
}
