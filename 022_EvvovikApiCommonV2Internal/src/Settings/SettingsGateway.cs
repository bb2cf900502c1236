/*
 * Loads and stores typed settings values by key in either station-specific or global categorized
 * configuration. Save serializes the value through CategorizedConfigurationSerializer into a
 * MemoryStream and hands it to the matching store call. TryLoad fetches the stream for the key and
 * deserializes it back to T. The scope argument alone decides which pair of configuration calls is
 * used.
 */
using System;
using System.IO;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Extensions.Services;
using Evvovik.Api.Common.V2.Settings;

namespace Evvovik.Api.Common.V2.Internal.Settings
{
    internal class SettingsGateway : ISettingsGateway
    {
        private readonly IOwsCategorizedConfiguration _owsCategorizedConfiguration;
        private readonly CategorizedConfigurationSerializer _serializer;

        public SettingsGateway(IOwsCategorizedConfiguration owsCategorizedConfiguration, CategorizedConfigurationSerializer serializer)
        {
            _owsCategorizedConfiguration = owsCategorizedConfiguration;
            _serializer = serializer;
        }

        #region Implementation of ISettingsGateway

        public T TryLoad<T>(string key, SettingsScope scope)
        {
            switch (scope)
            {
                case SettingsScope.Station:
                    return Deserialize<T>(_owsCategorizedConfiguration.TryLoadStationSpecificConfigurationFor(key));

                case SettingsScope.Global:
                    return Deserialize<T>(_owsCategorizedConfiguration.TryLoadGlobalConfigurationFor(key));

                // Any scope other than Station or Global throws here, and Save rejects such scopes
                // the same way.
                default: throw new ArgumentOutOfRangeException(nameof(scope));
            }
        }

        public void Save<T>(string key, T value, SettingsScope scope)
        {
            switch (scope)
            {
                case SettingsScope.Station:
                    _owsCategorizedConfiguration.StoreStationSpecificConfigurationFor(Serialize(value), key);
                    break;

                case SettingsScope.Global:
                    _owsCategorizedConfiguration.StoreGlobalConfigurationFor(Serialize(value), key);
                    break;

                default: throw new ArgumentOutOfRangeException(nameof(scope));
            }
        }

        private Stream Serialize(object value)
        {
            return new MemoryStream(_serializer.Serialize(value));
        }

        private T Deserialize<T>(Stream stream)
        {
            if (stream == null)
            {
                // A missing entry yields default(T). A reference type comes back as null, and an
                // int setting comes back as 0, which cannot be told apart from a stored 0.
                return default(T);
            }

            // The cast throws InvalidCastException if the stored data deserializes to a type that
            // is not assignable to T.
            var result = (T)_serializer.Deserialize(stream.ToArray(), typeof(T));
            stream.Close();
            return result;
        }

        #endregion
    }
}
