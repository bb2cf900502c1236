/*
 * Holds the media frame models and layout modus kept for restoring a 3D imaging workspace.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Imaging3D.Workspace
{
    internal class Imaging3DWorkspaceRestoreInfo
    {
        public Imaging3DWorkspaceRestoreInfo()
        {
        }

        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public IEnumerable<IMediaFrameModel> MediaFrameModels { get; set; }

        public Imaging3DLayoutModus Modus { get; set; }
    }
}
