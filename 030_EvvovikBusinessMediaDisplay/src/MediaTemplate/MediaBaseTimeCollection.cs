// Copy of part 091's MediaBaseTimeCollection (Evvovik.MediaDisplay.MediaTemplate), which this assembly's layout templates use;
// 091 builds on this assembly and cannot be referenced from it.
namespace Evvovik.Business.MediaDisplay.MediaTemplate;

using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

/// <summary>
/// Collects frames and splits them into one group of type T per creation day, newest day first.
/// </summary>
internal class MediaBaseTimeCollection<T>
    where T : IMediaBaseModelCollection, new()
{
    private readonly List<IMediaFrameModel> _items;

    public MediaBaseTimeCollection()
    {
        _items = new List<IMediaFrameModel>();
    }

    /// <summary>
    /// Number of distinct creation days, using the same key as GenerateTimeGroups, so it equals the
    /// number of groups produced.
    /// </summary>
    internal int Count
    {
        get
        {
            var groupKeys = new List<int>();

            foreach (var item in _items)
            {
                var creationTimeStamp = item.MediaRoot.CreationTimeStamp;
                var createTimeSpan = TimeSpan.FromTicks(creationTimeStamp.Ticks);
                // Days since DateTime.MinValue, negated so an ascending key sort puts the latest
                // day first; e.g. day 738000 becomes key -738000 and sorts before -737999.
                var groupKey = -createTimeSpan.Days;

                // only unique key required
                if (groupKeys.Contains(groupKey))
                    continue;

                groupKeys.Add(groupKey);
            }

            return groupKeys.Count;
        }
    }
    
    /// <summary>
    /// Duplicate frames are ignored, so a frame lands in one group only once.
    /// </summary>
    internal void Add(IMediaFrameModel item)
    {
        if (_items.Contains(item))
            return;

        _items.Add(item);
    }

    /// <summary>
    /// Returns an empty list when no frames were added; frames within a group keep their insertion
    /// order.
    /// </summary>
    internal List<T> GenerateTimeGroups()
    {
        var collections = new Dictionary<int, T>();

        foreach (var item in _items)
        {
            var creationTimeStamp = item.MediaRoot.CreationTimeStamp;
            var createTimeSpan = TimeSpan.FromTicks(creationTimeStamp.Ticks);
            var groupKey = -createTimeSpan.Days;

            if (!collections.TryGetValue(groupKey, out var mediaGroup))
            {
                mediaGroup = new T();
                collections.Add(groupKey, mediaGroup);
            }

            mediaGroup.Add(item);
        }

        var keyList = collections.Keys.ToList();
        keyList.Sort();

        var result = new List<T>();

        foreach (var key in keyList)
        {
            result.Add(collections[key]);
        }

        return result;
    }

    internal bool Contains(IMediaFrameModel mediaFrameModel) => _items.Contains(mediaFrameModel);

    /// <summary>
    /// Matches by reference on MediaRoot, so every frame of the same media counts.
    /// </summary>
    internal bool Contains(IMediaBaseModel mediaBaseModel) => _items.Any(x => x.MediaRoot == mediaBaseModel);

    internal void Remove(IMediaFrameModel mediaFrameModel) => _items.Remove(mediaFrameModel);

    /// <summary>
    /// Copies the matches first because removing while enumerating _items would throw.
    /// </summary>
    internal void Remove(IMediaBaseModel mediaBaseModel)
    {
        var itemsToRemove = _items.Where(x => x.MediaRoot == mediaBaseModel).ToList();

        foreach (var item in itemsToRemove)
        {
            _items.Remove(item);
        }
    }
}
