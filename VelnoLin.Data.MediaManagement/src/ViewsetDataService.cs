using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// The viewset template configuration, kept in the server's key-value store; an empty configuration (no
    /// templates) until one is saved.
    /// </summary>
    public class ViewsetDataService : IViewsetDataService
    {
        /// <summary>
        /// Load and save use the same owner, prefix and key, which gives one configuration for the
        /// whole server. Renaming either constant leaves a saved one unread.
        /// </summary>
        private const string Prefix = "Viewsets";
        private const string Key = "TemplateConfiguration";

        private readonly IKeyValueStore _keyValueStore;

        public ViewsetDataService(IKeyValueStore keyValueStore)
        {
            _keyValueStore = keyValueStore ?? throw new ArgumentNullException(nameof(keyValueStore));
        }

        public ViewsetTemplateConfiguration GetTemplateConfiguration()
        {
            // With nothing saved yet, this gives a configuration with an empty template list
            // rather than null.
            return _keyValueStore.TryLoad<ViewsetTemplateConfiguration>(Guid.Empty, Prefix, Key)
                   ?? new ViewsetTemplateConfiguration { Templates = new List<ViewsetTemplateDto>() };
        }

        public void SaveTemplateConfiguration(ViewsetTemplateConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            _keyValueStore.Save(Guid.Empty, Prefix, Key, configuration);
        }
    }
}
