using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public static class MediaBaseModelChildrenExtensions
    {
        /// <summary>
        /// All descendants of the medium (not the medium itself), depth first, children in their order.
        /// </summary>
        public static IEnumerable<IMediaBaseModel> GetAllChildrenModels(this IMediaBaseModel mediaBaseModel)
        {
            return mediaBaseModel.GetSelfAndAllChildrenModels().Skip(1);
        }
    }
}
