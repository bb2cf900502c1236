/*
 * Bundles the query, storage, settings and user-input services handed to the constructor and
 * exposes them unchanged through the IMediaContext properties, so media code can receive one
 * object instead of four.
 */
using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V5.Runtime.Other;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using Evvovik.Api.Planning.V5.Runtime.Settings;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    public class MediaContext : IMediaContext
    {
        public MediaContext(
            IQueryService queryService,
            IStorageService storageService,
            ISettingsService settingsService,
            IUserInputController userInputController)
        {
            // Arguments are stored as given with no null checks, so a missing service only shows
            // up when a caller reads its property.
            QueryService = queryService;
            StorageService = storageService;
            SettingsService = settingsService;
            UserInputController = userInputController;
        } 

        public IQueryService QueryService { get; private set; }

        public IStorageService StorageService { get; private set; }

        public ISettingsService SettingsService { get; private set; }

        public IUserInputController UserInputController { get; private set; }
    }
}
