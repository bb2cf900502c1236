/*
 * Wraps a LegacyMetadataComposite as a tree of legacy objects, copying its name at once and
 * wrapping its properties, components and nested composites only when they are first read.
 */
using System;
using System.Collections.Generic;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

#nullable enable
namespace Evvovik.Api.Planning.V5.Runtime.Legacy;

public class LegacyComposite
{
    private readonly Lazy<IEnumerable<LegacyProperty>> _props;

    private readonly Lazy<IEnumerable<LegacyComponent>> _components;

    private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

    internal LegacyComposite(LegacyMetadataComposite legacyMetadataComposite)
    {
        Name = legacyMetadataComposite.Name;
        // The factory returns a deferred Select query rather than a list, so each enumeration of
        // Props builds new LegacyProperty wrappers.
        _props = Lazy.Create(() => System.Linq.Enumerable.Select(legacyMetadataComposite.Props, legacyMetadataProperty => new LegacyProperty(legacyMetadataProperty)));
        _components = Lazy.Create(() => System.Linq.Enumerable.Select(legacyMetadataComposite.Cn, legacyMetadataComponent => new LegacyComponent(legacyMetadataComponent)));
        // Nested composites wrap one level at a time; deeper levels are built only when their own
        // Composites is read.
        _composites = Lazy.Create(() => System.Linq.Enumerable.Select(legacyMetadataComposite.Cs, metadataComposite => new LegacyComposite(metadataComposite)));
    }

    /// <summary>
    /// Name
    /// </summary>
    public string Name { get; private set; } = null!;

    /// <summary>
    /// Properties of the composite
    /// </summary>
    public IEnumerable<LegacyProperty> Props => _props.Value;

    /// <summary>
    /// Components of the composite
    /// </summary>
    public IEnumerable<LegacyComponent> Components => _components.Value;

    /// <summary>
    /// Sub composites of this composite
    /// </summary>
    public IEnumerable<LegacyComposite> Composites => _composites.Value;
}
