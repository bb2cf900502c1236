using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using Evvovik.Api.Planning.V5.Runtime.Settings;

namespace Evvovik.Api.Planning.V5.Internal.Export.Custom
{
    /// <summary>
    /// Carries the query and settings services to an export's CanExecute and Execute; neither is
    /// checked for null.
    /// </summary>
    internal class ExportContext : IExportContext
    {
        public ExportContext(IQueryService queryService, ISettingsService settingsService)
        {
            QueryService = queryService;
            SettingsService = settingsService;
        }

        public IQueryService QueryService { get; }

        public ISettingsService SettingsService { get; }
    }
}
