using System;
using System.Collections.Generic;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

#nullable enable
namespace Evvovik.Api.Planning.V5.Runtime.Legacy;

/// <summary>
/// Node of the metadata tree with a name, properties, components and nested composites; each list
/// is built only when first read.
/// </summary>
public class LegacyComposite
{
    /// <summary>
    /// Lazy so deep trees cost nothing until a caller walks them.
    /// </summary>
    private readonly Lazy<IEnumerable<LegacyProperty>> _props;

    private readonly Lazy<IEnumerable<LegacyComponent>> _components;

    private readonly Lazy<IEnumerable<LegacyComposite>> _composites;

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
