using VelnoLin.Fundamentals.Logging;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.Memory;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Interaction logic for ImagePresenterControl.xaml
    /// </summary>
    public partial class ImagePresenterControl : ImagePresenterControlBase, IDisposable
    {
        #region attribute

        /// <summary>
        /// A image always has dimension 2x2
        /// </summary>
        public const double SIZE = 2;

        private readonly ITimelineItemViewModelBase _data;

        private readonly ImagePresenterMirrorControl _mirrorControl;
        private bool _mouseCapture;

        private bool _isOnRightHalf;

        private readonly NotifyPropertyChangedListener _notifyPropertyChangedListener;

        #endregion attribute

        #region event

        /// <summary>
        /// Fires if we click on the image
        /// </summary>
        public event EventHandler<ImageItemInteractionEventArgs> ImageItemClickedEvent = delegate { };

        /// <summary>
        /// Fires if we click on an image
        /// </summary>
        public event EventHandler<ImageItemInteractionEventArgs> ImageMouseDownEvent = delegate { };

        /// <summary>
        /// Fires if we start preview of an image
        /// </summary>
        public event EventHandler<ImageItemInteractionEventArgs> DoImagePreviewEvent = delegate { };

        /// <summary>
        /// Fires if we stop preview of an image
        /// </summary>
        public event EventHandler<ImageItemInteractionEventArgs> UndoImagePreviewEvent = delegate { };

        /// <summary>
        /// Shows the image group summary
        /// </summary>
        public event EventHandler<OwsItemSelectionChangedArgs<ITimelineItemViewModelBase>> FixMediaSummaryEvent = delegate { };

        /// <summary>
        /// Shows the image group summary
        /// </summary>
        public event EventHandler<ImageItemHoverEventArgs> ShowMediaSummaryEvent = delegate { };

        /// <summary>
        /// Hides the image group summary
        /// </summary>
        public event Action HideMediaSummaryEvent = delegate { };

        /// <summary>
        /// This image is stacked but the others are not. Shows the group summary
        /// </summary>
        public event EventHandler FlowStackIfNeededEvent = delegate { };

        /// <summary>
        /// Called when image position changed between front and back
        /// </summary>
        public event EventHandler HalfChangedEvent = delegate { };

        #endregion event

        #region property

        /// <summary>
        /// The data of this image presenter
        /// </summary>
        public ITimelineItemViewModelBase Data
        {
            get { return _data; }
        }

        /// <summary>
        /// The mirror control
        /// </summary>
        public ImagePresenterMirrorControl MirrorControl
        {
            get { return _mirrorControl; }
        }

        /// <summary>
        /// Flag indicating if this image is previewed
        /// </summary>
        public bool IsPreviewed
        {
            get { return _data.IsPreviewed; }
            set { _data.IsPreviewed = value; }
        }

        /// <summary>
        /// Flag indicating if this image is selected
        /// </summary>
        public bool IsSelected
        {
            get { return _data.IsSelected; }
            set { _data.IsSelected = value; }
        }

        /// <summary>
        /// Flag indicating if control is on the right half of the image stack (only valid for flow stacks)
        /// </summary>
        public bool IsOnRightHalf
        {
            get { return _isOnRightHalf; }
        }

        /// <summary>
        /// The position of this image presenter control 
        /// </summary>
        public Point3D Position
        {
            get
            {
                // Taken from the translation only. Scale and rotation do not affect the reported
                // position.
                return new Point3D(TranslateTransformation.OffsetX, TranslateTransformation.OffsetY,
                    TranslateTransformation.OffsetZ);
            }
        }

        /// <summary>
        /// The last position in the app coordinates where the user clicked
        /// </summary>
        public Point MousePositionWhenClicked { get; set; }

        #endregion property

        #region constructor

        public ImagePresenterControl(ITimelineItemViewModelBase data)
        {
            _data = data;
            _notifyPropertyChangedListener = new NotifyPropertyChangedListener();
            // Attached before InitializeComponent. PreviewChanged touches Material and the
            // dispatcher, so a change to IsPreviewed during construction would reach it before the
            // named parts exist.
            _notifyPropertyChangedListener.Attach(_data, t => t.IsPreviewed, PreviewChanged);
            InitializeComponent();

            _mirrorControl = new ImagePresenterMirrorControl();
            _mouseCapture = false;
            _isOnRightHalf = false;

            // In the designer only the plain brushes are shown and no view-model events are
            // subscribed, so Dispose has only the listener to detach.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                SetImageBrushes(Data.BrushWithoutBorder, Data.MirrorBrushWithoutBorder);
                return;
            }

            // These subscriptions keep this control reachable from _data until Dispose removes
            // them.
            _data.ItemSelectedEvent += SelectionChanged;
            _data.BrushesUpdated += DataOnBrushesUpdated;
            _data.UpdateBrushOpacity += OnUpdateBrushOpacity;
            _data.MouseEnterBehaviourEvent += DoMouseEnterBehaviour;
            _data.MouseLeaveBehaviourEvent += DoMouseLeaveBehaviour;

            _data.FlowStackIfNeededEvent += OnFlowStackIfNeededEvent;

            // Sets the initial border from the current selection and preview state.
            RefreshImageBrushes();
        }

        #endregion constructor

        #region destructor

        /// <summary>
        /// Detaches from the view model, including the NotifyPropertyChangedListener attached in
        /// the constructor.
        /// </summary>
        public void Dispose()
        {
            _data.ItemSelectedEvent -= SelectionChanged;
            _data.BrushesUpdated -= DataOnBrushesUpdated;
            _data.UpdateBrushOpacity -= OnUpdateBrushOpacity;
            _data.MouseEnterBehaviourEvent -= DoMouseEnterBehaviour;
            _data.MouseLeaveBehaviourEvent -= DoMouseLeaveBehaviour;
            _data.FlowStackIfNeededEvent -= OnFlowStackIfNeededEvent;
            _notifyPropertyChangedListener.Detach(_data);
        }

        #endregion destructor

        #region public function

        /// <summary>
        /// Public so the view model can trigger the same hover behaviour as a real mouse enter.
        /// </summary>
        public void DoMouseEnterBehaviour()
        {
            DoPreview();
            ShowMediaSummary();
        }

        public void DoMouseLeaveBehaviour()
        {
            UndoPreview();
            HideMediaSummary();
        }

        #endregion public function

        #region events function

        /// <summary>
        /// Mouse down on this image
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            //When the given mouse pointer is over the UI element,  
            //the event follow the bubbling route and fire OnMouseDownMediaTimeline of the  
            //parent object in the visual tree.
            //To prevent this, the event is marked as handled explicitly 
            //unless it is a double click: 

            base.OnMouseLeftButtonDown(e);
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // get mouse position for shooting images on all imagees
            MousePositionWhenClicked = e.GetPosition(Application.Current.MainWindow);

            TimelineView.KeyModifiers keyModifiers;
            // Ctrl takes precedence over Shift when both are held, so only one modifier is ever
            // reported.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                keyModifiers = KeyModifiers.Ctrl;
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                keyModifiers = KeyModifiers.Shift;
            }
            else
            {
                keyModifiers = KeyModifiers.None;
            }

            // _mouseCapture is true only while ImageMouseDownEvent runs. Handlers may move the
            // tile or change the scene during that call, and the resulting MouseEnter or
            // MouseLeave is then ignored, so the preview does not flicker on a click.
            _mouseCapture = true;
            ImageMouseDownEvent(this, new ImageItemInteractionEventArgs(this, _data, keyModifiers));
            _mouseCapture = false;
            ShowMediaSummary();

            // A double click is left unhandled so it bubbles to the parent timeline. A single
            // click is marked handled so the parent's mouse-down handling does not run as well.
            if (e.ClickCount > 1)
            {
                e.Handled = false;
                return;
            }

            e.Handled = true; //We mark event as handled here 
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Same modifier rule as on mouse down: Ctrl beats Shift.
            TimelineView.KeyModifiers keyModifiers;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                keyModifiers = KeyModifiers.Ctrl;
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                keyModifiers = KeyModifiers.Shift;
            }
            else
            {
                keyModifiers = KeyModifiers.None;
            }

            ImageItemInteractionEventArgs imageItemInteractionEventArgs =
                new ImageItemInteractionEventArgs(this, _data, keyModifiers);
            ImageItemClickedEvent(this, imageItemInteractionEventArgs);

            e.Handled = true; //We mark event as handled here                
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            // Handled so the right-button press does not reach the parent. The action itself runs
            // on button up.
            e.Handled = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            // A disabled item ignores right clicks and leaves the event unhandled, so it bubbles
            // on.
            if (!_data.IsEnabled || DesignerProperties.GetIsInDesignMode(this))
                return;

            _data.HandleRightClick();
            e.Handled = true;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (_mouseCapture)
                return;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DoMouseEnterBehaviour();
                e.Handled = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_mouseCapture)
                return;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DoMouseLeaveBehaviour();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Informs about the change of the image preview
        /// </summary>
        private void PreviewChanged()
        {
            RefreshImageBrushes();
            if (IsPreviewed)
                DoImagePreviewEvent(this, new ImageItemInteractionEventArgs(this, _data, KeyModifiers.None));
            else
                UndoImagePreviewEvent(this, new ImageItemInteractionEventArgs(this, _data, KeyModifiers.None));
        }

        /// <summary>
        /// Starts preview of this item, if its not already previewed
        /// </summary>
        private void DoPreview()
        {
            // Guard that makes repeated enter calls idempotent.
            if (IsPreviewed)
                return;
            IsPreviewed = true;
        }

        /// <summary>
        /// Stops preview of this item, if its still previewed
        /// </summary>
        private void UndoPreview()
        {
            // Guard that makes repeated leave calls idempotent.
            if (!IsPreviewed)
                return;

            IsPreviewed = false;
        }

        private void OnFlowStackIfNeededEvent()
        {
            if (FlowStackIfNeededEvent != null)
                FlowStackIfNeededEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Show image group summary
        /// </summary>
        private void ShowMediaSummary()
        {
            ShowMediaSummaryEvent(this, new ImageItemHoverEventArgs(_data));
        }

        /// <summary>
        /// Hide image group summary
        /// </summary>
        private void HideMediaSummary()
        {
            HideMediaSummaryEvent();
        }

        /// <summary>
        /// Gets called when the selection in the media summary got changed. (User moved mouse over view)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectionChanged(object sender, OwsItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            // The summary is fixed only when the item becomes selected. Deselection just redraws
            // the border.
            if (e.IsSelected)
            {
                FixMediaSummaryEvent(sender, e);
            }

            RefreshImageBrushes();
        }

        private void DataOnBrushesUpdated(object sender, EventArgs args)
        {
            RefreshImageBrushes();
        }

        private void SetImageBrushes(Brush imageBrush, Brush mirrorBrush)
        {
            // with little free memory the brushes are used without cloning
            if (new MemoryInfo(LoggerService.GetInstance()).FreeMemoryInBytes < 589824)
            {
                Material.Brush = imageBrush;
                _mirrorControl.MirrorMaterial.Brush = mirrorBrush;
                return;
            }

            // Each tile gets its own copies so that setting the opacity here does not change the
            // brushes held by the view model, which other tiles may also use.
            Material.Brush = imageBrush.Clone();
            _mirrorControl.MirrorMaterial.Brush = mirrorBrush.Clone();
            OnUpdateBrushOpacity();
        }

        private void OnUpdateBrushOpacity()
        {
            if (Material.Brush != null)
            {
                // A frozen brush cannot be modified, and setting Opacity on it would throw. A
                // frozen brush therefore keeps its own opacity.
                if (!Material.Brush.IsFrozen)
                {
                    Material.Brush.Opacity = Data.Opacity;
                }
            }

            if (_mirrorControl.MirrorMaterial.Brush != null)
            {
                if (!_mirrorControl.MirrorMaterial.Brush.IsFrozen)
                {
                    _mirrorControl.MirrorMaterial.Brush.Opacity = Data.Opacity;
                }
            }
        }

        /// <summary>
        /// Set the brush for the imagePresenter and the mirror control
        /// </summary>
        private void RefreshImageBrushes()
        {
            // Priority order: selected border beats previewed border, which beats no border.
            if (IsSelected)
            {
                Dispatcher.BeginInvoke(new Action(() => { SetImageBrushes(Data.BrushWithSelectedBorder, Data.MirrorBrushWithSelectedBorder); }));
                return;
            }

            if (IsPreviewed)
            {
                // The previewed brush is applied synchronously, while the selected and default
                // brushes are queued. A queued update that was posted earlier can still run after
                // this one and overwrite it.
                Dispatcher.Invoke(() => { SetImageBrushes(Data.BrushWithPreviewedBorder, Data.MirrorBrushWithPreviewedBorder); });
                return;
            }

            Dispatcher.BeginInvoke(new Action(() => { SetImageBrushes(Data.BrushWithoutBorder, Data.MirrorBrushWithoutBorder); }));
        }


        /// <summary>
        /// The mirror copies each transform of this tile so the reflection follows position,
        /// rotation and scale.
        /// </summary>
        private void RotateTransformation_OnChanged(object sender, EventArgs e)
        {
            MirrorControl.RotateTransformation.Rotation = RotateTransformation.Rotation;
        }

        private void TranslateTransformation_OnChanged(object sender, EventArgs e)
        {
            MirrorControl.TranslateTransformation.OffsetX = TranslateTransformation.OffsetX;
            MirrorControl.TranslateTransformation.OffsetY = TranslateTransformation.OffsetY;
            MirrorControl.TranslateTransformation.OffsetZ = TranslateTransformation.OffsetZ;

            // Toggle isOnRightHalf
            if (TranslateTransformation.OffsetX > 0 && _isOnRightHalf)
            {
                _isOnRightHalf = false;
                if (HalfChangedEvent != null)
                    HalfChangedEvent(this, null);
                return;
            }
            if (TranslateTransformation.OffsetX < 0 && !_isOnRightHalf)
            {
                _isOnRightHalf = true;
                if (HalfChangedEvent != null)
                    HalfChangedEvent(this, null);
                return;
            }
        }

        private void ScaleTransformation_OnChanged(object sender, EventArgs e)
        {
            MirrorControl.ScaleTransformation.ScaleX = ScaleTransformation.ScaleX;
            MirrorControl.ScaleTransformation.ScaleY = ScaleTransformation.ScaleY;
            MirrorControl.ScaleTransformation.ScaleZ = ScaleTransformation.ScaleZ;
        }

        #endregion events function
    }
}
