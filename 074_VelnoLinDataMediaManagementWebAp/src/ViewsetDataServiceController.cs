using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;

namespace VelnoLin.Data.MediaManagement.WebApi;

/// <summary>
/// The viewset template configuration: read and stored.
/// </summary>
[Route("[controller]/[action]")]
[ApiController]
public class ViewsetDataServiceController : ControllerBase {
    private readonly IViewsetDataService _viewsetDataService;

    public ViewsetDataServiceController(IViewsetDataService viewsetDataService) {
        _viewsetDataService = viewsetDataService;
    }

    /// <summary>
    /// The route is "ViewsetDataService/GetTemplateConfiguration", the same path the client builds.
    /// A null result is sent as 204 with no body.
    /// </summary>
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpGet]
    public ViewsetTemplateConfiguration GetTemplateConfiguration() {
        return _viewsetDataService.GetTemplateConfiguration();
    }

    /// <summary>
    /// The action returns nothing, so a successful save answers 200 with an empty body.
    /// </summary>
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpPost]
    public void SaveTemplateConfiguration([FromBody] ViewsetTemplateConfiguration configuration) {
        _viewsetDataService.SaveTemplateConfiguration(configuration);
    }
}
