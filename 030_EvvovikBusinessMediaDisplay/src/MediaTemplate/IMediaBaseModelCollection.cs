/*
 * Internal contract for a collection that accepts media frame models through Add.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    internal interface IMediaBaseModelCollection
    {
        void Add(IMediaFrameModel mediaFrameModel);
    }
}
