using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
    /// <summary>
    /// Represents a control for displaying and selecting odontogram anatomic regions.
    /// </summary>
    /// <example>
    /// This control displays a ListBox per DentitionType grouped under each MouthRegionType of all anatomic regions and
    /// also supports selection as well as multiselection of anatomic regions.
    /// </example>
    [TemplatePart(Name = "PART_ResetButton", Type = typeof(ButtonBase))]
    public class Odontogram : ListBox
    {
        /// <summary>
        /// Identifies the <see cref="IsMixedDention"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMixedDentionProperty = DependencyProperty.Register(
            nameof(IsMixedDention), typeof(bool), typeof(Odontogram), new PropertyMetadata(default(bool), (d, e) =>
            {
                if (d is Odontogram odontogram)
                {
                    // Switching the dentition replaces ItemsSource, then reselects the teeth that
                    // exist in the new list.
                    odontogram.UpdateAnatomicRegionsData(true);
                }
            }));

        /// <summary>
        /// Identifies the <see cref="IsColorDifferenceActive"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsColorDifferenceActiveProperty = DependencyProperty.Register(
            nameof(IsColorDifferenceActive), typeof(bool), typeof(Odontogram),
            new PropertyMetadata(default(bool)));

        /// <summary>
        /// Identifies the <see cref="AutoSelectDentitionEnabled"/> dependency property.
        /// </summary>
        // ReSharper disable once StringLiteralTypo
        public static readonly DependencyProperty AutoSelectDentitionEnabledProperty =
            DependencyProperty.Register(nameof(AutoSelectDentitionEnabled), typeof(bool), typeof(Odontogram),
                new PropertyMetadata(true, (d, e) =>
                {
                    if (d is Odontogram odontogram)
                    {
                        // Turning auto selection on immediately re-evaluates the dentition from
                        // the current selection. Turning it off only resyncs the selected items.
                        odontogram.PerformAutoSelectDentitionEnabled();
                    }
                }));


        /// <summary>
        /// Identifies the <see cref="SelectedRegions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedRegionsProperty = DependencyProperty.Register(
            nameof(SelectedRegions), typeof(ObservableCollection<OdontogramAnatomicRegion>), typeof(Odontogram),
            new PropertyMetadata(new ObservableCollection<OdontogramAnatomicRegion>(), OnSelectedRegionsChanged));

        /// <summary>
        /// Identifies the <see cref="IsDentalChartFDI"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDentalChartFDIProperty =
            DependencyProperty.Register(nameof(IsDentalChartFDI), typeof(bool), typeof(Odontogram),
                new PropertyMetadata(false, null));

        /// <summary>
        /// Identifies the <see cref="MixedDentionRegions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MixedDentionRegionsProperty = DependencyProperty.Register(
            nameof(MixedDentionRegions), typeof(IEnumerable<OdontogramAnatomicRegion>), typeof(Odontogram),
            new PropertyMetadata(default(IEnumerable<OdontogramAnatomicRegion>), HandleDentionRegionsChanged));

        /// <summary>
        /// Identifies the <see cref="PermanentDentionRegion"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PermanentDentionRegionProperty = DependencyProperty.Register(
            nameof(PermanentDentionRegion), typeof(IEnumerable<OdontogramAnatomicRegion>), typeof(Odontogram),
            new PropertyMetadata(default(IEnumerable<OdontogramAnatomicRegion>), HandleDentionRegionsChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="Odontogram"/> class.
        /// </summary>
        public Odontogram()
        {
            // All selection synchronization in this class is skipped unless the mode is Multiple.
            SelectionMode = SelectionMode.Multiple;
            SetCurrentValue(SelectedRegionsProperty, new ObservableCollection<OdontogramAnatomicRegion>());
            // Called before any region collections are set, so ItemsSource starts as null and
            // nothing is selected yet.
            UpdateAnatomicRegionsData(true);
        }

        /// <summary>
        /// Gets or sets the anatomic regions displayed for the permanent dentition.
        /// </summary>
        public IEnumerable<OdontogramAnatomicRegion> PermanentDentionRegion
        {
            get => (IEnumerable<OdontogramAnatomicRegion>)GetValue(PermanentDentionRegionProperty);
            set => SetValue(PermanentDentionRegionProperty, value);
        }

        /// <summary>
        /// Gets or sets the anatomic regions displayed for the mixed dentition.
        /// </summary>
        public IEnumerable<OdontogramAnatomicRegion> MixedDentionRegions
        {
            get => (IEnumerable<OdontogramAnatomicRegion>)GetValue(MixedDentionRegionsProperty);
            set => SetValue(MixedDentionRegionsProperty, value);
        }

        /// <summary>
        /// Indicates whether to show dental chart as FDI.
        /// </summary>
        public bool IsDentalChartFDI
        {
            get => (bool)GetValue(IsDentalChartFDIProperty);
            set => SetValue(IsDentalChartFDIProperty, value);
        }

        /// <summary>
        /// Indicates whether the odontogram displays mixed or permanent dentition.
        /// </summary>
        [Category("Evvovik.Properties")]
        public bool IsMixedDention
        {
            get => (bool)GetValue(IsMixedDentionProperty);
            set => SetValue(IsMixedDentionProperty, value);
        }

        /// <summary>
        /// Indicates whether the odontogram displays the buttons with colors, or with a color palette per anatomic region.
        /// </summary>
        [Category("Evvovik.Properties")]
        public bool IsColorDifferenceActive
        {
            get => (bool)GetValue(IsColorDifferenceActiveProperty);
            set => SetValue(IsColorDifferenceActiveProperty, value);
        }

        /// <summary>
        /// Indicates whether <see cref="IsMixedDention"/> is changed automatically depending on the currently <see cref="SelectedRegions"/>.
        /// </summary>
        [Category("Evvovik.Properties")]
        public bool AutoSelectDentitionEnabled
        {
            get => (bool)GetValue(AutoSelectDentitionEnabledProperty);
            set => SetValue(AutoSelectDentitionEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets the regions that are selected by the user.
        /// </summary>
        /// <value>
        /// A collection of all the regions that are selected.
        /// </value>
        [Category("Evvovik.Properties")]
        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions
        {
            get => (ObservableCollection<OdontogramAnatomicRegion>)GetValue(SelectedRegionsProperty);
            set => SetValue(SelectedRegionsProperty, value);
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // OnApplyTemplate can run more than once; unsubscribing first keeps one click from
            // clearing the selection several times.
            if (_resetButton != null)
            {
                _resetButton.Click -= HandleResetButtonClicked;
            }

            _resetButton =
                GetTemplateChild("PART_ResetButton") as ButtonBase ?? // if not overwritten by inherited class, use default button
                new Button();

            _resetButton.Click += HandleResetButtonClicked;
        }

        /// <summary>
        /// Clears all selections in the collection for <see cref="SelectedRegions"/>.
        /// </summary>
        public void ClearSelection()
        {
            // SelectedItems is cleared first, while SelectedRegions still holds the teeth, so
            // OnSelectionChanged removes them; the explicit Clear then covers regions not present
            // in the current list.
            SelectedItems.Clear();
            SelectedRegions.Clear();
        }

        /// <inheritdoc/>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Synchronization only applies in multiple selection mode; the constructor sets it,
            // but a style or caller could change it.
            if (SelectionMode.Multiple != SelectionMode || SelectedRegions == null)
            {
                return;
            }

            if (_isSynchronizingSelection)
            {
                return;
            }

            _isSynchronizingSelection = true;

            // Matching is by LogicalName, not by reference, because SelectedRegions may hold
            // instances from the other dentition's collection. Only teeth present in Items are
            // reconciled, so a selected region with no counterpart in the current list is kept.
            foreach (var item in Items)
            {
                // The cast throws if ItemsSource holds anything other than
                // OdontogramAnatomicRegion.
                OdontogramAnatomicRegion anatomicRegion = (OdontogramAnatomicRegion)item;

                // find the currently already selected region, which has the same LogicalName as the item
                OdontogramAnatomicRegion selectedRegion =
                    SelectedRegions.FirstOrDefault((selectedRegion) =>
                        selectedRegion.LogicalName == anatomicRegion.LogicalName);

                if (!SelectedItems.Contains(anatomicRegion))
                {
                    // the item is not selected, thus remove the matching selected region
                    if (selectedRegion != null)
                    {
                        // Removing from SelectedRegions raises CollectionChanged; the flag set
                        // above makes SelectedAnatomicRegionsCollectionChanged return early
                        // instead of rebuilding SelectedItems in the middle of this loop.
                        SelectedRegions.Remove(selectedRegion);
                    }
                }
                else if (selectedRegion == null)
                {
                    // the item is selected but not yet part of the selected regions
                    SelectedRegions.Add(anatomicRegion);
                }
            }

            _isSynchronizingSelection = false;
        }

        private static void HandleDentionRegionsChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Odontogram odontogram)
            {
                odontogram.UpdateAnatomicRegionsData(true);
            }
        }

        /// <summary>
        /// Moves the weak CollectionChanged subscription from the old collection to the new one.
        /// The weak manager means the bound collection does not keep the control alive.
        /// </summary>
        private static void OnSelectedRegionsChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Odontogram odontogram)
            {
                return;
            }

            if (e.OldValue is ObservableCollection<OdontogramAnatomicRegion> oldSelectedRegions)
            {
                CollectionChangedEventManager.RemoveHandler(oldSelectedRegions,
                    odontogram.SelectedAnatomicRegionsCollectionChanged);
            }

            if (e.NewValue is ObservableCollection<OdontogramAnatomicRegion> newSelectedRegions)
            {
                CollectionChangedEventManager.AddHandler(newSelectedRegions,
                    odontogram.SelectedAnatomicRegionsCollectionChanged);
            }

            // A replaced collection may call for a different dentition, and the current items must
            // be reselected to match it.
            odontogram.PerformAutoSelectDentitionEnabled();
        }

        private void HandleResetButtonClicked(object sender, RoutedEventArgs e)
        {
            ClearSelection();
        }

        // Anatomic region names of teeth, which are available in both the permanent and the mixed dentition.
        private static readonly List<OdontogramAnatomicRegionName> _mixedDentitionAnatomicRegionNames = new()
        {
            OdontogramAnatomicRegionName.Central_Incisor_Maxillary_Right,
            OdontogramAnatomicRegionName.Central_Incisor_Maxillary_Left,
            OdontogramAnatomicRegionName.Central_Incisor_Mandibular_Left,
            OdontogramAnatomicRegionName.Central_Incisor_Mandibular_Right,
            OdontogramAnatomicRegionName.Lateral_Incisor_Maxillary_Left,
            OdontogramAnatomicRegionName.Lateral_Incisor_Maxillary_Right,
            OdontogramAnatomicRegionName.Lateral_Incisor_Mandibular_Left,
            OdontogramAnatomicRegionName.Lateral_Incisor_Mandibular_Right,
            OdontogramAnatomicRegionName.Canine_Maxillary_Left,
            OdontogramAnatomicRegionName.Canine_Maxillary_Right,
            OdontogramAnatomicRegionName.Canine_Mandibular_Left,
            OdontogramAnatomicRegionName.Canine_Mandibular_Right,
            OdontogramAnatomicRegionName.First_Molar_Maxillary_Left,
            OdontogramAnatomicRegionName.First_Molar_Maxillary_Right,
            OdontogramAnatomicRegionName.First_Molar_Mandibular_Left,
            OdontogramAnatomicRegionName.First_Molar_Mandibular_Right,
            OdontogramAnatomicRegionName.Second_Molar_Mandibular_Left,
            OdontogramAnatomicRegionName.Second_Molar_Mandibular_Right,
        };

        /// <summary>
        /// Changes <see cref="IsMixedDention"/> depending on the <see cref="SelectedRegions"/> and synchronizes the selection accordingly.
        /// </summary>
        private void PerformAutoSelectDentitionEnabled()
        {
            // With auto selection off, IsMixedDention is left as set; only SelectedItems is
            // refreshed from SelectedRegions.
            if (!AutoSelectDentitionEnabled)
            {
                UpdateAnatomicRegionsData(false);
                return;
            }

            var isMixedDention = IsMixedDention;

            // use the mixed dentition in case all selected anatomic regions are part of it
            IsMixedDention = SelectedRegions != null && SelectedRegions.Any()
                         && SelectedRegions.All(anatomicRegion =>
                             _mixedDentitionAnatomicRegionNames.Contains(anatomicRegion.LogicalName));

            // Setting IsMixedDention to a different value runs its change callback, which already
            // reloads ItemsSource and resyncs; only when the value stays the same is the resync
            // below still needed.
            if (isMixedDention != IsMixedDention) // changed, thus the data was already updated
            {
                return;
            }

            UpdateAnatomicRegionsData(false);
        }

        /// <summary>
        /// Updates the <see cref="ItemsControl.ItemsSource"/> depending on <see cref="IsMixedDention"/> and synchronizes the selected items with <see cref="SelectedRegions"/>.
        /// </summary>
        /// <param name="updateItemsSource">Indicates whether ItemsSource should be updated.</param>
        private void UpdateAnatomicRegionsData(bool updateItemsSource)
        {
            if (updateItemsSource)
            {
                // While ItemsSource is swapped, the ListBox drops items that are no longer present
                // from SelectedItems; the flag keeps OnSelectionChanged from removing those teeth
                // from SelectedRegions, so the bound selection outlives the dentition switch.
                _isSynchronizingSelection = true;

                ItemsSource = IsMixedDention
                    ? MixedDentionRegions
                    : PermanentDentionRegion;

                _isSynchronizingSelection = false;
            }

            // update the selected items, because the ItemsSource may hold new instances
            SelectedAnatomicRegionsCollectionChanged(null, null);
        }

        /// <summary>
        /// Called with null arguments from UpdateAnatomicRegionsData as a forced resync; the
        /// arguments are never read.
        /// </summary>
        private void SelectedAnatomicRegionsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs? e)
        {
            if (SelectionMode != SelectionMode.Multiple)
            {
                return;
            }

            // SelectedRegions can be bound to null; in that case the list selection is left
            // untouched.
            if (SelectedRegions == null)
            {
                return;
            }

            if (_isSynchronizingSelection)
            {
                return;
            }

            _isSynchronizingSelection = true;

            // Rebuilds SelectedItems from scratch by LogicalName, so selection survives a switch
            // of ItemsSource that holds new instances of the same teeth. The flag set just above
            // keeps OnSelectionChanged from writing these interim removals back into
            // SelectedRegions.
            SelectedItems.Clear();

            // get the currently selected regions
            var activeSelectedRegions = Items
                .Cast<OdontogramAnatomicRegion>()
                .Select(anatomicRegion =>
                    new
                    {
                        anatomicRegion,
                        currentRegion =
                                SelectedRegions.FirstOrDefault(selectedRegion =>
                                    selectedRegion.LogicalName == anatomicRegion.LogicalName)
                    })
                // select only the previously selected regions
                .Where(x => x.currentRegion != null)
                .Select(x => x.anatomicRegion);

            foreach (var anatomicRegion in activeSelectedRegions)
            {
                SelectedItems.Add(anatomicRegion);
            }

            _isSynchronizingSelection = false;
        }

        private ButtonBase _resetButton;

        // a flag for avoiding a recursive synchronization between SelectedItems and SelectedRegions
        private bool _isSynchronizingSelection;
    }
}
