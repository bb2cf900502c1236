using Evvovik.Api.Planning.V4.Runtime.Other;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Api.Planning.V4.Runtime.Settings;

namespace Evvovik.Api.Planning.V4.Runtime.AggregationContexts
{
    /// <summary>
    /// The services an extension's media configuration works with.
    /// </summary>
    public interface IMediaContext
    {
        IQueryService QueryService { get; }

        IStorageService StorageService { get; }

        ISettingsService SettingsService { get; }

        IUserInputController UserInputController { get; }
    }
}
