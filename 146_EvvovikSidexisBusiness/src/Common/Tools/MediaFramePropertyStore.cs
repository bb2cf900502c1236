/*
 * Keeps a flat list of named values, each keyed by a media frame's Guid, so values can be saved
 * against one frame, moved to another frame and read back later. Saving and reading both find an
 * entry by matching its Guid and name. Because SaveRemainingProperty overwrites a match instead of
 * adding, it keeps at most one entry per frame and name.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Business.Common.Tools;

/// <summary>
///     This temporary property store is needed to transfer properties that are not mapped   
/// </summary>
internal class MediaFramePropertyStore
{
    #region Fields

    private readonly List<PropertyStoreElement> _properties;

    #endregion

    #region Constructor

    public MediaFramePropertyStore()
    {
        _properties = new List<PropertyStoreElement>();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Re-keys every entry whose Guid matches the source frame to the target frame's Guid. Entries
    /// already stored under the target are kept as they are, so one name can then exist twice for a
    /// frame, and lookups return whichever comes first in list order.
    /// </summary>
    public void TransferRemainingPropertyKey(IMediaFrameModel from, IMediaFrameModel to)
    {
        _properties.Where(propertyStoreElement => propertyStoreElement.MediaFrameGuid.Equals(from.Guid))
            .ForEach(propertyStoreElement => propertyStoreElement.ChangeFrameReference(to));
    }

    public void SaveRemainingProperty(IMediaFrameModel frame, string valueName, object value)
    {
        var propertyStoreElement = TryGetProperty(frame, valueName);
        if (propertyStoreElement is null)
        {
            _properties.Add(new PropertyStoreElement(frame, valueName, value));
        }
        else
        {
            propertyStoreElement.PropertyValue = value;
        }
    }

    public void RemoveRemainingPropertiesByName(string valueName)
    {
        // Removes entries with this name across all frames, not just one frame.
        _properties.RemoveAll(propertyStoreElement => propertyStoreElement.PropertyName == valueName);
    }

    public void RemoveAllRemainingProperties()
    {
        _properties.Clear();
    }

    /// <summary>
    /// Returns default(T), which is null or zero, when no entry matches; a stored value of another
    /// type makes the cast throw InvalidCastException.
    /// </summary>
    public T GetRemainingProperty<T>(IMediaFrameModel frame, string valueName)
    {
        var propertyStoreElement = TryGetProperty(frame, valueName);

        if (propertyStoreElement is not null)
        {
            return (T)propertyStoreElement.PropertyValue;
        }

        return default;
    }

    private PropertyStoreElement TryGetProperty(IMediaFrameModel frame, string valueName)
    {
        return _properties.FirstOrDefault(propertyStoreElement =>
            propertyStoreElement.MediaFrameGuid.Equals(frame.Guid) &&
            propertyStoreElement.PropertyName == valueName);
    }

    #endregion
}
