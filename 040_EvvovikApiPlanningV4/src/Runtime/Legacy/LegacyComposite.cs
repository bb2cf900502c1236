/*
 * Tree node over a legacy metadata composite, with its own properties, components (from Cn) and
 * child composites (from Cs). Each child list is built on first access, so a deep tree is wrapped
 * only as far as callers walk it. Repeated reads return the same wrapper instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V4.Runtime.Legacy
{
    public class LegacyComposite
    {
        private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

        private readonly Lazy<IEnumerable<LegacyComponent>> _components;

        private readonly Lazy<IEnumerable<LegacyProperty>> _props;

        internal LegacyComposite(LegacyMetadataComposite legacyMetadataComposite)
        {
            Name = legacyMetadataComposite.Name;
            _props = Lazy.Create(() => legacyMetadataComposite.Props.Select(legacyMetadataProperty => new LegacyProperty(legacyMetadataProperty)));
            _components = Lazy.Create(() => legacyMetadataComposite.Cn.Select(legacyMetadataComponent => new LegacyComponent(legacyMetadataComponent)));
            // Each nested composite defers its own children the same way, so constructing one
            // never recurses.
            _composites = Lazy.Create(() => legacyMetadataComposite.Cs.Select(metadataComposite => new LegacyComposite(metadataComposite)));
        }

        public string Name { get; private set; }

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
