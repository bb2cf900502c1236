/*
 * Holds the state behind a three-pane grayscale editor over one volume: two planar frames (axial
 * and TSA at start) and a 3D perspective frame, all created by the factory over one wrapped volume
 * model. Grayscale window changes are written onto that wrapper, and Apply hands it to the
 * processing token's success handler, while Cancel reports cancellation instead. The left and
 * middle panes get a context menu that swaps their frame type. A swap replaces the frame model,
 * raises SelectedFramesChanged and then re-applies the interaction mode, which ShowCutAreas
 * selects, to every pane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.GrayScaleEditor.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Callbacks;

namespace Evvovik.GrayScaleEditor.Models
{
    internal sealed class GrayScaleEditorModel
    {
        private readonly ChangeViewContextMenuHelper _changeViewContextMenuHelper;
        private readonly ISidexisMediaFrameFactory _sidexisMediaFrameFactory;
        private readonly GrayScaleEditorVolumeModel _grayScaleEditorVolume;
        /// <summary>
        /// Receives the wrapped volume on Apply, or the cancellation on Cancel.
        /// </summary>
        private readonly ProcessingToken<IVolumeModel> _processingToken;
        /// <summary>
        /// Its Callback is invoked with null and then cleared by Apply or Cancel, so one assigned
        /// callback fires at most once.
        /// </summary>
        private readonly CallbackWrapper _callback;
        /// <summary>
        /// Icon keys for the change-view items, filled through out parameters while
        /// CreateContextMenu builds them.
        /// </summary>
        private string _leftContextMenuItemIconUri;
        private string _leftContextMenuItemIconBrushResourceKey;
        private string _middleContextMenuItemIconUri;
        private string _middleContextMenuItemIconBrushResourceKey;
        private EventHandler<SelectedFrameChangedArgs> _selectedFramesChanged;
        private IMediaFrameModel _mediaFrameModelLeft;
        private IMediaFrameModel _mediaFrameModelMiddle;
        /// <summary>
        /// Readonly, unlike the other two frames: the context menu never offers a replacement for
        /// the right pane.
        /// </summary>
        private readonly IMediaFrameVol3DModel _mediaFrameModelRight;
        private bool _showCutAreas;

        public GrayScaleEditorModel(ISidexisMediaFrameFactory sidexisMediaFrameFactory, ChangeViewContextMenuHelper changeViewContextMenuHelper, IVolumeModel volume, ProcessingToken<IVolumeModel> processingToken, CallbackWrapper callback)
        {
            _changeViewContextMenuHelper = changeViewContextMenuHelper;
            _sidexisMediaFrameFactory = sidexisMediaFrameFactory;
            // The initial frames and every replacement frame are created over this one wrapper,
            // which is also what Apply passes to the token.
            _grayScaleEditorVolume = new GrayScaleEditorVolumeModel(volume);
            _processingToken = processingToken;
            _callback = callback;

            // Set before the frames exist, so the GrayscaleInteraction applied at the end of the
            // constructor matches what UpdateInteractionMode would pick.
            ShowCutAreas = true;

            MediaFrameModelLeft = _sidexisMediaFrameFactory.CreateFrame(_grayScaleEditorVolume, (MFType)MFTypes.PlanarSliceAxial);
            MediaFrameModelMiddle = _sidexisMediaFrameFactory.CreateFrame(_grayScaleEditorVolume, (MFType)MFTypes.PlanarSliceTSA);
            // The as cast yields null if the factory's frame is not a 3D volume model, so later
            // uses of the right frame check for null.
            _mediaFrameModelRight = _sidexisMediaFrameFactory.CreateFrame(_grayScaleEditorVolume, (MFType)MFTypes.Perspective3D) as IMediaFrameVol3DModel;
            if (MediaFrameModelRight != null)
                MediaFrameModelRight.Mesh = null;

            SetInteractionMode(new GrayscaleInteraction());
        }

        public event EventHandler<SelectedFrameChangedArgs> SelectedFramesChanged
        {
            add { _selectedFramesChanged += value; }
            remove { _selectedFramesChanged -= value; }
        }

        public IMediaFrameModel MediaFrameModelLeft
        {
            get { return _mediaFrameModelLeft; }
            private set { _mediaFrameModelLeft = value; }
        }

        public IMediaFrameModel MediaFrameModelMiddle
        {
            get { return _mediaFrameModelMiddle; }
            private set { _mediaFrameModelMiddle = value; }
        }

        public IMediaFrameVol3DModel MediaFrameModelRight => _mediaFrameModelRight;

        public bool ShowCutAreas
        {
            get { return _showCutAreas; }
            set { _showCutAreas = value; }
        }

        /// <summary>
        /// The window is stored before OnSuccess runs, so the token receives the volume with the
        /// final adjustment already set.
        /// </summary>
        public void Apply(double relativeCenter, double relativeWidth, double boneValueShift)
        {
            UpdateGrayscaleWindow(relativeCenter, relativeWidth, boneValueShift);
            _processingToken.OnSuccess.Invoke(_grayScaleEditorVolume);
            _callback.Callback?.Invoke(null);
            // Clearing stops a later Apply or Cancel from invoking the same callback again.
            _callback.Callback = null;
        }

        /// <summary>
        /// Only replaces the wrapper's EffectiveGrayscaleAdjustment and reports nothing, so it can
        /// run repeatedly before Apply.
        /// </summary>
        public void UpdateGrayscaleWindow(double relativeCenter, double relativeWidth, double boneValueShift) =>
            _grayScaleEditorVolume.EffectiveGrayscaleAdjustment = new GrayscaleAdjustment(relativeCenter, relativeWidth, boneValueShift);

        public void Cancel()
        {
            _processingToken.OnCancellation();
            _callback.Callback?.Invoke(null);
            _callback.Callback = null;
        }

        public void CreateContextMenu(IMediaFrameViewModelVolProjection frame)
        {
            if (frame is null) return;

            // Frames are matched to panes by reference to their model; the 3D pane gets no
            // change-view item.
            if (MediaFrameModelRight == frame.Model)
                return;
            // Separate ifs, so a model shared by both panes would receive two items.
            if (MediaFrameModelLeft == frame.Model)
            {
                ContextMenuCollection contextMenuItem = frame.ContextMenuConfig.Children;
                contextMenuItem.Add(new ContextMenuItem(null, CreateChangeFrameTypeItems(frame, out _leftContextMenuItemIconUri, out _leftContextMenuItemIconBrushResourceKey))
                    { Text = Resources.ChangeViewContextMenuItem, IconResourceKey = _leftContextMenuItemIconUri, IconBrushResourceKey = _leftContextMenuItemIconBrushResourceKey });
            }
            if (MediaFrameModelMiddle == frame.Model)
            {
                ContextMenuCollection contextMenuItem = frame.ContextMenuConfig.Children;
                contextMenuItem.Add(new ContextMenuItem(null, CreateChangeFrameTypeItems(frame, out _middleContextMenuItemIconUri, out _middleContextMenuItemIconBrushResourceKey))
                { Text = Resources.ChangeViewContextMenuItem, IconResourceKey = _middleContextMenuItemIconUri, IconBrushResourceKey = _middleContextMenuItemIconBrushResourceKey });
            }
        }

        /// <summary>
        /// Each pane is null-checked because the right frame is null when the factory did not
        /// return a 3D volume model.
        /// </summary>
        public void SetInteractionMode(IInteraction interaction)
        {
            if (MediaFrameModelLeft != null)
                MediaFrameModelLeft.SetInteraction(interaction);
            if (MediaFrameModelMiddle != null)
                MediaFrameModelMiddle.SetInteraction(interaction);
            if (MediaFrameModelRight != null)
                MediaFrameModelRight.SetInteraction(interaction);
        }

        /// <summary>
        /// With cut areas hidden, NoSpecificInteraction replaces GrayscaleInteraction on all panes.
        /// </summary>
        public void UpdateInteractionMode() => SetInteractionMode(ShowCutAreas ? new GrayscaleInteraction() : new NoSpecificInteraction());

        /// <summary>
        /// The second lambda enables an item only when its type's text resource is not contained in
        /// the current frame type's text. For an axial frame, the axial item is disabled and every
        /// other type stays selectable.
        /// </summary>
        private IEnumerable<ContextMenuItem> CreateChangeFrameTypeItems(IMediaFrameViewModelVolProjection frame, out string iconUri, out string IconBrushResourceKey)
        {
            var result = _changeViewContextMenuHelper.CreateItems(
                frameType => ExecuteSelectedFramesChanged(frame, frameType),
                frameType => !frame.Model.GetMFType().ToTextResource().Contains(frameType.ToTextResource()))
                    .ToList();

            // The 3D perspective type is removed by its display text, so a planar pane cannot be
            // switched to 3D.
            result.RemoveAll(x => x.Text == MFTypes.Perspective3D.ToTextResource());

            iconUri = string.Empty;
            IconBrushResourceKey = string.Empty;

            // The first disabled item stands for the current type, and its icon becomes the parent
            // item's icon. If no item is disabled, both outputs stay empty strings.
            var firstItem = result.FirstOrDefault(x => !x.Command.CanExecute(null));
            if (firstItem != null)
            {
                iconUri = firstItem.IconResourceKey;
                IconBrushResourceKey = firstItem.IconBrushResourceKey;
            }

            return result;
        }

        private void ExecuteSelectedFramesChanged(IMediaFrameViewModelVolProjection frame, MFType frameType)
        {
            try
            {
                // Interaction is cleared on the existing panes before the frame is replaced. The
                // finally block then re-applies it, so the new frame gets it too.
                SetInteractionMode(new NoSpecificInteraction());

                // Matching uses the Guid of the clicked frame's model. The event arguments carry
                // the new model first and the replaced one second.
                if (frame.Model.Guid == MediaFrameModelLeft.Guid)
                {
                    MediaFrameModelLeft = _sidexisMediaFrameFactory.CreateFrame(_grayScaleEditorVolume, frameType);
                    _selectedFramesChanged?.Invoke(this, new SelectedFrameChangedArgs(MediaFrameModelLeft, (IMediaFrameModel)frame.Model));
                }
                if (frame.Model.Guid == MediaFrameModelMiddle.Guid)
                {
                    MediaFrameModelMiddle = _sidexisMediaFrameFactory.CreateFrame(_grayScaleEditorVolume, frameType);
                    _selectedFramesChanged?.Invoke(this, new SelectedFrameChangedArgs(MediaFrameModelMiddle, (IMediaFrameModel)frame.Model));
                }
            }
            finally
            {
                // Runs even if the factory or an event handler throws, so the panes never stay
                // without their normal interaction.
                UpdateInteractionMode();
            }
        }
    }
}
