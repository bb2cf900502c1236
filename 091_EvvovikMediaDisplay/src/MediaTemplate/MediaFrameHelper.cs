namespace Evvovik.MediaDisplay.MediaTemplate;

using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Container.Contracts;

/// <summary>
/// Provides interfaces for resolving and storing media objects within the program
/// in order to avoid excessive resolving and to mitigate garbage collection problems.
/// </summary>
public class MediaFrameHelper
{
    /// <summary>
    /// Source of the frame models; each model is resolved from it at most once per helper.
    /// </summary>
    private readonly IOwsContainer _container;

    /// <summary>
    /// These stay null until their getter first runs, so a model that is never used is never
    /// resolved.
    /// </summary>
    private IMediaFrameRasterImageModel? _mediaFrame2DRasterImageModel;
    private IMediaFrameVol3DModel? _mediaFrame3DModel;
    private IMediaFrameVolSliceModel? _mediaFrame3DSliceModel;

    /// <summary>
    /// Interface for 2d media Frames
    /// </summary>
    public IMediaFrameRasterImageModel MediaFrame2DRasterImageModel
    {
        get
        {
            // After the first resolve the same instance is returned on every later call, so all
            // callers share one 2D model.
            if (_mediaFrame2DRasterImageModel is null)
                _mediaFrame2DRasterImageModel = _container.Resolve<IMediaFrameRasterImageModel>();

            return _mediaFrame2DRasterImageModel;
        }
    }

    /// <summary>
    /// Interface for cone beam media Mpr media Frames
    /// </summary>
    public IMediaFrameVol3DModel MediaFrame3DModel
    {
        get
        {
            // Resolved lazily once and then reused, like the 2D model.
            if (_mediaFrame3DModel is null)
                _mediaFrame3DModel = _container.Resolve<IMediaFrameVol3DModel>();

            return _mediaFrame3DModel;
        }
    }

    /// <summary>
    /// Gets the media frame 3D slice model.
    /// </summary>
    /// <value>
    /// The media frame 3D slice model.
    /// </value>
    public IMediaFrameVolSliceModel MediaFrame3DSliceModel
    {
        get
        {
            // Resolved lazily once and then reused; this is separate from the 3D volume model.
            if (_mediaFrame3DSliceModel is null)
                _mediaFrame3DSliceModel = _container.Resolve<IMediaFrameVolSliceModel>();

            return _mediaFrame3DSliceModel;
        }
    }
}
