using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

#nullable enable
namespace Evvovik.Api.Planning.V5.Runtime.Legacy;

/// <summary>
/// Entry point of the wrapper tree over a deserialized LegacyMetadataScan.
/// </summary>
public class LegacyRoot
{
    private readonly Lazy<IEnumerable<LegacyProperty>> _props;

    private readonly Lazy<IEnumerable<LegacyComponent>> _components;

    private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

    /// <summary>
    /// Creates an instance of the <see cref="LegacyRoot"/> based on a <see cref="LegacyMetadataScan"/> instance.
    /// </summary>
    /// <param name="legacyMetadataScan">A deserialized <see cref="LegacyMetadataScan"/> instance.</param>
    internal LegacyRoot(LegacyMetadataScan legacyMetadataScan)
    {
        // Select is deferred, so every enumeration of Components creates new LegacyComponent
        // objects; the Lazy caches only the query.
        _components = Lazy.Create(() => legacyMetadataScan.Cn.Select(x => new LegacyComponent(x)));
        // Nested composites are wrapped the same way, one level at a time.
        _composites = Lazy.Create(() => legacyMetadataScan.Cs.Select(x => new LegacyComposite(x)));
        // The scan is captured by the closures, so it stays referenced for the lifetime of this
        // root.
        _props = Lazy.Create(() => legacyMetadataScan.Props.Select(x => new LegacyProperty(x)));
    }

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
