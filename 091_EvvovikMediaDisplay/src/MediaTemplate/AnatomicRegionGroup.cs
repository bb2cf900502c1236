/*
 * Groups media frames in a list kept ascending by their root's creation time, so the newest frame
 * sits last; frames can be found or removed either directly or through the root media they wrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.MediaDisplay.MediaTemplate
{
	internal class AnatomicRegionGroup
	{
        internal DateTime LastCreationTimeStamp
		{
			get
			{
                if (this._items.Count > 0)
                {
                    return this._items.Last().MediaRoot.CreationTimeStamp;
                }
				// An empty group reports DateTime.MinValue.
				return DateTime.MinValue;
			}
		}

		internal IEnumerable<IMediaFrameModel> Items => this._items;

		internal bool Contains(IMediaFrameModel item)
		{
			return this._items.Contains(item);
		}

		internal bool Contains(IMediaBaseModel item)
		{
			return this._items.Any(x => x.MediaRoot == item);
		}

		internal bool Remove(IMediaFrameModel item)
		{
			return this._items.Remove(item);
		}

		internal bool Remove(IMediaBaseModel item)
		{
            // FirstOrDefault pulls only the first match, so at most one frame wrapping this root
            // is removed; with no match it yields false.
            return _items.Where(x => x.MediaRoot ==  item).Select(x => _items.Remove(x)).FirstOrDefault();
        }

		internal void Add(IMediaFrameModel item)
		{
			this._items.Add(item);
			if (this._items.Count > 1)
			{
				// List.Sort is unstable, so frames with equal timestamps may change relative
				// order.
				this._items.Sort((x1, x2) => DateTime.Compare(x1.MediaRoot.CreationTimeStamp, x2.MediaRoot.CreationTimeStamp));
			}
		}

		public AnatomicRegionGroup()
		{
			this._items = new List<IMediaFrameModel>();
		}

		private readonly List<IMediaFrameModel> _items;
    }
}
