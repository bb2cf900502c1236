using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;

namespace VelnoLin.Business.MediaManagement.Viewset
{
    /// <summary>
    /// Stores the site's viewset templates in the viewset data service's template configuration; the
    /// exposure settings stored with them stay as they are.
    /// </summary>
    public class ViewsetTemplateService : IViewsetTemplateService
    {
        private readonly Func<IViewsetDataService> _viewsetDataService;

        public ViewsetTemplateService(Func<IViewsetDataService> viewsetDataService)
        {
            _viewsetDataService = viewsetDataService ?? throw new ArgumentNullException(nameof(viewsetDataService));
        }

        public void SaveTemplateConfiguration(List<ViewsetTemplateDto> templates)
        {
            if (templates == null)
            {
                throw new ArgumentNullException(nameof(templates));
            }

            var dataService = _viewsetDataService();
            var configuration = dataService.GetTemplateConfiguration() ?? new ViewsetTemplateConfiguration();
            configuration.Templates = templates;
            dataService.SaveTemplateConfiguration(configuration);
        }
    }
}
