/*
 * View model for one image slot of a viewset. It holds odontogram region sets, a sensor guidance
 * image, a size limit for its frame, and a backup of its anatomic regions for restoring them. It
 * also lets the user swap images by drag and drop between slots that share the same parent
 * InstanceViewModel, which holds the shared drag state. The flow is: PreviewMouseDown registers
 * the slot with the parent; MouseMove starts a blocking DoDragDrop once the pointer passes the
 * drag threshold; DragEnter and DragLeave preview the swap on the targets; Drop exchanges
 * ImageGuids; MouseMove then cleans up. An OdontogramHelper built over SelectedRegions and
 * AnatomicRegions is started in the constructor and replaced whenever the regions change.
 */
#region #Imports
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using Evvovik.Presentation.MediaManagement;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Tools.Extensions;

using Evvovik.Exposure.Client.Viewsets.Enums;
using DragEventArgs = System.Windows.DragEventArgs;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using ViewsetItemView = Evvovik.Exposure.Common.Viewsets.ViewsetItemView;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using System.Windows.Media;
#endregion

namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    /// <summary>
    /// Specifies the ViewsetItemViewModel for instances
    /// </summary>
    internal class InstanceItemViewModel : RenderingItemViewModel, IInstanceItemViewModel, IOdontogramSupporter
    {
        #region @@@@@ Fields @@@@@

        /// <summary>
        /// Built once in the constructor by the region factory (flag true here, false for the
        /// permanent set) and never replaced, so bindings to these collections stay valid.
        /// </summary>
        private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions;
        private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion;
        /// <summary>
        /// Filled only through the OdontogramHelper, which receives this same instance each time it
        /// is rebuilt.
        /// </summary>
        private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions;
        private readonly IUIDispatcherContext _dispatcherContext;
        /// <summary>
        /// Holds a list copy of AnatomicRegions taken when restoration is enabled; Restore rebuilds
        /// the regions from it, and it is null while restoration is disabled.
        /// </summary>
        private IList<IAnatomicRegion> _backup;
        private ContextMenu _contextMenu;
        /// <summary>
        /// The drop target's own image, parked while the dragged image is previewed on it, and put
        /// back in DragLeave.
        /// </summary>
        private ImageSource _dragDropBackupImage;
        /// <summary>
        /// Feedback window that follows the mouse during a drag: created in MouseMove, moved in
        /// GiveFeedback, closed after DoDragDrop returns.
        /// </summary>
        private Window _dragDropFeedbackItem;
        /// <summary>
        /// Scratch copies of this item's deleted and hidden flags, used to exchange them with the
        /// drag source during DragEnter and DragLeave.
        /// </summary>
        private bool _dragDropSwapIsDeleted;
        private bool _dragDropSwapIsHidden;
        private bool _isOdontogramEnabled;
        private bool _isRestorationEnabled;
        private Size _maximumSize;
        private OdontogramHelper _odontogramHelper;
        private ImageSource _sensorGuidance;
        private bool _showLabels;
        /// <summary>
        /// Pointer position from the last PreviewMouseDown; MouseMove measures the drag distance
        /// from it.
        /// </summary>
        private Point _startPosition;
        private Submode _submode;
        #endregion

        #region #Ctors
        /// <summary>
        /// Calls the base constructor first so AnatomicRegions is available for the guidance lookup
        /// and the helper below. Items start selectable, with the odontogram and labels enabled.
        /// </summary>
        public InstanceItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation,
            Rect frame, int orderPosition, Guid imageGuid,
            ImageSource image, Size maximumSize, IEnumerable<IAnatomicRegion> anatomicRegions, IUIDispatcherContext dispatcherContext)
            : base(mediaDescriptorLogicalName, sensorOrientation, frame, orderPosition, imageGuid, image, anatomicRegions)
        {
            _mixedDentionRegions = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
            _permanentDentionRegion = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));
            _selectedRegions = new ObservableCollection<OdontogramAnatomicRegion>();

            // Reads the orientation through this class's property, which forwards to the base
            // value just set by the base constructor.
            _sensorGuidance = SensorOrientation.TryGetSensorGuidance(SettingsAdapter.SensorHolderSystem, AnatomicRegions);
            _maximumSize = maximumSize;
            _isOdontogramEnabled = true;
            _showLabels = true;
            IsSelectable = true;

            _dispatcherContext = dispatcherContext;
            // Must come after _selectedRegions is created, because the helper takes that instance
            // and later syncs into it.
            this._odontogramHelper = new OdontogramHelper(this._selectedRegions, this.AnatomicRegions, dispatcherContext);

            // A reset notification is raised on the current regions before syncing starts, so the
            // helper begins from the full existing contents.
            this._odontogramHelper.RaiseNotifyCollectionChangedActionResetOn(this.AnatomicRegions);
            this._odontogramHelper.StartSync();
        }
        #endregion

        #region #Properties

        /// <summary>
        /// Its setter is protected; outside code sets it through DefineContextMenu.
        /// </summary>
        public ContextMenu ContextMenu
        {
            get { return _contextMenu; }
            protected set
            {
                CompareSetRaiseProperty(ref _contextMenu, value, () => ContextMenu);
            }
        }
        /// <summary>
        /// Forwards both accessors to the base member; the cast selects the base property instead
        /// of this one, which would otherwise recurse.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return ((RenderingItemViewModel)this).Image;
            }
            set
            {
                base.Image = value;
            }
        }
        /// <summary>
        /// Same forwarding as Image. Drop swaps these values between two items to exchange their
        /// images.
        /// </summary>
        public Guid ImageGuid
        {
            get
            {
                return ((RenderingItemViewModel)this).ImageGuid;
            }
            set
            {
                base.ImageGuid = value;
            }
        }
        public bool IsOdontogramEnabled
        {
            get { return _isOdontogramEnabled; }
            set
            {
                CompareSetRaiseProperty(ref _isOdontogramEnabled, value, () => IsOdontogramEnabled);
            }
        }
        public bool IsRestorationEnabled
        {
            get { return _isRestorationEnabled; }
            set
            {
                // After the value is stored, the lambda takes a fresh list copy of the current
                // regions when the flag is true and drops the backup when it is false. For
                // example, enabling it with 3 regions keeps those 3 references even if
                // AnatomicRegions is edited later.
                CompareSetRaiseProperty(ref _isRestorationEnabled, value, null,
                    () =>
                    {
                        // create hard copy
                        Backup = _isRestorationEnabled ? new List<IAnatomicRegion>(AnatomicRegions) : null;
                    }, () => this.IsRestorationEnabled);
            }
        }

        public Size MaximumSize
        {
            get { return _maximumSize; }
            protected set
            {
                // The callback marks the item as modified. PerformFrameUpdateConditionally uses
                // this value as the bound for a reshaped frame, and Size.Empty turns that
                // reshaping off.
                CompareSetRaiseProperty(ref _maximumSize, value, null, null, () => MaximumSize,
                    () =>
                    {
                        IsModified = true;
                    }, null);
            }
        }

        public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions
        {
            get { return this._mixedDentionRegions; }
        }

        public IInstanceViewModel Parent
        {
            get
            {
                return (IInstanceViewModel)base.Parent;
            }
            // After assigning the base parent, Submode and AllowDrop are taken over from an
            // InstanceViewModel parent. For any other parent type both keep their previous values.
            set
            {
                ((RenderingItemViewModel)this).Parent = value;
                InstanceViewModel instanceViewModel = ((RenderingItemViewModel)this).Parent as InstanceViewModel;
                if (instanceViewModel != null)
                {
                    Submode = instanceViewModel.Submode;
                    ((RenderingItemViewModel)this).AllowDrop = Submode.Swapping == Submode;
                }
            }
        }

        IRenderingViewModel IRenderingItemViewModel.Parent
        {
            get
            {
                return Parent;
            }
            set
            {
                // The explicit cast throws InvalidCastException for a parent that does not
                // implement IInstanceViewModel; null passes through.
                Parent = (IInstanceViewModel)value;
            }
        }

        /// <summary>
        /// Gets the anatomic regions of a permanent denition
        /// </summary>
        public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion
        {
            get { return _permanentDentionRegion; }
        }

        /// <summary>
        /// Gets the odontogram anatomic regions.
        /// </summary>
        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions
        {
            get { return _selectedRegions; }
        }

        public ImageSource SensorGuidance
        {
            get { return _sensorGuidance; }
            protected set
            {
                CompareSetRaiseProperty(ref _sensorGuidance, value, null, null, () => SensorGuidance,
                    () =>
                    {
                        IsModified = true;
                    }, null);
            }
        }

        public new SensorOrientation SensorOrientation
        {
            get
            {
                return ((RenderingItemViewModel)this).SensorOrientation;
            }
            protected set
            {
                // The old value is captured first, and the comparison reads the property back, so
                // it tests what the base actually stored. Guidance and frame are updated only on a
                // real change.
                SensorOrientation sensorOrientation = SensorOrientation;
                base.SensorOrientation = (value);
                if (sensorOrientation != SensorOrientation)
                {
                    this.SensorGuidance = this.SensorOrientation.TryGetSensorGuidance(SettingsAdapter.SensorHolderSystem, AnatomicRegions);
                    // Needs the previous orientation to tell whether the frame switches between
                    // landscape and portrait.
                    PerformFrameUpdateConditionally(sensorOrientation);
                }
            }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            set
            {
                CompareSetRaiseProperty(ref _showLabels, value, () => ShowLabels);
            }
        }

        public Submode Submode
        {
            get { return _submode; }
            set
            {
                CompareSetRaiseProperty(ref _submode, value, () => Submode);
            }
        }
        /// <summary>
        /// The setter stores the list as given.
        /// </summary>
        protected IList<IAnatomicRegion> Backup
        {
            get { return this._backup; }
            set { this._backup = value; }
        }

        #endregion

        #region #Public Methods

        /// <summary>
        /// Defines the context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu.</param>
        /// <param name="overwrite">if set to <c>true</c> the context menu shall be overwritten.</param>
        public virtual void DefineContextMenu(ContextMenu contextMenu, bool overwrite)
        {
            // The first menu is always set; a later call replaces it only when overwrite is true.
            if (overwrite || ContextMenu == null)
                ContextMenu = contextMenu;
        }

        /// <summary>
        /// Performs the DragEnter action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void DragEnter(ViewsetItemView view, object data)
        {
            // Ignores drags whose payload comes from an item under a different parent, or that
            // have no usable DragEventArgs.
            if (!this.HasSameDragDropParent(view, data as DragEventArgs))
                return;

            Type dataType = view.GetType();
            DragEventArgs dargArgs = data as DragEventArgs;
            if (dargArgs == null || !dargArgs.Data.GetDataPresent(dataType))
                return;

            InstanceViewModel parent = Parent as InstanceViewModel;
            if (parent == null)
                return;

            // The item is highlighted as a target only if it accepts drops and the drag allows a
            // move.
            IsDropTarget = (AllowDrop
                           && (dargArgs.AllowedEffects & DragDropEffects.Move)
                           == DragDropEffects.Move);

            // This item's flags and image are saved before they are overwritten, so DragLeave can
            // exchange them back.
            _dragDropSwapIsHidden = this.IsHidden;
            _dragDropSwapIsDeleted = this.IsDeleted;

            _dragDropBackupImage = this.Image;
            // Previews the dragged image here. MouseMove removed it from the source and parked it
            // on the parent.
            this.Image = parent.DraggingImage;

            // When the pointer re-enters the source itself, there is nothing to exchange.
            if (this == parent.ViewsetItemDragSource)
                return;

            // Gives the target the source's hidden and deleted state, and gives the source this
            // target's flags and former image. The slots then look as they will after the swap: if
            // the source was hidden and the target was not, the target now appears hidden and the
            // source visible.
            this.IsHidden = parent.ViewsetItemDragSource.IsHidden;
            this.IsDeleted = parent.ViewsetItemDragSource.IsDeleted;
            parent.ViewsetItemDragSource.IsHidden = _dragDropSwapIsHidden;
            parent.ViewsetItemDragSource.IsDeleted = _dragDropSwapIsDeleted;
            parent.ViewsetItemDragSource.Image = this._dragDropBackupImage;
        }

        /// <summary>
        /// Performs the DragLeave action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void DragLeave(ViewsetItemView view, object data)
        {
            if (!this.HasSameDragDropParent(view, data as DragEventArgs))
                return;

            InstanceViewModel parent = Parent as InstanceViewModel;
            if (parent == null)
                return;

            // The current flags are the source's values written in DragEnter, so exchanging again
            // undoes that preview.
            _dragDropSwapIsHidden = this.IsHidden;
            _dragDropSwapIsDeleted = this.IsDeleted;

            if (this != parent.ViewsetItemDragSource)
            {
                this.IsHidden = parent.ViewsetItemDragSource.IsHidden;
                this.IsDeleted = parent.ViewsetItemDragSource.IsDeleted;
                parent.ViewsetItemDragSource.IsHidden = _dragDropSwapIsHidden;
                parent.ViewsetItemDragSource.IsDeleted = _dragDropSwapIsDeleted;
                // The source goes back to having no image, as it had while the drag was running.
                parent.ViewsetItemDragSource.Image = null;
            }
            // Restores the image parked in DragEnter. On the source itself that parked value was
            // null, so the source stays empty.
            this.Image = _dragDropBackupImage;
            _dragDropBackupImage = null;
            this.IsDropTarget = false;
        }

        /// <summary>
        /// Performs the DragOver action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void DragOver(ViewsetItemView view, object data)
        {
            DragEventArgs args = data as DragEventArgs;
            if (args == null)
                return;

            Type dataType = view.GetType();
            // A move is offered only when a move is allowed, the payload is a view of the same
            // type, and its view model shares this item's parent. Everything else is refused.
            if ((args.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move
                  && args.Data.GetDataPresent(dataType) && Parent != null
                  && (Parent == ((ViewsetItemView)args.Data.GetData(dataType)).ViewModel?.Parent))
            {
                args.Effects = DragDropEffects.Move;
            }
            else
            {
                args.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Performs the Drop action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void Drop(ViewsetItemView view, object data)
        {
            if (!this.HasSameDragDropParent(view, data as DragEventArgs))
                return;

            var parent = Parent as InstanceViewModel;
            if (parent == null)
                return;

            // Exchanges the two ImageGuids unless this item is the drag source itself. Dropping an
            // item back on its own slot leaves both untouched.
            if (!(this.IsDropTarget && this.IsDragSource)
                && parent.ViewsetItemDragSource != null
                && this != parent.ViewsetItemDragSource)
            {
                Guid imageGuid = this.ImageGuid;
                this.ImageGuid = parent.ViewsetItemDragSource.ImageGuid;
                parent.ViewsetItemDragSource.ImageGuid = imageGuid;
            }

            // Tells MouseMove, which is still inside DoDragDrop, that the drop succeeded, so it
            // must not put the dragged image back on the source.
            parent.IsDropValid = true;
            this.IsDropTarget = false;
            parent.SelectedViewsetItem = this;
        }

        /// <summary>
        /// Generates the context menu.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="recreate">if set to <c>true</c> the context menu shall be recreated.</param>
        public virtual void GenerateContextMenu(object source, bool recreate)
        {
        }

        /// <summary>
        /// Performs the GiveFeedback action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void GiveFeedback(ViewsetItemView view, object data)
        {
            // Does nothing unless a drag started by this item created the feedback window.
            if (_dragDropFeedbackItem == null)
                return;

            Mouse.OverrideCursor = Cursors.Hand;

            NativePoint nativePoint = new NativePoint();
            ClientViewsetExtensions.GetNativeMousePosition(ref nativePoint);

            // Places the feedback window at the native screen position of the mouse, shifted by
            // the fixed offsets.
            _dragDropFeedbackItem.Left = nativePoint.X + ViewsetDefinitions.DragAndDropFeedbackObjectXOffset;
            _dragDropFeedbackItem.Top = nativePoint.Y + ViewsetDefinitions.DragAndDropFeedbackObjectYOffset;

            GiveFeedbackEventArgs giveFeedBackEventArgs = data as GiveFeedbackEventArgs;
            if (giveFeedBackEventArgs == null)
                return;

            // The args are marked handled only when they have the expected type; the window is
            // moved either way.
            giveFeedBackEventArgs.Handled = true;
        }

        /// <summary>
        /// Performs the MouseMove action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void MouseMove(ViewsetItemView view, object data)
        {
            InstanceViewModel parent = Parent as InstanceViewModel;
            MouseEventArgs mouseEventArgs = data as MouseEventArgs;
            if (parent == null)
                return;

            // A drag may start only from the item registered by PreviewMouseDown. Each later check
            // must also pass: swapping submode, left button held, and a non-empty image id and
            // image.
            if (view.ViewModel != parent.ViewsetItemToStartDragFor)
                return;

            if (Submode != Submode.Swapping)
                return;

            if (mouseEventArgs == null)
                return;

            if (MouseButtonState.Pressed != mouseEventArgs.LeftButton)
                return;

            if (this.ImageGuid == Guid.Empty)
                return;

            if (this.Image == null)
                return;

            // The pointer delta is scaled by the view's scale for this orientation, and the drag
            // starts as soon as either axis reaches the system minimum. With scale (1,1) and a
            // minimum of 4, a delta of (2,1) returns here, while (5,0) starts the drag.
            Vector mouseDragStartPositionDelta = Mouse.GetPosition(view) - _startPosition;

            Vector dragScale = ClientViewsetExtensions.GetScale(view, this.SensorOrientation);

            if (Math.Abs(mouseDragStartPositionDelta.X * dragScale.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(mouseDragStartPositionDelta.Y * dragScale.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // Clearing ViewsetItemToStartDragFor prevents a second drag from starting for the same
            // press.
            parent.ViewsetItemDragSource = this;
            parent.ViewsetItemToStartDragFor = null;
            this.IsDragSource = true;
            _dragDropFeedbackItem = ClientViewsetExtensions.CreateDragDropFeedbackItem(view, SensorOrientation,
                this.Image, this.IsDeleted, this.IsHidden);
            _dragDropFeedbackItem.Show();

            parent.IsDropValid = false;
            // The image moves to the parent while dragging, so DragEnter on other items can show
            // it and this slot appears empty.
            parent.DraggingImage = this.Image;
            this.Image = null;

            // DoDragDrop blocks until the drag ends. All drag events, including Drop on the
            // target, run before the next line.
            DragDrop.DoDragDrop(view, view, DragDropEffects.Move);

            // If no valid drop happened (cancelled, or released outside a matching target), the
            // dragged image returns to this slot.
            if (!parent.IsDropValid)
            {
                this.Image = (ImageSource)parent.DraggingImage;
            }
            // Clears the shared drag state on the parent and this item so the next drag starts
            // clean.
            parent.DraggingImage = null;
            parent.IsDropValid = false;

            if (_dragDropFeedbackItem != null)
            {
                _dragDropFeedbackItem.Close();
                _dragDropFeedbackItem = null;
            }

            this.IsDragSource = false;
            parent.ViewsetItemDragSource = null;
        }

        /// <summary>
        /// Performs the PreviewMouseDown action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void PreviewMouseDown(ViewsetItemView view, object data)
        {
            // Recorded before any check, so MouseMove always measures from the latest press.
            _startPosition = Mouse.GetPosition(view);

            MouseEventArgs mouseEventArgs = data as MouseEventArgs;
            if (mouseEventArgs == null)
                return;

            InstanceViewModel parent = Parent as InstanceViewModel;

            if (parent == null)
                return;

            if (Submode != Submode.Swapping)
                return;

            if (MouseButtonState.Pressed != mouseEventArgs.LeftButton)
                return;

            // Registers this item as the only one allowed to start a drag on the following
            // MouseMove.
            parent.ViewsetItemToStartDragFor = this;
        }

        /// <summary>
        /// Performs the QueryContinueDrag action on the view.
        /// </summary>
        /// <param name="view">the view to perform the action for.</param>
        /// <param name="data"></param>
        public override void QueryContinueDrag(ViewsetItemView view, object data)
        {
            QueryContinueDragEventArgs queryContinueDragEventArgs = data as QueryContinueDragEventArgs;

            if (queryContinueDragEventArgs == null)
            {
                // With unexpected args, only the override cursor set in GiveFeedback is cleared.
                Mouse.OverrideCursor = null;
                return;
            }

            if(queryContinueDragEventArgs.EscapePressed)
            {
                // Escape cancels the drag and puts the parked dragged image back on this source
                // item; MouseMove's own restore afterwards writes the same image.
                queryContinueDragEventArgs.Action = DragAction.Cancel;
                Mouse.OverrideCursor = null;

                InstanceViewModel parent = Parent as InstanceViewModel;
                if (parent != null)
                {
                    this.Image = (ImageSource)parent.DraggingImage;
                }
            }
            else if (queryContinueDragEventArgs.KeyStates.HasFlag(DragDropKeyStates.LeftMouseButton))
            {
                // The drag continues while the left button stays down; releasing it requests a
                // drop.
                queryContinueDragEventArgs.Action = DragAction.Continue;
            }
            else
            {
                queryContinueDragEventArgs.Action = DragAction.Drop;
                Mouse.OverrideCursor = null;
            }

            queryContinueDragEventArgs.Handled = true;
        }

        /// <summary>
        /// Restores the regions of this instance.
        /// </summary>
        public virtual void Restore()
        {
            if (!IsRestorationEnabled)
                return;

            // Does nothing unless restoration is enabled. A null backup yields an empty region
            // collection. A new collection is built, so later edits do not touch Backup.
            AnatomicRegions = new ObservableCollection<IAnatomicRegion>(Backup ?? new List<IAnatomicRegion>());
        }
        #endregion

        #region #Protected Methods
        /// <summary>
        /// Handles the PropertyChanged event of the parent control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void HandleParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to change events from the current parent, and only to its Submode
            // property, applying the same rule as the Parent setter.
            if (Parent != sender)
                return;

            var parent = Parent as InstanceViewModel;

            if (parent == null)
                return;

            if (string.Equals("Submode", e.PropertyName))
            {
                Submode = parent.Submode;
                AllowDrop = Submode.Swapping == Submode;
            }
        }

        /// <summary>
        /// Performs the frame update, if necessary
        /// </summary>
        /// <param name="previousOrientation">The previous orientation.</param>
        protected void PerformFrameUpdateConditionally(SensorOrientation previousOrientation)
        {
            // Runs only when a maximum size is set and both orientations are defined, and only
            // when the orientation flips between landscape (either rotation) and any other value.
            if (Size.Empty == MaximumSize)
                return;

            if (previousOrientation == SensorOrientation.Undefined || SensorOrientation == SensorOrientation.Undefined)
                return;

            bool wasLandscape = previousOrientation == SensorOrientation.Landscape ||
                                previousOrientation == SensorOrientation.Landscape180;
            bool isLandscape = SensorOrientation == SensorOrientation.Landscape ||
                               SensorOrientation == SensorOrientation.Landscape180;

            // nothing to do if the orientation kind did not change
            if (wasLandscape == isLandscape)
                return;

            // nothing to do if the frame already matches the orientation
            if (isLandscape && Frame.Width > Frame.Height)
                return;

            if (!isLandscape && Frame.Height > Frame.Width)
                return;

            // Swaps width and height about the frame's centre, capping each side at the maximum
            // size. Frame (100,50,300,200) turning portrait with a 400x400 maximum gives size
            // 200x300 at (150,0); the centre stays at (250,150).
            Size desiredSize = new Size(
                Frame.Height > MaximumSize.Width ? MaximumSize.Width : Frame.Height,
                Frame.Width > MaximumSize.Height ? MaximumSize.Height : Frame.Width);

            Point desiredPosition = new Point(
                Frame.X + (Frame.Width - Frame.Height)/2.0,
                Frame.Y + (Frame.Height - Frame.Width)/2.0);

            // Each coordinate is clamped: a negative value becomes 0, and one that would push the
            // frame past the maximum is pulled back to maximum minus size, but never below 0.
            Frame = new Rect(desiredPosition.X < 0
                                ? 0
                                : desiredPosition.X + desiredSize.Width > MaximumSize.Width
                                      ? Math.Max(0, MaximumSize.Width - desiredSize.Width)
                                      : desiredPosition.X,
                desiredPosition.Y < 0
                    ? 0
                    : desiredPosition.Y + desiredSize.Height > MaximumSize.Height
                          ? Math.Max(0, MaximumSize.Height - desiredSize.Height)
                          : desiredPosition.Y,
                desiredSize.Width,
                desiredSize.Height);
        }

        /// <summary>
        /// Handles the UpdateOnAnatomicRegionsCollectionChanged event
        /// </summary>
        protected override void UpdateOnAnatomicRegionsCollectionChanged()
        {
            // The base update runs first. The guidance is then recomputed for the new regions
            // through the setter, whose callback marks the item modified.
            base.UpdateOnAnatomicRegionsCollectionChanged();

            // update guidance
            SensorGuidance = this.SensorOrientation.TryGetSensorGuidance(SettingsAdapter.SensorHolderSystem,
                AnatomicRegions);
        }

        /// <summary>
        /// Called when anatomic regions changed.
        /// </summary>
        protected override void OnAnatomicRegionsChanged()
        {
            // The old helper is stopped before it is replaced, so it no longer syncs against the
            // previous collection. The field is null only before the constructor body assigns it,
            // so the check covers calls that arrive earlier.
            if (this._odontogramHelper != null)
            {
                this._odontogramHelper.StopSync();
            }

            // The new helper keeps the same _selectedRegions instance but follows the new
            // AnatomicRegions, and gets the same reset-then-start sequence as the constructor.
            this._odontogramHelper = new OdontogramHelper(this._selectedRegions, this.AnatomicRegions, _dispatcherContext);

            this._odontogramHelper.RaiseNotifyCollectionChangedActionResetOn(this.AnatomicRegions);
            this._odontogramHelper.StartSync();
        }

        #endregion

        #region #Private Methods

        private bool HasSameDragDropParent(ViewsetItemView view, DragEventArgs data)
        {
            // Fails when this item has no parent or the args are missing.
            if (Parent == null)
                return false;

            if (data == null)
                return false;

            Type dataType = view.GetType();
            // The payload must contain an object of the view's runtime type whose view model has
            // the same parent. A null view model yields null, which never equals the non-null
            // Parent.
            return data.Data.GetDataPresent(dataType)
                   && Parent == ((ViewsetItemView)data.Data.GetData(dataType)).ViewModel?.Parent;

        }
        #endregion
    }
}
