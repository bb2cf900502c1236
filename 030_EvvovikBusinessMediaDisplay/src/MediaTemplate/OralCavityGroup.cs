// Copy of part 091's OralCavityGroup (Evvovik.MediaDisplay.MediaTemplate), which this assembly's layout templates use;
// 091 builds on this assembly and cannot be referenced from it.
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Groups frames by tooth region so they can be listed per jaw or in full anatomical order;
    /// frames without a region are kept apart and only listed last.
    /// </summary>
    internal class OralCavityGroup : IMediaBaseModelCollection
    {
        private readonly Dictionary<string, List<IMediaFrameModel>> _teeth;
        private readonly List<IMediaFrameModel> _withoutAnatomicRegion;

        public OralCavityGroup()
        {
            _teeth = new Dictionary<string, List<IMediaFrameModel>>();
            _withoutAnatomicRegion = new List<IMediaFrameModel>();
        }

        #region IMediaBaseModelCollection

        /// <summary>
        /// Explicit interface implementation forwards to the private Add, so callers outside the
        /// collection interface cannot add directly.
        /// </summary>
        void IMediaBaseModelCollection.Add(IMediaFrameModel item)
        {
            Add(item);
        }

        #endregion

        internal List<IMediaFrameModel> GetTopItems(bool addUnknownItems = false)
        {
            // Upper jaw from the patient's right to left, with each deciduous tooth placed next to
            // its permanent counterpart, for example 55 after 18 and 54 after 17.
            string[] anatomicRegionNames = new []
            {
                "18", "55", "17", "54", "16",
                "15", "14", "53", "13", "52", "12", "51", "11",
                "21", "61", "22", "62", "23", "63",
                "24", "25", "26", "64", "27", "65", "28"
            };

            var frames = new List<IMediaFrameModel>();
            GetTeethForAnatomicRegions(anatomicRegionNames, frames, addUnknownItems);
            return frames;
        }

        /// <summary>
        /// Interleaves upper and lower teeth column by column, so each upper tooth is followed by
        /// the lower teeth below it; frames without a region are always appended at the end.
        /// </summary>
        internal IList<IMediaFrameModel> GetAnatomicOrderedItems()
        {
            string[] anatomicRegionNames = new[]
            {
                "18", "55", "48", "85", "17", "54", "47", "84", "16", "46", "15", "45", "14", "44", "53", "13", "83", "43", "12", "52", "82", "42", "51", "11", "81", "41",
                "21", "61", "31", "71", "22", "62", "32", "72", "23", "63", "33", "73",
                "24", "34", "25", "35", "26", "36", "64", "27", "74", "37", "65", "28", "75", "38"
            };

            var anatomicRegionList = new List<string>();
            anatomicRegionList.AddRange(anatomicRegionNames);
            

            var frames = new List<IMediaFrameModel>();
            GetTeethForAnatomicRegions(anatomicRegionList, frames, true);
            return frames;
        }

        internal List<IMediaFrameModel> GetBottomItems(bool addUnknownItems = false)
        {
            // Lower jaw from right to left in the same interleaved permanent and deciduous order
            // as the upper list.
            string[] anatomicRegionNames = new[]
            {
                "48", "85", "47", "84", "46",
                "45", "44", "83", "43", "82", "42", "81", "41", "31", "71", "32", "72", "33", "73",
                "34", "35", "36",
                "74", "37", "75", "38"
            };

            var frames = new List<IMediaFrameModel>();
            GetTeethForAnatomicRegions(anatomicRegionNames, frames, addUnknownItems);
            return frames;
        }

        #region Private_Methods

        /// <summary>
        /// Add item to the internal dictionary collection. It searches for existing IList and adds <paramref name="item"/> or
        /// creates new IList instance and adds the item as the first one.
        /// </summary>
        /// <param name="item"></param>
        private void Add(IMediaFrameModel item)
        {
            // A frame with a null or empty region list cannot be indexed by tooth, so it goes to
            // the unknown list once and nowhere else.
            if (item.MediaRoot.ClassicRegions.IsNullOrEmpty())
            {
                if (!_withoutAnatomicRegion.Contains(item))
                    _withoutAnatomicRegion.Add(item);
                return;
            }
            // A frame covering several regions is stored under each of them; the callers remove
            // duplicates by Guid when building the lists.
            foreach (var regionName in item.MediaRoot.ClassicRegions)
            {
                List<IMediaFrameModel> modelists;
                if (_teeth.TryGetValue(regionName, out modelists))
                {
                    if (!modelists.Contains(item))
                        modelists.Add(item);
                }
                else
                {
                    modelists = new List<IMediaFrameModel> {item};
                    _teeth.Add(regionName, modelists);
                }
            }
        }

        /// <summary>
        /// Returns all MediaFrameModels which are not contained in <paramref name="modelsToExcept"/>.
        /// </summary>
        /// <param name="modelsToExcept">The MediaFrameModels to exclude</param>
        private IEnumerable<IMediaFrameModel> GetAllMediaFrameModelsExcept(IEnumerable<IMediaFrameModel> modelsToExcept) 
        {
            // Materialised once so the enumeration is not repeated for every Contains check below.
            var excpectList = modelsToExcept.ToList();
            var returnModels = new List<IMediaFrameModel>();
            foreach (KeyValuePair<string, List<IMediaFrameModel>> keyValuePair in _teeth)
            {
                foreach (IMediaFrameModel mediaFrameModel in keyValuePair.Value)
                {
                    if (!excpectList.Contains(mediaFrameModel)) returnModels.Add(mediaFrameModel);
                }
            }

            foreach (IMediaFrameModel mediaFrameModel in _withoutAnatomicRegion)
            {
                if (!excpectList.Contains(mediaFrameModel)) returnModels.Add(mediaFrameModel);
            }

            return returnModels;
        }

        /// <summary>
        /// Adds the elements for <paramref name="anatomicRegionNames"/> to <paramref name="photoStatusList"/>.
        /// </summary>
        /// <param name="anatomicRegionNames">sorted list of anatomic regions whose elements should be added to <paramref name="photoStatusList"/>.</param>
        /// <param name="photoStatusList">target list, elements not yet contained are appended.</param>
        private void GetTeethForAnatomicRegions(IEnumerable<string> anatomicRegionNames, ICollection<IMediaFrameModel> photoStatusList, bool addUnknownItems = false)
        {
            foreach (string regionName in anatomicRegionNames)
            {
                var models = GetToothByRegion(regionName);
                if (models != null)
                {
                    foreach (var tooth in models)
                    {
                        // Checking by Guid rather than by reference keeps a multi-region frame
                        // from appearing twice, even if it is held as two model instances; the
                        // first region in the ordering decides its position.
                        if (tooth != null && photoStatusList.All(t => t.Guid != tooth.Guid))
                        {
                            photoStatusList.Add(tooth);
                        }
                    }
                }
            }

            // Unknown frames are appended after every region, in their insertion order, and also
            // skip any Guid already listed.
            if (addUnknownItems)
            {
                foreach (var tooth in _withoutAnatomicRegion)
                {
                    if (tooth != null && photoStatusList.All(t => t.Guid != tooth.Guid))
                    {
                        photoStatusList.Add(tooth);
                    }
                }
            }
        }

        private IEnumerable<IMediaFrameModel> GetToothByRegion(string regionName)
        {
            List<IMediaFrameModel> models;
            if (_teeth.TryGetValue(regionName, out models))
            {
                // Sorts the stored list in place, so the dictionary keeps the newest-first order
                // between calls.
                if (models.Count > 1)
                    models.Sort(MediaRootsSortComparer);

                return models;
            }
            return null;
        }

        private int MediaRootsSortComparer(IMediaFrameModel root1, IMediaFrameModel root2)
        {
            // The Guid tie-break gives a deterministic order for frames created at the same time
            // stamp.
            if (root1.MediaRoot.CreationTimeStamp == root2.MediaRoot.CreationTimeStamp)
                return root1.Guid.CompareTo(root2.Guid);
            // Negated so newer frames come first.
            return -DateTime.Compare(root1.MediaRoot.CreationTimeStamp, root2.MediaRoot.CreationTimeStamp);
        }
        #endregion
    }
}
