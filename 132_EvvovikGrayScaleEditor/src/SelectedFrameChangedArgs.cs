/*
 * Event data that carries the previously selected and the newly selected media frame models, which
 * are fixed when it is constructed and exposed as internal read-only properties.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.GrayScaleEditor
{
    internal class SelectedFrameChangedArgs : EventArgs
    {
        private readonly IMediaFrameModel _oldMediaFrameModel;
        private readonly IMediaFrameModel _newMediaFrameModel;

        /// <summary>
        /// The new frame comes first and the old frame second, the reverse of the order the
        /// properties are declared in.
        /// </summary>
        internal SelectedFrameChangedArgs(IMediaFrameModel newMediaFrameModel, IMediaFrameModel oldMediaFrameModel)
        {
            _newMediaFrameModel = newMediaFrameModel;
            _oldMediaFrameModel = oldMediaFrameModel;
        }

        internal IMediaFrameModel OldMediaFrameModel
        {
            get { return _oldMediaFrameModel; }
        }

        internal IMediaFrameModel NewMediaFrameModel
        {
            get { return _newMediaFrameModel; }
        }
    }
}
