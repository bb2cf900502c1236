using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// Keeps the teeth selected in an odontogram and the anatomic regions of a model in step while
    /// syncing: a change on either side makes the other side hold the same teeth (in the same
    /// order). Regions that are no teeth (jaw areas, bitewing sides) are not shown in the
    /// odontogram and stay in the model. The odontogram side is changed on the UI thread.
    /// </summary>
    internal sealed class OdontogramHelper
    {
        private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions;
        private readonly ObservableCollection<IAnatomicRegion> _anatomicRegions;
        private readonly IUIDispatcherContext _dispatcherContext;
        private bool _isSyncing;
        private bool _isUpdating;

        public OdontogramHelper(ObservableCollection<OdontogramAnatomicRegion> selectedRegions, ObservableCollection<IAnatomicRegion> anatomicRegions, IUIDispatcherContext dispatcherContext)
        {
            _selectedRegions = selectedRegions ?? throw new ArgumentNullException(nameof(selectedRegions));
            _anatomicRegions = anatomicRegions ?? throw new ArgumentNullException(nameof(anatomicRegions));
            _dispatcherContext = dispatcherContext;
        }

        /// <summary>
        /// From now on, changes of either collection are copied to the other one.
        /// </summary>
        public void StartSync()
        {
            if (_isSyncing)
            {
                return;
            }

            _isSyncing = true;
            _selectedRegions.CollectionChanged += HandleSelectedRegionsChanged;
            _anatomicRegions.CollectionChanged += HandleAnatomicRegionsChanged;
        }

        /// <summary>
        /// Ends the copying; both collections keep what they hold.
        /// </summary>
        public void StopSync()
        {
            if (!_isSyncing)
            {
                return;
            }

            _isSyncing = false;
            _selectedRegions.CollectionChanged -= HandleSelectedRegionsChanged;
            _anatomicRegions.CollectionChanged -= HandleAnatomicRegionsChanged;
        }

        /// <summary>
        /// Handles the given collection (one of the two this helper keeps in step) as if it had
        /// been reset: the other collection is made to hold the same teeth.
        /// </summary>
        public void RaiseNotifyCollectionChangedActionResetOn<T>(ObservableCollection<T> collection)
        {
            var reset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            if (ReferenceEquals(collection, _anatomicRegions))
            {
                HandleAnatomicRegionsChanged(collection, reset);
            }
            else if (ReferenceEquals(collection, _selectedRegions))
            {
                HandleSelectedRegionsChanged(collection, reset);
            }
            else
            {
                throw new ArgumentException("The collection is none of the two this helper keeps in step.", nameof(collection));
            }
        }

        private void HandleAnatomicRegionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isUpdating)
            {
                return;
            }

            // Regions the odontogram has no tooth for (jaw areas, bitewing sides) are not shown.
            var regions = new List<OdontogramAnatomicRegion>();
            foreach (var region in _anatomicRegions)
            {
                if (TryGetOdontogramName(region.LogicalName, out var odontogramName))
                {
                    regions.Add(new OdontogramAnatomicRegion(odontogramName, region.LocalizedToothNumber));
                }
            }

            RunOnUiThread(() => Update(_selectedRegions, regions, (a, b) => a.LogicalName == b.LogicalName));
        }

        private void HandleSelectedRegionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isUpdating)
            {
                return;
            }

            // Regions the odontogram does not show stay in the model as they are.
            var regions = _anatomicRegions.Where(region => !TryGetOdontogramName(region.LogicalName, out _)).ToList();
            foreach (var selected in _selectedRegions)
            {
                var name = selected.LogicalName.ToString();
                var isFdi = AnatomicRegionExtensions.GetLocalizedToothNumber(ToModelName(selected.LogicalName), true) == selected.LocalizedToothNumber;
                regions.AddRange(new[] { name }.ToAnatomicRegions(isFdi).Where(region => regions.All(known => known.LogicalName != region.LogicalName)));
            }

            Update(_anatomicRegions, regions, (a, b) => a.LogicalName == b.LogicalName);
        }

        /// <summary>
        /// Makes the target hold the given items, keeping items it already holds for the same
        /// tooth, so that only real changes are announced.
        /// </summary>
        private void Update<T>(ObservableCollection<T> target, IList<T> items, Func<T, T, bool> sameTooth)
        {
            _isUpdating = true;
            try
            {
                for (var i = target.Count - 1; i >= 0; i--)
                {
                    if (!items.Any(item => sameTooth(item, target[i])))
                    {
                        target.RemoveAt(i);
                    }
                }

                for (var i = 0; i < items.Count; i++)
                {
                    var existing = target.Select((item, index) => new { item, index }).FirstOrDefault(entry => sameTooth(entry.item, items[i]));
                    if (existing == null)
                    {
                        target.Insert(i, items[i]);
                    }
                    else if (existing.index != i)
                    {
                        target.Move(existing.index, i);
                    }
                }
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private void RunOnUiThread(Action action)
        {
            if (_dispatcherContext != null && _dispatcherContext.IsDispatchRequired)
            {
                _dispatcherContext.Invoke(action);
            }
            else
            {
                action();
            }
        }

        private static bool TryGetOdontogramName(VelnoLin.Tools.Types.AnatomicRegionName logicalName, out OdontogramAnatomicRegionName odontogramName)
        {
            return Enum.TryParse(logicalName.ToString(), out odontogramName);
        }

        private static VelnoLin.Tools.Types.AnatomicRegionName ToModelName(OdontogramAnatomicRegionName logicalName)
        {
            return (VelnoLin.Tools.Types.AnatomicRegionName)Enum.Parse(typeof(VelnoLin.Tools.Types.AnatomicRegionName), logicalName.ToString());
        }
    }
}
