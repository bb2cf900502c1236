using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Data.Services.Contracts.Viewsets
{
    /// <summary>
    /// Reads and writes the stored viewset template configuration (the templates and the
    /// exposure settings that go with them).
    /// </summary>
    public interface IViewsetDataService
    {
        ViewsetTemplateConfiguration GetTemplateConfiguration();

        void SaveTemplateConfiguration(ViewsetTemplateConfiguration configuration);
    }
}
