using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools.ActionQuery;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement
{
  public sealed partial class MediaEraserWorkflow
  {
    /// <summary>
    /// Query method for a possibly blocked deletion: media already deleted cannot be deleted again.
    /// Hidden media can be deleted.
    /// </summary>
    public IEnumerable<QueryObjection> CanDeleteMedia(IMediaBaseModel mediaBaseModel)
    {
      if (mediaBaseModel == null)
      {
        throw new ArgumentNullException(nameof(mediaBaseModel));
      }

      if (mediaBaseModel.IsDeleted)
      {
        return new[] { new QueryRejection(WidgetResources.MediaEraser_MediaNotDeletable) };
      }

      return Enumerable.Empty<QueryObjection>();
    }

    /// <summary>
    /// Query method for a possibly blocked restore: only deleted media can be restored.
    /// </summary>
    public IEnumerable<QueryObjection> CanRestoreMedia(IMediaBaseModel mediaBaseModel)
    {
      if (mediaBaseModel == null)
      {
        throw new ArgumentNullException(nameof(mediaBaseModel));
      }

      if (!mediaBaseModel.IsDeleted)
      {
        return new[] { new QueryRejection(WidgetResources.MediaRestoreDialog_MediaRestoreNotPossible) };
      }

      return Enumerable.Empty<QueryObjection>();
    }
  }
}
