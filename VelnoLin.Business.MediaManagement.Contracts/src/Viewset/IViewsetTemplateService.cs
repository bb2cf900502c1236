using System.Collections.Generic;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Keeps the viewset templates of the site.
    /// </summary>
    public interface IViewsetTemplateService
    {
        /// <summary>
        /// Stores the given templates as the site's templates (the other parts of the template
        /// configuration stay as they are).
        /// </summary>
        void SaveTemplateConfiguration(List<ViewsetTemplateDto> templates);
    }
}
