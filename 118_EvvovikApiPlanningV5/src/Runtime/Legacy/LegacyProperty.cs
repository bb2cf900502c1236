using System;
using System.Collections.Generic;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

#nullable enable
namespace Evvovik.Api.Planning.V5.Runtime.Legacy;

/// <summary>
/// Legacy property class
/// </summary>
public class LegacyProperty
{
    /// <summary>
    /// Sub-properties are built on first access to Props, so each property can nest further.
    /// </summary>
    private readonly Lazy<IEnumerable<LegacyProperty>> _props;

    internal LegacyProperty(LegacyMetadataProperty legacyMetadataProperty)
    {
        Key = legacyMetadataProperty.Key;
        Value = legacyMetadataProperty.Value;
        // Nested properties are built on first access of Props and then reused.
        _props = Lazy.Create(() => System.Linq.Enumerable.Select(legacyMetadataProperty.PropProps, metadataProperty => new LegacyProperty(metadataProperty)));
    }

    /// <summary>
    /// Key to identify the property
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// Value of the property
    /// </summary>
    public string Value { get; }

    /// <summary>
    /// Sub properties of the property
    /// </summary>
    public IEnumerable<LegacyProperty> Props => _props.Value;
}
