/*
 * Holds what restoring a 3D workspace needs: the layout mode together with the frame models
 * belonging to that layout.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    internal class Imaging3DWorkspaceRestoreInfo
    {
        public IEnumerable<IMediaFrameModel> MediaFrameModels { get; set; }
        public Imaging3DLayoutModus Modus { get; set; }
    }
}
