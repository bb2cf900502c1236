using Evvovik.Api.Planning.V4.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V4.Runtime.Other;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Api.Planning.V4.Runtime.Settings;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Implements IMediaContext, to provide Core services instance to
    /// our own core services
    /// </summary>
    internal class MediaContext : IMediaContext
    {
        /// <summary>
        /// Initializes a new instance of the MediaContext class.
        /// </summary>
        /// <param name="queryService">Reference to the query service.</param>
        /// <param name="storageService">Reference to the storage service.</param>
        /// <param name="settingsService">Reference to the settings service.</param>
        /// <param name="userInputController">Reference to a user input controller.</param>
        public MediaContext(
            IQueryService queryService,
            IStorageService storageService,
            ISettingsService settingsService,
            IUserInputController userInputController)
        {
            // The constructor only stores the references it is given and does not check them.
            QueryService = queryService;
            StorageService = storageService;
            SettingsService = settingsService;
            // The services are read-only after construction, so the same set is handed out for the
            // whole lifetime of this context.
            UserInputController = userInputController;
        }

        /// <summary>
        /// Reference to the query service.
        /// </summary>
        public IQueryService QueryService { get; }

        /// <summary>
        /// Reference to the storage service.
        /// </summary>
        public IStorageService StorageService { get; }

        /// <summary>
        /// Reference to the settings service.
        /// </summary>
        public ISettingsService SettingsService { get; }

        /// <summary>
        /// Gets the reference to user input controller.
        /// </summary>
        public IUserInputController UserInputController { get; }
    }
}
