/*
 * Presents a panorama inspector frame on top of the volume panorama view model, adding a
 * visibility, a text colour inversion flag and a bounding thickness for the view to bind to. Each
 * setter goes through CompareSetRaiseProperty with its own backing field. Whenever a model is
 * attached, a listener on the volume's panorama curve copies the curve thickness into
 * BoundingThickness.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Imaging3D;
public class PanoramaInspectorViewModel : MediaFrameVolPanoramaViewModel, IPanoramaInspectorViewModel
{
    private Visibility _visibility;

    private double _boundingThickness;

    private bool _invertTextColor;

    /// <summary>
    /// The getter yields null when the base model is not an inspector model, while the setter's
    /// hard cast throws for a value lacking IMediaFrameVolPanoramaModel.
    /// </summary>
    public new IMediaFramePanoramaInspectorModel Model
    {
        get
        {
            return base.Model as IMediaFramePanoramaInspectorModel;
        }
        set
        {
            base.Model = (IMediaFrameVolPanoramaModel)value;
        }
    }

    public Visibility Visibility
    {
        get
        {
            return _visibility;
        }
        set
        {
            CompareSetRaiseProperty(ref _visibility, value, () => Visibility);
        }
    }

    public bool IsTextColorInverted
    {
        get
        {
            return _invertTextColor;
        }
        set
        {
            CompareSetRaiseProperty(ref _invertTextColor, value, () => IsTextColorInverted);
        }
    }

    public double BoundingThickness
    {
        get
        {
            return _boundingThickness;
        }
        set
        {
            CompareSetRaiseProperty(ref _boundingThickness, value, () => BoundingThickness);
        }
    }

    public PanoramaInspectorViewModel(MediaFrameViewModelBaseDIArgs diArgs)
        : base(diArgs)
    {
        // Visibility goes through its setter, but the flag is written to the field directly, so no
        // notification is raised for it.
        Visibility = Visibility.Visible;
        _invertTextColor = false;
    }

    protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
    {
        base.OnModelChangedAttachListener(listener);
        // Model.Volume must be an IVolumeModel or the cast throws.
        listener.Attach<IVolumeModel, PanoramaRegion>((IVolumeModel)Model.Volume, model => model.PanoramaCurve, OnPanoramaCurveChanged);
    }

    private void OnPanoramaCurveChanged()
    {
        // The thickness is read from the current volume's curve each time it changes.
        BoundingThickness = ((IVolumeModel)Model.Volume).PanoramaCurve.Thickness;
    }
}
