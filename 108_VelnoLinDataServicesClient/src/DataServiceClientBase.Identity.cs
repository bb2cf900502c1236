using System;

namespace VelnoLin.Data.Services.Client
{
    public abstract partial class DataServiceClientBase<TDto>
    {
        /// <summary>
        /// Identifies this client instance in the requests it sends.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// The API key sent with every request; null sends none.
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// The configured values the requests are addressed by.
        /// </summary>
        protected DataServiceConfigurationEntries ConfigurationEntries => new DataServiceConfigurationEntries(HttpClient.BaseAddress);

        /// <summary>
        /// The address values of a data service client.
        /// </summary>
        protected sealed class DataServiceConfigurationEntries
        {
            public DataServiceConfigurationEntries(Uri baseAddress)
            {
                // The routes are appended after a '/', so a trailing one is dropped here.
                ServiceUri = baseAddress?.ToString().TrimEnd('/') ?? string.Empty;
            }

            /// <summary>
            /// The absolute address of the data services, without a trailing '/'.
            /// </summary>
            public string ServiceUri { get; }
        }
    }
}
