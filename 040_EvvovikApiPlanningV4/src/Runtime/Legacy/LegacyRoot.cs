/*
 * Entry point to a legacy metadata scan. It exposes the scan's top-level properties, components
 * (from Cn) and composites (from Cs) as lazily built wrapper lists. Nothing from the scan is read
 * until one of the three properties is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V4.Runtime.Legacy
{
    public class LegacyRoot
    {
        private readonly Lazy<IEnumerable<LegacyProperty>> _props;

        private readonly Lazy<IEnumerable<LegacyComponent>> _components;

        private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

        internal LegacyRoot(LegacyMetadataScan legacyMetadataScan)
        {
            // Each list is built at most once. An exception thrown by a factory is cached by Lazy
            // and rethrown on later reads.
            _props = Lazy.Create(() => legacyMetadataScan.Props.Select(legacyMetadataProperty => new LegacyProperty(legacyMetadataProperty)));
            _components = Lazy.Create(() => legacyMetadataScan.Cn.Select(legacyMetadataComponent => new LegacyComponent(legacyMetadataComponent)));
            _composites = Lazy.Create(() => legacyMetadataScan.Cs.Select(legacyMetadataComposite => new LegacyComposite(legacyMetadataComposite)));
        }

        public IEnumerable<LegacyProperty> Props
        {
            get { return _props.Value; }
        }

        public IEnumerable<LegacyComponent> Components
        {
            get { return _components.Value; }
        }

        public IEnumerable<LegacyComposite> Composites
        {
            get { return _composites.Value; }
        }
    }
}
