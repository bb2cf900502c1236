/*
 * A view model for one positioned image inside a rendering: it holds a layout frame, order,
 * orientation, image and anatomic regions, and sets IsModified whenever one of these persistent
 * values changes. VisualFrame is derived state, recomputed from Frame plus VisualOffset whenever
 * either changes, so that the item can be shown shifted without its layout frame changing. The
 * view model tracks its parent's PropertyChanged events and its own region collection's
 * CollectionChanged events and routes them to overridable handlers. Drag and mouse entry points
 * are empty virtual hooks for subclasses to fill.
 */
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Exposure.Common.Viewsets
{
    public class RenderingItemViewModel : ViewModelBase, IRenderingItemViewModel
    {
        private IRenderingViewModel _parent;
        private string _mediaDescriptorLogicalName;
        private SensorOrientation _sensorOrientation;
        private Rect _frame;
        private int _orderPosition;
        private ObservableCollection<IAnatomicRegion> _anatomicRegions;
        private Guid _imageGuid;
        private ImageSource _image;
        private int _zIndex;
        private Rect _visualFrame;
        private Vector _visualOffset;
        private bool _isModified;
        private bool _isSelectable;
        private bool _isIconRendering;
        private bool _isPreviewRendering;
        private bool _isDeleted;
        private bool _isHidden;
        private bool _allowDrop;
        private bool _isDragSource;
        private bool _isDropTarget;

        /// <summary>
        /// Fields are written directly rather than through the setters, so construction leaves
        /// IsModified false. ZIndex starts equal to orderPosition, and VisualFrame equals frame
        /// because the offset starts at zero.
        /// </summary>
        public RenderingItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation,
            Rect frame, int orderPosition, Guid imageGuid, ImageSource image,
            IEnumerable<IAnatomicRegion> anatomicRegions)
        {
            _mediaDescriptorLogicalName = mediaDescriptorLogicalName;
            _sensorOrientation = sensorOrientation;
            _frame = frame;
            _orderPosition = orderPosition;
            _imageGuid = imageGuid;
            _image = image;
            _zIndex = _orderPosition;
            _visualFrame = _frame;
            _visualOffset = new Vector();

            // The regions are copied into a new collection, and a null sequence throws
            // ArgumentNullException. The handler is attached so that adding or removing a region
            // later marks the item modified.
            _anatomicRegions = new ObservableCollection<IAnatomicRegion>(anatomicRegions);
            _anatomicRegions.CollectionChanged += HandleAnatomicRegionsCollectionChanged;
        }

        public IRenderingViewModel Parent
        {
            get => _parent;
            // The first lambda detaches HandleParentPropertyChanged from whatever _parent holds
            // when it runs, and the second attaches it. This way, only the current parent's
            // changes reach the handler, and a null parent is skipped on both sides.
            set => CompareSetRaiseProperty(ref _parent, value, () =>
            {
                if (_parent != null)
                    _parent.PropertyChanged -= HandleParentPropertyChanged;
            }, () =>
            {
                if (_parent != null)
                    _parent.PropertyChanged += HandleParentPropertyChanged;
            }, () => Parent);
        }

        public string MediaDescriptorLogicalName
        {
            get => _mediaDescriptorLogicalName;
            protected set => CompareSetRaiseProperty(ref _mediaDescriptorLogicalName, value, null, null, () => MediaDescriptorLogicalName, () =>
            {
                IsModified = true;
            });
        }

        public SensorOrientation SensorOrientation
        {
            get => _sensorOrientation;
            protected set
            {
                if (value == _sensorOrientation)
                    return;

                // Undefined is rejected, so once a defined orientation is set it cannot be cleared
                // through this setter. The constructor can still store Undefined.
                if (value == SensorOrientation.Undefined)
                    return;

                _sensorOrientation = value;

                // The change notification is raised before IsModified flips, so listeners see the
                // new orientation first.
                RaisePropertyChanged("SensorOrientation");

                IsModified = true;
            }
        }

        public Rect Frame
        {
            get => _frame;
            protected set => CompareSetRaiseProperty(ref _frame, value, null, null, () => Frame, () =>
            {
                IsModified = true;

                // VisualFrame keeps Frame's size and moves its location by VisualOffset. For
                // example, a frame at (10,20) sized 100x50 with offset (5,-3) yields a visual
                // frame at (15,17) sized 100x50.
                VisualFrame = new Rect(Frame.Location + VisualOffset, Frame.Size);
            });
        }

        public int OrderPosition
        {
            get => _orderPosition;
            protected set => CompareSetRaiseProperty(ref _orderPosition, value, null, null, () => OrderPosition, () =>
            {
                IsModified = true;
            });
        }

        public ObservableCollection<IAnatomicRegion> AnatomicRegions
        {
            get => _anatomicRegions;
            // Replacing the collection moves the change handler from the old instance to the new
            // one, and the guards allow null on either side.
            protected set => CompareSetRaiseProperty(ref _anatomicRegions, value, () =>
            {
                if (_anatomicRegions == null)
                    return;

                _anatomicRegions.CollectionChanged -= HandleAnatomicRegionsCollectionChanged;
            }, () =>
            {
                if (_anatomicRegions != null)
                    _anatomicRegions.CollectionChanged += HandleAnatomicRegionsCollectionChanged;
            },
            () => AnatomicRegions, () =>
            {
                // A whole-collection replacement goes through the same update path as in-place
                // edits, so it also sets IsModified. After that, the OnAnatomicRegionsChanged hook
                // runs.
                UpdateOnAnatomicRegionsCollectionChanged();

                OnAnatomicRegionsChanged();
            });
        }

        public Guid ImageGuid
        {
            get => _imageGuid;
            protected set => CompareSetRaiseProperty(ref _imageGuid, value, null, null, () => ImageGuid, () =>
            {
                IsModified = true;
            });
        }

        public ImageSource Image
        {
            get => _image;
            protected set => CompareSetRaiseProperty(ref _image, value, null, null, () => Image, () =>
            {
                IsModified = true;
            });
        }

        /// <summary>
        /// ZIndex is seeded from OrderPosition only in the constructor. Later OrderPosition changes
        /// do not update it, and changing ZIndex does not set IsModified.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return _zIndex;
            }
            set
            {
                CompareSetRaiseProperty(ref _zIndex, value, () => ZIndex);
            }
        }

        public Rect VisualFrame
        {
            get => _visualFrame;
            protected set => CompareSetRaiseProperty(ref _visualFrame, value, null, null, () => VisualFrame);
        }

        public Vector VisualOffset
        {
            get => _visualOffset;
            // VisualOffset is public and, unlike Frame, does not set IsModified. Shifting the
            // displayed position therefore never counts as a persistent change.
            set => CompareSetRaiseProperty(ref _visualOffset, value, null, null, () => VisualOffset, () =>
            {
                VisualFrame = new Rect(Frame.Location + VisualOffset, Frame.Size);
            });
        }

        public bool IsModified
        {
            get => _isModified;
            // The setters in this class only ever set this flag to true. Clearing it is left to
            // callers through this public setter.
            set => CompareSetRaiseProperty(ref _isModified, value, () => IsModified);
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => CompareSetRaiseProperty(ref _isSelectable, value, () => IsSelectable);
        }

        public bool IsIconRendering
        {
            get => _isIconRendering;
            set => CompareSetRaiseProperty(ref _isIconRendering, value, () => IsIconRendering);
        }

        public bool IsPreviewRendering
        {
            get => _isPreviewRendering;
            set => CompareSetRaiseProperty(ref _isPreviewRendering, value, () => IsPreviewRendering);
        }

        public bool IsDeleted
        {
            get => _isDeleted;
            set => CompareSetRaiseProperty(ref _isDeleted, value);
        }

        public bool IsHidden
        {
            get => _isHidden;
            set => CompareSetRaiseProperty(ref _isHidden, value);
        }

        public bool AllowDrop
        {
            get => _allowDrop;
            set => CompareSetRaiseProperty(ref _allowDrop, value, () => AllowDrop);
        }

        public bool IsDragSource
        {
            get => _isDragSource;
            protected set => CompareSetRaiseProperty(ref _isDragSource, value, () => IsDragSource);
        }

        public bool IsDropTarget
        {
            get => _isDropTarget;
            protected set => CompareSetRaiseProperty(ref _isDropTarget, value, () => IsDropTarget);
        }

        /// <summary>
        /// DragEnter and the following seven methods receive the view and the event data and do
        /// nothing here. Subclasses override only the interactions they support.
        /// </summary>
        public virtual void DragEnter(ViewsetItemView view, object data)
        {
        }

        public virtual void DragLeave(ViewsetItemView view, object data)
        {
        }

        public virtual void DragOver(ViewsetItemView view, object data)
        {
        }

        public virtual void Drop(ViewsetItemView view, object data)
        {
        }

        public virtual void GiveFeedback(ViewsetItemView view, object data)
        {
        }

        public virtual void MouseMove(ViewsetItemView view, object data)
        {
        }

        public virtual void PreviewMouseDown(ViewsetItemView view, object data)
        {
        }

        public virtual void QueryContinueDrag(ViewsetItemView view, object data)
        {
        }

        /// <summary>
        /// This handler fires for every in-place add, remove, replace, move or reset on the current
        /// regions collection.
        /// </summary>
        protected virtual void HandleAnatomicRegionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateOnAnatomicRegionsCollectionChanged();
        }

        /// <summary>
        /// This is an empty hook that receives property changes from the current Parent only,
        /// because of the subscription handling in the Parent setter.
        /// </summary>
        protected virtual void HandleParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Both in-place edits and whole-collection replacement funnel through this method. An
        /// override that does not call the base method stops region changes from setting
        /// IsModified.
        /// </summary>
        protected virtual void UpdateOnAnatomicRegionsCollectionChanged()
        {
            IsModified = true;
        }

        /// <summary>
        /// This runs only after the AnatomicRegions property itself is replaced, not on edits
        /// inside the collection.
        /// </summary>
        protected virtual void OnAnatomicRegionsChanged()
        {
        }
    }
}
