using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools.ActionQuery;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement
{
    public sealed partial class HideMediaWorkflow
    {
        /// <summary>
        /// Query method for a possibly blocked hide operation: deleted media and media that are
        /// hidden already cannot be hidden.
        /// </summary>
        public IEnumerable<QueryObjection> CanHideMedia(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel == null)
            {
                throw new ArgumentNullException(nameof(mediaBaseModel));
            }

            if (mediaBaseModel.IsDeleted || mediaBaseModel.IsHidden)
            {
                return new[] { new QueryRejection(WidgetResources.MediaEraser_MediaNotHidden) };
            }

            return Enumerable.Empty<QueryObjection>();
        }
    }
}
