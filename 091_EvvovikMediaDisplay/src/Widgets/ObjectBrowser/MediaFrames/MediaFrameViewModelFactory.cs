/*
 * Turns a media frame model into the object browser view model that fits its kind, handing each
 * one the UI dispatcher and the workspace of the current media session. ToViewModel tests the
 * model against the two specialised frame interfaces in turn. Any model that matches neither gets
 * the plain base view model, so every call returns a view model.
 */
#region Usings

using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Threading.Contracts;

#endregion

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    public class MediaFrameViewModelFactory
    {
        #region Construction and Initialization

        /// <summary>
        /// Only the session manager is kept, not a workspace, so the workspace is looked up again
        /// on every ToViewModel call.
        /// </summary>
        public MediaFrameViewModelFactory(IMediaSessionManager mediaSessionManager, IUIDispatcherContext uiDispatcher)
        {
            _mediaSessionManager = mediaSessionManager;
            _uiDispatcher = uiDispatcher;
        }

        #endregion

        #region Methods

        public ObjectBrowserMediaFrameViewModel ToViewModel(IMediaFrameModel mediaFrameModel)
        {
            // The order of the type checks decides the result for a model that matches both
            // interfaces: the 3D check comes first, so such a model gets the 3D view model.
            if (mediaFrameModel is IMediaFrameVol3DModel)
            {
                // CurrentMediaSession.CurrentMediaWorkspace is read at call time, so each view
                // model is tied to the workspace that is current when it is built, not when the
                // factory was created.
                return new ObjectBrowserMediaFrameVol3DViewModel((IMediaFrameVol3DModel) mediaFrameModel,
                                                                 _mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace,
                                                                 _uiDispatcher);
            }
            if (mediaFrameModel is IMediaFrameVolSliceProjection)
            {
                return new ObjectBrowserMediaFrameVolSliceProjectionViewModel((IMediaFrameVolSliceProjection) mediaFrameModel,
                                                                              _mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace,
                                                                              _uiDispatcher);
            }
            // This is the fallback for every other frame model, which exposes only the base
            // members.
            return new ObjectBrowserMediaFrameViewModel(mediaFrameModel,
                                                        _mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace,
                                                        _uiDispatcher);
        }

        #endregion

        #region Data

        private readonly IUIDispatcherContext _uiDispatcher;
        private IMediaSessionManager _mediaSessionManager;

        #endregion
    }
}
