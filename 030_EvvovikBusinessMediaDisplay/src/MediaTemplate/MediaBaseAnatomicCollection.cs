// Copy of part 091's MediaBaseAnatomicCollection (Evvovik.MediaDisplay.MediaTemplate), which this assembly's layout templates use;
// 091 builds on this assembly and cannot be referenced from it.
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    internal class MediaBaseAnatomicCollection
    {
        private readonly Dictionary<string, AnatomicRegionGroup> _dict;
        private readonly List<IMediaFrameModel> _withoutAnatomicRegion;

        public MediaBaseAnatomicCollection()
        {
            _dict = new Dictionary<string, AnatomicRegionGroup>();
            _withoutAnatomicRegion = new List<IMediaFrameModel>();
        }

        /// <summary>
        /// All frames without a region count as one group, and that group is counted only when it
        /// holds at least one frame.
        /// </summary>
        internal int Count => _dict.Count + (_withoutAnatomicRegion.Count > 0 ? 1 : 0);

        internal void Add(IMediaFrameModel item)
        {
            // A frame with several regions is added to each of their groups, so it can appear in
            // more than one group.
            if (!item.MediaRoot.ClassicRegions.IsNullOrEmpty())
            {
                foreach (var anatomicRegion in item.MediaRoot.ClassicRegions)
                {
                    AnatomicRegionGroup entry;
                    if (_dict.TryGetValue(anatomicRegion, out entry))
                    {
                        entry.Add(item);
                    }
                    else
                    {
                        entry = new AnatomicRegionGroup();
                        entry.Add(item);
                        _dict.Add(anatomicRegion, entry);
                    }
                }
            }
            else
            {
                // A frame is added to the no-region list at most once.
                if (!_withoutAnatomicRegion.Contains(item))
                {
                    _withoutAnatomicRegion.Add(item);
                }
            }
        }

        /// <summary>
        /// Region groups come first, sorted ascending by LastCreationTimeStamp so the group with
        /// the oldest latest frame leads. The frames without a region always come last as a single
        /// group.
        /// </summary>
        internal List<List<IMediaFrameModel>> GenerateAnatomicRegionGroups()
        {
            var returnValue = new List<List<IMediaFrameModel>>();
            var dictValues = _dict.Values.ToList();
            dictValues.Sort((x1, x2) => DateTime.Compare(x1.LastCreationTimeStamp, x2.LastCreationTimeStamp));

            foreach (var anatomicRegionGroup in dictValues)
            {
                var itemsList = anatomicRegionGroup.Items.ToList();
                returnValue.Add(itemsList);
            }

            if (_withoutAnatomicRegion.Any())
            {
                // This is the internal list itself, not a copy, so a caller that changes it
                // changes this collection.
                returnValue.Add(_withoutAnatomicRegion);
            }

            return returnValue;
        }

        internal bool Contains(IMediaFrameModel item)
        {
            foreach (var keyValuePair in _dict)
            {
                if (keyValuePair.Value.Contains(item))
                {
                    return true;
                }
            }

            return _withoutAnatomicRegion.Contains(item);
        }

        internal bool Contains(IMediaBaseModel item)
        {
            foreach (var keyValuePair in _dict)
            {
                if (keyValuePair.Value.Contains(item))
                {
                    return true;
                }
            }

            // This matches frames whose MediaRoot is this very item, compared by reference on the
            // interface.
            return _withoutAnatomicRegion.Exists(i => i.MediaRoot == item);
        }

        internal void Remove(IMediaFrameModel item)
        {
            foreach (var keyValuePair in _dict.ToList())
            {
                if (keyValuePair.Value.Contains(item))
                {
                    keyValuePair.Value.Remove(item);
                    if (!keyValuePair.Value.Items.Any())
                    {
                        _dict.Remove(keyValuePair.Key);
                    }
                }
            }

            _withoutAnatomicRegion.Remove(item);
        }

        internal void Remove(IMediaBaseModel item)
        {
            foreach (var keyValuePair in _dict.ToList())
            {
                while (keyValuePair.Value.Contains(item))
                {
                    keyValuePair.Value.Remove(item);
                }

                if (!keyValuePair.Value.Items.Any())
                {
                    _dict.Remove(keyValuePair.Key);
                }
            }

            // FindAll takes a copy first, so removing items does not alter the list that ForEach
            // walks.
            _withoutAnatomicRegion.FindAll(i => i.MediaRoot == item).ForEach(i => _withoutAnatomicRegion.Remove(i));
        }
    }
}
