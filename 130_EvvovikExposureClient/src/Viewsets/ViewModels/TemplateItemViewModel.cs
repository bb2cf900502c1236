/*
 * Acts as the view model for one template image slot, built on InstanceItemViewModel. It
 * re-exposes inherited frame, size, media descriptor name, order position, sensor guidance and
 * orientation as public pass-through properties. It also narrows Parent to ITemplateViewModel for
 * both inherited interface views. A context menu offers rotate clockwise and counter-clockwise
 * entries whose Command is bound by property name to a data source. The first change to the
 * anatomic regions collection may pick the sensor orientation from the single tooth it names.
 * After that, orientation changes only through its setter or the rotate handlers.
 */
namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Resources.Properties;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using VelnoLin.Tools.Types;
    using Evvovik.Exposure.Common.Viewsets;
    using Evvovik.Exposure.Common.Viewsets.Interfaces;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

    /// <summary>
    /// View model for a template image
    /// </summary>
    internal sealed partial class TemplateItemViewModel : InstanceItemViewModel, ITemplateItemViewModel
    {
        /// <summary>
        /// Latch set on the first anatomic-regions change event, so the automatic orientation
        /// choice is tried at most once per instance, even when that first event does not qualify.
        /// </summary>
        private bool _setOnce;
        /// <summary>
        /// Read-only for the object's life; the RotateClockwise and RotateCounterClockwise
        /// properties return these, and the context menu items bind to those properties by name.
        /// </summary>
        private readonly IOwsUICommand _rotateClockwiseCommand;
        private readonly IOwsUICommand _rotateCounterClockwiseCommand;

        /// <summary>Initializes a new instance of the <see cref="TemplateItemViewModel" /> class.</summary>
        /// <param name="mediaDescriptorLogicalName">The media descriptor logical name.</param>
        /// <param name="sensorOrientation">The sensor orientation.</param>
        /// <param name="frame">The frame.</param>
        /// <param name="orderPosition">The order position.</param>
        /// <param name="maximumSize">The maximum size.</param>
        /// <param name="anatomicRegions">The anatomic regions.</param>
        /// <param name="dispatcherContext">The dispatcher context.</param>
        public TemplateItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation, Rect frame, int orderPosition, Size maximumSize, IEnumerable<IAnatomicRegion> anatomicRegions, IUIDispatcherContext dispatcherContext) : this(mediaDescriptorLogicalName, sensorOrientation, frame, orderPosition, maximumSize, anatomicRegions, true, dispatcherContext)
        {
        }

        /// <summary>
        /// Gets or sets the frame.
        /// </summary>
        public new Rect Frame
        {
            get
            {
                return base.Frame;
            }

            set
            {
                // Only delegates to the base member, so this name and the base name share one
                // stored value; the same pattern holds for the other hidden properties below.
                base.Frame = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum size.
        /// </summary>
        public new Size MaximumSize
        {
            get
            {
                return base.MaximumSize;
            }

            set
            {
                base.MaximumSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the media descriptor logical name.
        /// </summary>
        public new string MediaDescriptorLogicalName
        {
            get
            {
                return base.MediaDescriptorLogicalName;
            }

            set
            {
                base.MediaDescriptorLogicalName = value;
            }
        }

        /// <summary>
        /// Gets or sets the order position.
        /// </summary>
        public new int OrderPosition
        {
            get
            {
                return base.OrderPosition;
            }

            set
            {
                base.OrderPosition = value;
            }
        }

        /// <summary>
        /// Gets the parent <see cref="ITemplateViewModel"/>
        /// </summary>
        public new ITemplateViewModel Parent
        {
            get
            {
                // Casts whatever the base holds; a parent that is not an ITemplateViewModel throws
                // InvalidCastException here, while null comes back as null.
                return (ITemplateViewModel)base.Parent;
            }

            set
            {
                // Typed as ITemplateViewModel, so only template parents can be stored through this
                // path.
                base.Parent = value;
            }
        }

        /// <summary>
        /// Gets the parent <see cref="IInstanceViewModel"/>
        /// </summary>
        IInstanceViewModel IInstanceItemViewModel.Parent
        {
            get
            {
                return Parent;
            }

            set
            {
                // The interface view accepts any IInstanceViewModel, but the cast throws
                // InvalidCastException unless the value is an ITemplateViewModel.
                Parent = (ITemplateViewModel)value;
            }
        }

        /// <inheritdoc />
        IRenderingViewModel IRenderingItemViewModel.Parent
        {
            // Returns the typed Parent; this compiles only because ITemplateViewModel converts
            // implicitly to IRenderingViewModel.
            get => Parent;
            // Same cast rule as the IInstanceItemViewModel view: a non-template parent throws
            // InvalidCastException.
            set => Parent = (ITemplateViewModel)value;
        }

        /// <summary>
        /// Gets the rotate clockwise.
        /// </summary>
        /// <value>
        /// The rotate clockwise.
        /// </value>
        public IOwsUICommand RotateClockwise
        {
            get { return this._rotateClockwiseCommand; }
        }

        /// <summary>
        /// Gets the rotate counter clockwise.
        /// </summary>
        /// <value>
        /// The rotate counter clockwise.
        /// </value>
        public IOwsUICommand RotateCounterClockwise
        {
            get { return this._rotateCounterClockwiseCommand; }
        }

        /// <summary>
        /// Gets or sets the sensor guidance image.
        /// </summary>
        /// <value>
        /// The sensor guidance image.
        /// </value>
        public new ImageSource SensorGuidance
        {
            get
            {
                return base.SensorGuidance;
            }

            set
            {
                base.SensorGuidance = value;
            }
        }

        /// <summary>
        /// Gets or sets the sensor orientation.
        /// </summary>
        /// <value>
        /// The sensor orientation.
        /// </value>
        public new SensorOrientation SensorOrientation
        {
            get
            {
                return base.SensorOrientation;
            }

            set
            {
                // Both the region switch and the rotate handlers assign orientation through this
                // setter, so they share the base's handling of the change.
                base.SensorOrientation = value;
            }
        }

        /// <summary>
        /// Generates the context menu.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="recreate">if set to <c>true</c> [recreate].</param>
        public override void GenerateContextMenu(object source, bool recreate)
        {
            // A null source falls back to this instance, so the menu commands resolve against this
            // view model's own rotate properties.
            var dataSource = source ?? this;
            // An existing menu is kept unless recreate is true, so a call with a different source
            // but recreate false leaves the old bindings in place.
            if (ContextMenu == null || recreate)
            {
                var newMenu = new ContextMenu();
                // Clockwise is added first, so it appears above counter-clockwise in the menu.
                newMenu.Items.Add(GenerateMenuItem(dataSource, nameof(RotateClockwise), false));
                newMenu.Items.Add(GenerateMenuItem(dataSource, nameof(RotateCounterClockwise), true));
                ContextMenu = newMenu;
            }
        }

        /// <inheritdoc/>
        /// <exception cref="System.ArgumentOutOfRangeException">The single anatomic region is not a supported tooth.</exception>
        protected override void HandleAnatomicRegionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The base handler runs before any early return, so its collection handling happens on
            // every event.
            base.HandleAnatomicRegionsCollectionChanged(sender, e);
            if (_setOnce) return;
            // The latch is set before the checks, so the first event uses up the chance. For
            // example, if the first event adds two regions, the count check returns and later
            // changes are never examined.
            _setOnce = true;
            if (AnatomicRegions.Count != 1)
            {
                return;
            }

            // Only an Add qualifies; a Reset or Replace that leaves exactly one region does not
            // set the orientation.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            // First() cannot fail here because the count was just checked to be exactly one.
            var region = AnatomicRegions.First().LogicalName;
            switch (region)
            {
                case AnatomicRegionName.Tooth11:
                case AnatomicRegionName.Tooth12:
                case AnatomicRegionName.Tooth13:
                case AnatomicRegionName.Tooth21:
                case AnatomicRegionName.Tooth22:
                case AnatomicRegionName.Tooth23:
                case AnatomicRegionName.Tooth51:
                case AnatomicRegionName.Tooth52:
                case AnatomicRegionName.Tooth61:
                case AnatomicRegionName.Tooth62:
                    // Teeth 11–13, 21–23, 51–52 and 61–62 map to Vertical.
                    SensorOrientation = SensorOrientation.Vertical;
                    break;
                case AnatomicRegionName.Tooth24:
                case AnatomicRegionName.Tooth25:
                case AnatomicRegionName.Tooth26:
                case AnatomicRegionName.Tooth27:
                case AnatomicRegionName.Tooth28:
                case AnatomicRegionName.Tooth34:
                case AnatomicRegionName.Tooth35:
                case AnatomicRegionName.Tooth36:
                case AnatomicRegionName.Tooth37:
                case AnatomicRegionName.Tooth38:
                case AnatomicRegionName.Tooth63:
                case AnatomicRegionName.Tooth64:
                case AnatomicRegionName.Tooth65:
                case AnatomicRegionName.Tooth73:
                case AnatomicRegionName.Tooth74:
                case AnatomicRegionName.Tooth75:
                    // Teeth 24–28, 34–38, 63–65 and 73–75 map to Rotated90.
                    SensorOrientation = SensorOrientation.Rotated90;
                    break;
                case AnatomicRegionName.Tooth31:
                case AnatomicRegionName.Tooth32:
                case AnatomicRegionName.Tooth33:
                case AnatomicRegionName.Tooth41:
                case AnatomicRegionName.Tooth42:
                case AnatomicRegionName.Tooth43:
                case AnatomicRegionName.Tooth71:
                case AnatomicRegionName.Tooth72:
                case AnatomicRegionName.Tooth81:
                case AnatomicRegionName.Tooth82:
                    // Teeth 31–33, 41–43, 71–72 and 81–82 map to Rotated180.
                    SensorOrientation = SensorOrientation.Rotated180;
                    break;
                case AnatomicRegionName.Tooth14:
                case AnatomicRegionName.Tooth15:
                case AnatomicRegionName.Tooth16:
                case AnatomicRegionName.Tooth17:
                case AnatomicRegionName.Tooth18:
                case AnatomicRegionName.Tooth44:
                case AnatomicRegionName.Tooth45:
                case AnatomicRegionName.Tooth46:
                case AnatomicRegionName.Tooth47:
                case AnatomicRegionName.Tooth48:
                case AnatomicRegionName.Tooth53:
                case AnatomicRegionName.Tooth54:
                case AnatomicRegionName.Tooth55:
                case AnatomicRegionName.Tooth83:
                case AnatomicRegionName.Tooth84:
                case AnatomicRegionName.Tooth85:
                    // Teeth 14–18, 44–48, 53–55 and 83–85 map to Rotated270.
                    SensorOrientation = SensorOrientation.Rotated270;
                    break;
                default:
                    // Any other region name throws to whoever raised the collection event. The
                    // base handler has already run and the latch stays set, so the choice is not
                    // retried.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds one rotate entry. The flag selects both the resource header and tooltip and the
        /// icon file. The item's Command is bound to the named property on bindingSource rather
        /// than set directly.
        /// </summary>
        private static MenuItem GenerateMenuItem(object bindingSource, string path, bool rotateCounterClockwise)
        {
            var mi = new MenuItem
            {
                Header = rotateCounterClockwise
                                                    ? BasicResources.FrameRotateCommandCCW90
                                                    : BasicResources.FrameRotateCommandCW90,
                ToolTip = rotateCounterClockwise
                              ? BasicResources.FrameRotateCommandCCW90Tooltip
                              : BasicResources.FrameRotateCommandCW90Tooltip
            };

            // The path is the property name passed in, such as "RotateClockwise". If the source
            // has no property of that name, the binding does not resolve and no command is
            // attached.
            var b = new Binding { Source = bindingSource, Path = new PropertyPath(path) };
            // A fixed height of 20 with Uniform stretch scales the icon to that height while
            // keeping its aspect ratio.
            var imgIcon = new Image
            {
                Source = new BitmapImage(rotateCounterClockwise
                                             ? new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconRotate_ccw.png", UriKind.Absolute)
                                             : new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconRotate_cw.png", UriKind.Absolute)),
                Height = 20,
                Stretch = Stretch.Uniform
            };

            mi.Icon = imgIcon;
            mi.SetBinding(MenuItem.CommandProperty, b);

            return mi;
        }

        /// <summary>
        /// Replaces the orientation with the value RotateClockwise returns for the current one,
        /// going through the same setter the region switch uses.
        /// </summary>
        private void OnRotateClockwise()
        {
            SensorOrientation = SensorOrientation.RotateClockwise();
        }

        /// <summary>
        /// Counterpart to OnRotateClockwise, using the RotateCounterClockwise value for the current
        /// orientation.
        /// </summary>
        private void OnRotateCounterClockwise()
        {
            SensorOrientation = SensorOrientation.RotateCounterClockwise();
        }
    }
}
