using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Api.Planning.V4.Runtime.Settings;

namespace Evvovik.Api.Planning.V4.Runtime.AggregationContexts
{
    /// <summary>
    /// What an export of an extension module reaches when it runs.
    /// </summary>
    public interface IExportContext
    {
        IQueryService QueryService { get; }

        ISettingsService SettingsService { get; }
    }
}
