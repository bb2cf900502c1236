/*
 * A multi-select ListBox of anatomic regions whose ItemsSource is one of two region lists, picked
 * by IsMixedDention. Its selection is mirrored both ways with the SelectedRegions collection,
 * matching regions by LogicalName rather than by instance. The shared _isSynchronizingSelection
 * flag keeps each direction from feeding back into the other. When AutoSelectDentitionEnabled is
 * on, replacing SelectedRegions can flip IsMixedDention, which reloads the items and reselects
 * them. The file also holds an attached helper that sets a desaturation factor on ToggleButtons
 * from their checked state, and a Border that measures to a fixed width-to-height ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Evvovik.Sidexis.UIControls.Odontogram.Model;

namespace Evvovik.Sidexis.UIControls.Odontogram
{
    /// <summary>
    /// The template may supply a ButtonBase with this name, and clicking it clears the selection.
    /// </summary>
    [TemplatePart(Name = TEMPLATE_PART_NAMING_PART_RESET_BUTTON, Type = typeof(ButtonBase))]
    public class Odontogram : ListBox
    {
        /// <summary>
        /// A change reloads ItemsSource from the list for the new value and then reselects items
        /// from SelectedRegions.
        /// </summary>
        public static readonly DependencyProperty IsMixedDentionProperty = DependencyProperty.Register("IsMixedDention",
            typeof(bool), typeof(Odontogram), new PropertyMetadata(false, (dobject, eventArgs) =>
            {
                var odontogram = (Odontogram)dobject;
                odontogram.UpdateAnatomicRegionsData(true);
            }));

        public static readonly DependencyProperty IsColorDifferenceActiveProperty =
            DependencyProperty.Register("IsColorDifferenceActive", typeof(bool), typeof(Odontogram),
                new PropertyMetadata(true));

        /// <summary>
        /// Any change runs PerformAutoSelectDentitionEnabled. Switching it on can recompute
        /// IsMixedDention at once; switching it off only resyncs the selection.
        /// </summary>
        public static readonly DependencyProperty AutoSelectDentitionEnabledProperty = DependencyProperty.Register(
            "AutoSelectDentitionEnabled", typeof(bool), typeof(Odontogram),
            new PropertyMetadata(false, (dobject, eventArgs) =>
            {
                var odontogram = (Odontogram)dobject;
                odontogram.PerformAutoSelectDentitionEnabled();
            }));

        /// <summary>
        /// The default value is a single collection instance held by the metadata. The constructor
        /// gives each control its own collection, and that change also runs
        /// OnSelectedRegionsChanged, which attaches the collection listener.
        /// </summary>
        public static readonly DependencyProperty SelectedRegionsProperty = DependencyProperty.Register(
            "SelectedRegions", typeof(ObservableCollection<OdontogramAnatomicRegion>), typeof(Odontogram),
            new PropertyMetadata(new ObservableCollection<OdontogramAnatomicRegion>(),
                OnSelectedRegionsChanged));

        public static readonly DependencyProperty IsDentalChartFDIProperty =
            DependencyProperty.Register("IsDentalChartFDI", typeof(bool), typeof(Odontogram),
                new PropertyMetadata(false));

        /// <summary>
        /// A change to either list reloads ItemsSource from whichever list IsMixedDention currently
        /// picks, even if the changed list is not the one shown.
        /// </summary>
        public static readonly DependencyProperty MixedDentionRegionsProperty =
            DependencyProperty.Register("MixedDentionRegions", typeof(IEnumerable<OdontogramAnatomicRegion>),
                typeof(Odontogram),
                new PropertyMetadata(null, HandleDentionRegionsChanged));

        public static readonly DependencyProperty PermanentDentionRegionProperty =
            DependencyProperty.Register("PermanentDentionRegion", typeof(IEnumerable<OdontogramAnatomicRegion>),
                typeof(Odontogram),
                new PropertyMetadata(null, HandleDentionRegionsChanged));

        /// <summary>
        /// The twenty region names that count as mixed dentition for auto-select. A selection
        /// counts as mixed only if every selected LogicalName is in this list.
        /// </summary>
        private static readonly List<OdontogramAnatomicRegionName> _mixedDentitionAnatomicRegionNames =
            new List<OdontogramAnatomicRegionName>
                {
                    OdontogramAnatomicRegionName.Tooth51,
                    OdontogramAnatomicRegionName.Tooth52,
                    OdontogramAnatomicRegionName.Tooth53,
                    OdontogramAnatomicRegionName.Tooth54,
                    OdontogramAnatomicRegionName.Tooth55,
                    OdontogramAnatomicRegionName.Tooth61,
                    OdontogramAnatomicRegionName.Tooth62,
                    OdontogramAnatomicRegionName.Tooth63,
                    OdontogramAnatomicRegionName.Tooth64,
                    OdontogramAnatomicRegionName.Tooth65,
                    OdontogramAnatomicRegionName.Tooth71,
                    OdontogramAnatomicRegionName.Tooth72,
                    OdontogramAnatomicRegionName.Tooth73,
                    OdontogramAnatomicRegionName.Tooth74,
                    OdontogramAnatomicRegionName.Tooth75,
                    OdontogramAnatomicRegionName.Tooth81,
                    OdontogramAnatomicRegionName.Tooth82,
                    OdontogramAnatomicRegionName.Tooth83,
                    OdontogramAnatomicRegionName.Tooth84,
                    OdontogramAnatomicRegionName.Tooth85
                };

        /// <summary>
        /// Must match the name in the TemplatePart attribute so template authors and
        /// OnApplyTemplate agree.
        /// </summary>
        private const string TEMPLATE_PART_NAMING_PART_RESET_BUTTON = "PART_ResetButton";

        private const string PROPERTY_CATEGORY_EVVOVIK_PROPERTIES = "Evvovik.Properties";

        /// <summary>
        /// Kept so its Click handler can be detached when a new template is applied.
        /// </summary>
        private ButtonBase _resetButton;

        /// <summary>
        /// Set while one sync direction writes to the other side. OnSelectionChanged and
        /// SelectedAnatomicRegionsCollectionChanged both return early while it is true, which stops
        /// endless back-and-forth updates.
        /// </summary>
        private bool _isSynchronizingSelection = false;

        static Odontogram()
        {
            // Makes the control look up its default style under its own type key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Odontogram),
                new FrameworkPropertyMetadata(typeof(Odontogram)));
        }

        public Odontogram()
        {
            // Both sync paths do nothing unless SelectionMode is Multiple, so SelectedRegions only
            // works with this mode.
            this.SelectionMode = SelectionMode.Multiple;
            this.SetCurrentValue(SelectedRegionsProperty, new ObservableCollection<OdontogramAnatomicRegion>());
            // Both region lists default to null, so ItemsSource starts empty until a list is set
            // and its callback reloads it.
            this.UpdateAnatomicRegionsData(true);
        }

        public IEnumerable<OdontogramAnatomicRegion> PermanentDentionRegion
        {
            get { return (IEnumerable<OdontogramAnatomicRegion>)this.GetValue(PermanentDentionRegionProperty); }
            set { this.SetValue(PermanentDentionRegionProperty, value); }
        }

        public IEnumerable<OdontogramAnatomicRegion> MixedDentionRegions
        {
            get { return (IEnumerable<OdontogramAnatomicRegion>)this.GetValue(MixedDentionRegionsProperty); }
            set { this.SetValue(MixedDentionRegionsProperty, value); }
        }

        public bool IsDentalChartFDI
        {
            get { return (bool)this.GetValue(IsDentalChartFDIProperty); }
            set { this.SetValue(IsDentalChartFDIProperty, value); }
        }

        /// <summary>
        ///     Gibt an, ob die im Odontogtamm abgebildeten Zähne einem Milch- oder einem bleibenden Gebiss entsprechen.
        /// </summary>
        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public bool IsMixedDention
        {
            get { return (bool)this.GetValue(IsMixedDentionProperty); }
            set { this.SetValue(IsMixedDentionProperty, value); }
        }

        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public bool IsColorDifferenceActive
        {
            get { return (bool)this.GetValue(IsColorDifferenceActiveProperty); }
            set { this.SetValue(IsColorDifferenceActiveProperty, value); }
        }

        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public bool AutoSelectDentitionEnabled
        {
            get { return (bool)this.GetValue(AutoSelectDentitionEnabledProperty); }
            set { this.SetValue(AutoSelectDentitionEnabledProperty, value); }
        }

        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions
        {
            get { return (ObservableCollection<OdontogramAnatomicRegion>)this.GetValue(SelectedRegionsProperty); }
            set { this.SetValue(SelectedRegionsProperty, value); }
        }

        /// <summary>
        ///     When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding
        ///     layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the
        ///     method is called just before a UI element displays in an application. For more information, seeRemarks .
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the previous template's button, so a reapplied template does not leave
            // a second handler on the old button.
            if (this._resetButton != null)
            {
                this._resetButton.Click -= this.HandleResetButtonClicked;
            }

            // Without the template part, a button that is never shown is used, so the handler
            // wiring needs no null checks.
            this._resetButton = this.GetTemplateChild(TEMPLATE_PART_NAMING_PART_RESET_BUTTON) as ButtonBase
                                ?? new Button();
            this._resetButton.Click += this.HandleResetButtonClicked;
        }

        public void ClearSelection()
        {
            // Clearing SelectedItems raises SelectionChanged, which removes the matching entries
            // from SelectedRegions. The next line then drops entries that match no current item.
            this.SelectedItems.Clear();
            this.SelectedRegions.Clear();
        }

        /// <summary>
        ///     Raises the <see cref="E:System.Windows.Controls.Primitives.Selector.SelectionChanged" /> event.
        /// </summary>
        /// <param name="e">
        ///     Arguments associated with the
        ///     <see cref="E:System.Windows.Controls.Primitives.Selector.SelectionChanged" /> event.
        /// </param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Skips work in other selection modes, while a sync or an item swap is running, and
            // when there is no collection to write to.
            if (SelectionMode.Multiple != this.SelectionMode || this._isSynchronizingSelection || this.SelectedRegions == null)
            {
                return;
            }

            // The flag stops the Add and Remove below from triggering
            // SelectedAnatomicRegionsCollectionChanged, which would rebuild SelectedItems in the
            // middle of this loop.
            this._isSynchronizingSelection = true;

            // Only regions that match a current item are touched. For example, with items
            // {Tooth11, Tooth12}, only Tooth12 selected, and SelectedRegions {Tooth11, Tooth48},
            // Tooth11 is removed, the Tooth12 item is added, and Tooth48 stays, giving {Tooth48,
            // Tooth12}.
            foreach (OdontogramAnatomicRegion anatomicRegion in this.Items)
            {
                OdontogramAnatomicRegion existingAnatomicRegion = this.SelectedRegions.FirstOrDefault(
                    selectedRegion => selectedRegion.LogicalName == anatomicRegion.LogicalName);

                // An entry is added only if no entry with the same LogicalName exists, so an
                // instance from the other list with that name is kept rather than replaced.
                if (this.SelectedItems.Contains(anatomicRegion) && (existingAnatomicRegion == null))
                {
                    this.SelectedRegions.Add(anatomicRegion);
                }
                else if (!this.SelectedItems.Contains(anatomicRegion) && (existingAnatomicRegion != null))
                {
                    this.SelectedRegions.Remove(existingAnatomicRegion);
                }
            }

            this._isSynchronizingSelection = false;
        }

        /// <summary>
        /// The shared callback for both region-list properties.
        /// </summary>
        private static void HandleDentionRegionsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var odontogram = d as Odontogram;

            if (odontogram == null)
            {
                return;
            }

            odontogram.UpdateAnatomicRegionsData(true);
        }

        private static void OnSelectedRegionsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var odontogram = d as Odontogram;

            if (odontogram == null)
            {
                return;
            }

            // Either value may be null, for example when the property is cleared, so each side is
            // handled on its own.
            var oldCollection = e.OldValue as ObservableCollection<OdontogramAnatomicRegion>;
            var newCollection = e.NewValue as ObservableCollection<OdontogramAnatomicRegion>;

            if (oldCollection != null)
            {
                // The weak event manager lets the collection be detached without a strong
                // reference from the collection back to the control.
                CollectionChangedEventManager.RemoveHandler(oldCollection,
                    odontogram.SelectedAnatomicRegionsCollectionChanged);
            }

            if (newCollection != null)
            {
                CollectionChangedEventManager.AddHandler(newCollection,
                    odontogram.SelectedAnatomicRegionsCollectionChanged);
            }

            // This runs when the collection instance is replaced. It does not run when items are
            // added to or removed from the same collection, which only resyncs SelectedItems.
            odontogram.PerformAutoSelectDentitionEnabled();
        }

        private void HandleResetButtonClicked(object sender,
            RoutedEventArgs e)
        {
            // Clears both SelectedItems and SelectedRegions.
            this.ClearSelection();
        }

        /// <summary>
        /// If auto-select is enabled, IsMixedDention becomes true only for a non-empty selection
        /// made entirely of names in the mixed list. Null or empty gives false. For example,
        /// {Tooth51, Tooth62} gives true, and adding any region not in the list gives false. If the
        /// value changes, its property callback reloads the items and resyncs. If it does not
        /// change, the selection is resynced here without a reload.
        /// </summary>
        private void PerformAutoSelectDentitionEnabled()
        {
            if (this.AutoSelectDentitionEnabled)
            {
                // The value is kept from before the assignment so the code can tell whether the
                // callback already ran a resync.
                bool isMixedDention = this.IsMixedDention;
                this.IsMixedDention = this.SelectedRegions != null && this.SelectedRegions.Any()
                                      && this.SelectedRegions.All(
                                          anatomicRegion => _mixedDentitionAnatomicRegionNames.Contains(anatomicRegion
                                              .LogicalName));
                if (isMixedDention == this.IsMixedDention)
                {
                    this.UpdateAnatomicRegionsData(false);
                }
            }
            else
            {
                this.UpdateAnatomicRegionsData(false);
            }
        }

        /// <summary>
        /// Passing true swaps ItemsSource as well. Passing false only copies SelectedRegions onto
        /// the current items.
        /// </summary>
        private void UpdateAnatomicRegionsData(bool updateItemsSource)
        {
            if (updateItemsSource)
            {
                // Replacing the items clears the ListBox selection. The flag stops the resulting
                // SelectionChanged from removing those regions from SelectedRegions, so they
                // survive the swap.
                this._isSynchronizingSelection = true;
                this.ItemsSource = this.IsMixedDention ? this.MixedDentionRegions : this.PermanentDentionRegion;
                this._isSynchronizingSelection = false;
            }

            // Called directly with null arguments, because the handler ignores them.
            this.SelectedAnatomicRegionsCollectionChanged(null, null);
        }

        /// <summary>
        /// Rebuilds SelectedItems from scratch. It clears them, then selects every item whose
        /// LogicalName appears in SelectedRegions, whichever instance holds that name there.
        /// Regions that match no item are ignored. The work grows with the number of items times
        /// the number of selected regions.
        /// </summary>
        private void SelectedAnatomicRegionsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if ((this.SelectionMode != SelectionMode.Multiple) || (this.SelectedRegions == null)
                || this._isSynchronizingSelection)
            {
                return;
            }

            // Without the flag, the Clear below would go through OnSelectionChanged and remove
            // every entry from SelectedRegions before they could be copied.
            this._isSynchronizingSelection = true;
            this.SelectedItems.Clear();

            foreach (var selectedRegion in this.Items.Cast<OdontogramAnatomicRegion>()
                 .Select(anatomicRegion => new
                                               {
                                                   anatomicRegion,
                                                   currentRegion =
                                              this.SelectedRegions.FirstOrDefault(
                                                  selectedRegion => selectedRegion.LogicalName == anatomicRegion.LogicalName)
                                               })
                 .Where(b => b.currentRegion != null)
                 .Select(b => b.anatomicRegion))
            {
                this.SelectedItems.Add(selectedRegion);
            }

            this._isSynchronizingSelection = false;
        }
    }

    /// <summary>
    /// Class handlers registered in the static constructor reach every ToggleButton in the
    /// application. Each handler acts only on buttons with IsEnabled set to true, and applies a
    /// factor that depends on IsChecked.
    /// </summary>
    public static class OdontogramChangeSaturationHelper
    {
        /// <summary>
        /// True applies the factor for the current state at once. False removes the effect only if
        /// it is a GrayscaleEffect, leaving any other effect alone.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(OdontogramChangeSaturationHelper),
                new PropertyMetadata(false, IsEnabledChanged));

        /// <summary>
        /// Optional settings read from the keys SaturationSelectedItem and
        /// SaturationUnselectedItem. The metadata does not inherit, so the collection must be set
        /// on the ToggleButton itself.
        /// </summary>
        public static readonly DependencyProperty OdontogramConfigurationProperty =
            DependencyProperty.RegisterAttached("OdontogramConfiguration", typeof(NameValueCollection),
                typeof(OdontogramChangeSaturationHelper), new PropertyMetadata(null));

        static OdontogramChangeSaturationHelper()
        {
            // Registered once per application domain when the class is first used, such as through
            // its attached properties.
            EventManager.RegisterClassHandler(typeof(ToggleButton), UIElement.MouseLeaveEvent, new RoutedEventHandler(OnMouseLeave));
            EventManager.RegisterClassHandler(typeof(ToggleButton), UIElement.MouseEnterEvent, new RoutedEventHandler(OnMouseEnter));
            EventManager.RegisterClassHandler(typeof(ToggleButton), ToggleButton.CheckedEvent, new RoutedEventHandler(OnCheckedChanged));
            EventManager.RegisterClassHandler(typeof(ToggleButton), ToggleButton.UncheckedEvent, new RoutedEventHandler(OnCheckedChanged));
        }

        /// <summary>
        /// An indeterminate button, where IsChecked is null, is left as it is.
        /// </summary>
        private static void OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            var element = sender as ToggleButton;
            if (element == null)
            {
                return;
            }

            if (!element.IsChecked.HasValue)
            {
                return;
            }

            if (!GetIsEnabled(element))
            {
                return;
            }

            if (element.IsChecked.Value)
            {
                SetSaturationForSelectedItem(element);
            }
            else
            {
                SetSaturationForUnSelectedItem(element);
            }
        }

        /// <summary>
        /// Reapplies the factor for the current checked state, using the same rule as
        /// OnCheckedChanged.
        /// </summary>
        private static void OnMouseEnter(object sender, RoutedEventArgs e)
        {
            var element = sender as ToggleButton;
            if (element == null)
            {
                return;
            }

            if (!element.IsChecked.HasValue)
            {
                return;
            }

            if (!GetIsEnabled(element))
            {
                return;
            }

            if (element.IsChecked.Value)
            {
                SetSaturationForSelectedItem(element);
            }
            else
            {
                SetSaturationForUnSelectedItem(element);
            }
        }

        /// <summary>
        /// Reapplies the factor for the current checked state, just as on mouse enter.
        /// </summary>
        private static void OnMouseLeave(object sender, RoutedEventArgs e)
        {
            var element = sender as ToggleButton;
            if (element == null)
            {
                return;
            }

            if (!element.IsChecked.HasValue)
            {
                return;
            }

            if (!GetIsEnabled(element))
            {
                return;
            }

            if (element.IsChecked.Value)
            {
                SetSaturationForSelectedItem(element);
            }
            else
            {
                SetSaturationForUnSelectedItem(element);
            }
        }

        public static void SetOdontogramConfiguration(DependencyObject element, NameValueCollection value)
        {
            element.SetValue(OdontogramConfigurationProperty, value);
        }

        public static NameValueCollection GetOdontogramConfiguration(DependencyObject element)
        {
            return (NameValueCollection)element.GetValue(OdontogramConfigurationProperty);
        }

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Only ToggleButtons are handled, matching the class handlers. An indeterminate button
        /// gets no effect on enable.
        /// </summary>
        private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as ToggleButton;

            if (element == null)
            {
                return;
            }

            if (GetIsEnabled(element))
            {
                if (element.IsChecked.HasValue)
                {
                    if (element.IsChecked.Value)
                    {
                        SetSaturationForSelectedItem(element);
                    }
                    else
                    {
                        SetSaturationForUnSelectedItem(element);
                    }
                }
            }
            else
            {
                if (element.Effect is GrayscaleEffect)
                {
                    element.Effect = null;
                }
            }
        }

        /// <summary>
        /// Defaults to 1. With a configuration present, a missing key or an unparsable value also
        /// gives 1. The reset is needed because TryParse writes 0 to the out value on failure.
        /// NumberStyles.Any with the invariant culture reads "0.75" as 0.75, but reads "0,75" as
        /// 75, since the comma is taken as a group separator.
        /// </summary>
        private static void SetSaturationForSelectedItem(UIElement element)
        {
            double value = 1;
            NameValueCollection collection = GetOdontogramConfiguration(element);

            if ((collection != null) && !double.TryParse(collection.Get("SaturationSelectedItem"), NumberStyles.Any,
                    CultureInfo.InvariantCulture, out value))
            {
                value = 1;
            }

            SetDesaturation(value, element);
        }

        /// <summary>
        /// Same rule as for selected items, but with the default 0.4, which also applies when the
        /// key is missing or the value does not parse.
        /// </summary>
        private static void SetSaturationForUnSelectedItem(UIElement element)
        {
            double value = 0.4;
            NameValueCollection collection = GetOdontogramConfiguration(element);

            if ((collection != null) && !double.TryParse(collection.Get("SaturationUnselectedItem"),
                    NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                value = 0.4;
            }

            SetDesaturation(value, element);
        }

        /// <summary>
        /// Reuses an existing GrayscaleEffect, or creates one and replaces whatever other effect
        /// the element had. The value is passed through without range checks.
        /// </summary>
        private static void SetDesaturation(double value, UIElement element)
        {
            GrayscaleEffect effect = (element.Effect as GrayscaleEffect) ?? new GrayscaleEffect();
            element.Effect = effect;
            effect.DesaturationFactor = value;
        }
    }

    /// <summary>
    /// A Border that asks for the largest size within the constraint whose width to height is
    /// RatioX to RatioY, which defaults to 25 to 72.
    /// </summary>
    public class RatioBorder : Border
    {
        public static readonly DependencyProperty RatioYProperty = DependencyProperty.Register("RatioY",
            typeof(double), typeof(RatioBorder), new PropertyMetadata(72.0, HandleRatioChanged));

        public static readonly DependencyProperty RatioXProperty = DependencyProperty.Register("RatioX",
            typeof(double), typeof(RatioBorder), new PropertyMetadata(25.0, HandleRatioChanged));

        public double RatioX
        {
            get { return (double)this.GetValue(RatioXProperty); }
            set { this.SetValue(RatioXProperty, value); }
        }

        public double RatioY
        {
            get { return (double)this.GetValue(RatioYProperty); }
            set { this.SetValue(RatioYProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // A zero or NaN ratio would divide by zero or spread NaN, so the border asks for no
            // space.
            if ((this.RatioX == 0) || (this.RatioY == 0) || double.IsNaN(this.RatioX) || double.IsNaN(this.RatioY))
            {
                return new Size(0, 0);
            }

            double targetWidth = constraint.Width;
            double targetHeight = constraint.Height;
            // This value is the height needed at full width, and the next one is the width needed
            // at full height. For example, a 100 by 100 constraint with a ratio of 25 to 72 gives
            // 288 and about 34.7. Only the first check passes, so the result is about 34.7 wide by
            // 100 high.
            double targetWidthProp = (constraint.Width * this.RatioY) / this.RatioX;
            double targetHeightProp = (constraint.Height * this.RatioX) / this.RatioY;

            // If neither check passes, for example when the constraint already matches the ratio,
            // the constraint is returned unchanged.
            if ((targetWidthProp > constraint.Height) && (targetHeightProp < constraint.Width))
            {
                targetWidth = targetHeightProp;
            }

            if ((targetHeightProp > constraint.Width) && (targetWidthProp < constraint.Height))
            {
                targetHeight = targetWidthProp;
            }

            return new Size(targetWidth, targetHeight);
        }

        private static void HandleRatioChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var targetObj = d as RatioBorder;

            if (targetObj == null)
            {
                return;
            }

            // Measure runs again at the next layout pass, so the new ratio takes effect.
            targetObj.InvalidateMeasure();
        }
    }
}
